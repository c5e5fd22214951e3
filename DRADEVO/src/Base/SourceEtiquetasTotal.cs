/*
 * Keeps a list-box data source of per-article label totals together with one running grand total.
 * AddEtiquetaTotal copies article data and one TotalesEtiqueta's figures into a new EtiquetaTotal
 * and appends it to the inherited cache. It then folds the same weight and amount into the shared
 * Totales object and raises SendSourceChanged with ItemAdded. Clear resets Totales before the base
 * clears the items, so the list and the grand total empty together. EtiquetaTotal adds read-only
 * labels that compute the packing, expiry and preferred-consumption dates from today's date, plus
 * a tare text.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Base
{
    /// <summary>
    /// Fuente de datos de un ListBox que agrupa los datos de las Etiquetas de un Documento/Pedido
    /// Siendo EtiquetaTotal el tipo de datos de cada elemento.
    /// </summary>
    public class SourceEtiquetasTotal : GenericVirtualSource<EtiquetaTotal>
    {
        /// <summary>
        /// Grand-total accumulator. It is assigned only in the constructor, so a reference taken
        /// through Totales stays the live accumulator even after Clear.
        /// </summary>
        TotalesEtiqueta totales;

        public SourceEtiquetasTotal()
            : base()
        {
            totales = new TotalesEtiqueta();

        }

        /// <summary>
        /// The parameter totales hides the field of the same name. Inside this method the parameter
        /// supplies only this article's figures, while the property Totales is the accumulator.
        /// </summary>
        public EtiquetaTotal AddEtiquetaTotal(Entities.Articulo articulo, TotalesEtiqueta totales, int idFichaTrazabilidad)
        {
            // Creates the inherited cache on first use if it is still null.
            if (cache == null)
                cache = new List<EtiquetaTotal>();

            EtiquetaTotal etiquetaTotal = new EtiquetaTotal();
            etiquetaTotal.idArticulo = articulo.IdArticulo;
            etiquetaTotal.CodigoArticulo = articulo.Codigo;
            etiquetaTotal.DescripcionArticulo = articulo.Descripcion;
            etiquetaTotal.IdFichaTrazabilidad = idFichaTrazabilidad;
            etiquetaTotal.TotalImporte = totales.Importe;
            etiquetaTotal.TotalPaquetes = totales.Paquetes;
            etiquetaTotal.TotalPeso = totales.Peso;
            etiquetaTotal.Caducidad = articulo.Caducidad;
            etiquetaTotal.LabelIngredientes = articulo.Ingredientes;
            etiquetaTotal.ConsumoPreferente = articulo.ConsumoPreferente;
            etiquetaTotal.Tara = articulo.TaraEnvasado;
            etiquetaTotal.LabelTotalImporte = totales.LabelImporte;
            etiquetaTotal.LabelTotalPaquetes = totales.LabelPaquetes;
            etiquetaTotal.LabelTotalPeso = totales.LabelPeso;

            cache.Add(etiquetaTotal);

            // Moneda and IsPorPeso are overwritten on every call, so the accumulator keeps the
            // values from the last added entry. Only weight and amount go into AddTotal; the
            // package count is stored on the entry but is not accumulated here.
            Totales.Moneda = totales.Moneda;
            Totales.IsPorPeso = totales.IsPorPeso;
            Totales.AddTotal(totales.Peso, totales.Importe);

            SendSourceChanged(SourceChangedAction.ItemAdded, etiquetaTotal);

            return etiquetaTotal;
        }


        public TotalesEtiqueta Totales
        {
            get
            {
                return totales;
            }
        }

        /// <summary>
        /// Totales is cleared before the base clears the cached items.
        /// </summary>
        public override void Clear()
        {
            this.Totales.Clear();
            base.Clear();
        }
    }

    /// <summary>
    /// Entidad utilizado por la SourceEtiquetasTotal
    /// Representa los totales de las etiquetas de un Articulo.
    /// </summary>
    public class EtiquetaTotal : Base.Entidad
    {
        public int idArticulo { get; set; }
        public string CodigoArticulo { get; set; }
        public string DescripcionArticulo { get; set; }
        public int IdFichaTrazabilidad { get; set; }
        public int TotalPaquetes { get; set; }
        public decimal TotalImporte { get; set; }
        public decimal TotalPeso { get; set; }
        public int Caducidad { get; set; }
        public int ConsumoPreferente { get; set; }
        public decimal Tara { get; set; }
        public string LabelTotalPaquetes { get; set; }
        public string LabelTotalImporte { get; set; }
        public string LabelTotalPeso { get; set; }
        public string LabelIngredientes { get; set; }

        /// <summary>
        /// Not stored: it is always today's date, formatted day-month-year with the application
        /// culture's date format.
        /// </summary>
        public string LabelFechaEnvasado
        {
            get
            {
                return DateTime.Today.ToString("dd-MM-yyyy", DRADEVO.Recursos.Strings.Cultura.DateTimeFormat);
            }
        }
        /// <summary>
        /// Caducidad is a number of days added to today. Example: Caducidad 3 gives the date three
        /// days after today. Zero or negative yields an empty string instead of a date.
        /// </summary>
        public string LabelFechaCaducidad
        {
            get
            {
                string label = "";
                if (Caducidad > 0)
                {
                    DateTime fecha = DateTime.Today.AddDays(Caducidad);
                    label = fecha.ToString("dd-MM-yyyy", DRADEVO.Recursos.Strings.Cultura.DateTimeFormat); 
                }
                return label;
            }
        }
        /// <summary>
        /// Uses the same rule as LabelFechaCaducidad, based on ConsumoPreferente days. A value of
        /// zero or less leaves the label empty.
        /// </summary>
        public string LabelConsumoPreferente
        {
            get
            {
                string label = "";
                if (ConsumoPreferente > 0)
                {
                    DateTime fecha = DateTime.Today.AddDays(ConsumoPreferente);
                    label = fecha.ToString("dd-MM-yyyy", DRADEVO.Recursos.Strings.Cultura.DateTimeFormat);
                }
                return label;
            }
        }
        /// <summary>
        /// Three decimals plus the unit, using the current culture's separator. Example: Tara 0.25
        /// gives "0.250 kg".
        /// </summary>
        public string LabelTara
        {
            get { return Convert.ToDecimal(Tara).ToString("0.000") +" kg"; }
        }
    }
}
