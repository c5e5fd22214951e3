/*
 * Keeps the list of labels issued for an article, with running totals for display. AddEtiqueta
 * builds an EtiquetaArticulo row from a Documento's first line, appends it to the inherited cache,
 * adds its units and net total to a TotalesEtiqueta, and remembers the document as the last one.
 * CancelarUltimaEtiqueta reverses only that last document: it flags its row and subtracts from the
 * totals without removing the row. Switching between sale by weight and sale by units clears rows,
 * totals and the remembered document first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Base
{
    public class EtiquetaArticulo : Entidad
    {
        public string LabelLoteOrden { get; set; }
        public string LabelNumeroEtiqueta { get; set; }
        public string LabelDescripcion { get; set; }
        public string LabelUnidadesXPrecio { get; set; }
        public string LabelTotalNeto { get; set; }

        private bool isCancelada;
        public bool IsCancelada
        {
            get { return isCancelada; }
            set {
                // Notifies only on a real change, unlike the TotalesEtiqueta setters, which notify
                // on every assignment.
                if (isCancelada != value) {
                    isCancelada = value;
                    SendPropertyChanged("IsCancelada");
                }
            }
        }

        public EtiquetaArticulo()
        {
        }
    }

    public class TotalesEtiqueta : Entidad
    {
        private int paquetes;
        private decimal importe;
        private decimal peso;
        private bool isPorPeso;

        /// <summary>
        /// Sumar 1 paquete y sumar los valores a los totales
        /// </summary>
        /// <param name="peso">Peso del paquete</param>
        /// <param name="importe">Importe cobrado del paquete</param>
        public void AddTotal(decimal peso, decimal importe)
        {
            // Going through the properties rather than the fields raises the notifications for
            // both the raw values and their Label texts.
            this.Paquetes += 1;
            this.Peso += peso;
            this.Importe += importe;
        }

        public void DescontarTotal(decimal peso, decimal importe)
        {
            // Reverses one AddTotal and clamps each total at zero: Peso 0.5 minus 0.8 gives 0, and
            // Paquetes 0 stays 0.
            this.Paquetes = Math.Max(0, this.paquetes - 1);
            this.Peso = Math.Max(0m, this.Peso - peso);
            this.Importe = Math.Max(0m, this.Importe - importe);
        }

        public Moneda Moneda { get; set; }

        public bool IsPorPeso
        {
            get { return this.isPorPeso; }
            set
            {
                this.isPorPeso = value;
                SendPropertyChanged("IsPorPeso");
                // LabelPeso depends on the mode for its suffix and decimals, so it is notified
                // too.
                SendPropertyChanged("LabelPeso");
            }
        }

        public int Paquetes
        {
            get { return this.paquetes; }
            set
            {
                this.paquetes = value;
                SendPropertyChanged("Paquetes");
                SendPropertyChanged("LabelPaquetes");
            }
        }

        public decimal Importe
        {
            get { return this.importe; }
            set
            {
                this.importe = value;
                SendPropertyChanged("Importe");
                SendPropertyChanged("LabelImporte");
            }
        }

        public decimal Peso
        {
            get { return this.peso; }
            set
            {
                this.peso = value;
                SendPropertyChanged("Peso");
                SendPropertyChanged("LabelPeso");
            }
        }

        public string LabelPaquetes
        {
            get
            {
                // Zero shows as an empty string, so an empty total leaves its cell blank.
                if (this.paquetes == 0)
                    return "";
                return this.paquetes.ToString();
            }
        }

        public string LabelImporte
        {
            get
            {
                if (this.importe == 0)
                    return "";
                // Without a Moneda the mask "0.#" keeps one optional decimal, so 12.34 shows as
                // 12.3 and 12 as 12, using the current culture's separator.
                string mascara = Moneda == null ? "0.#" : Moneda.GetMascara(false, true);
                return this.Importe.ToString(mascara);
            }
        }

        public string LabelPeso
        {
            get
            {
                if (this.peso == 0)
                    return "";
                // By weight, 1.5 shows as 1.500 kg; by units the default decimal text is used, so
                // 2 shows as 2 U.
                if (this.IsPorPeso)
                    return string.Format("{0} kg", this.peso.ToString("0.000"));
                return string.Format("{0} U", this.peso.ToString());
            }
        }

        /// <summary>
        /// Resets the numbers but not IsPorPeso, so the sale mode survives a clear.
        /// </summary>
        public void Clear()
        {
            this.Paquetes = 0;
            this.Importe = 0;
            this.Peso = 0;
        }

        public TotalesEtiqueta()
        {
        }
    }

    /// <summary>
    /// Fuente de datos para mostrar la lista de etiquetas en el grid de importes y pesos
    /// En este caso, se guardarán los datos de las últimas etiquetas emitidas,
    /// y el último documento se utilizará para anular la última
    /// </summary>
    public class SourceEtiquetasArticulo : GenericVirtualSource<EtiquetaArticulo>
    {
        private TotalesEtiqueta totales;
        private Documento ultimoDocumento;

        public SourceEtiquetasArticulo()
        {
            this.totales = new TotalesEtiqueta();
        }

        public void AddEtiqueta(Documento documento)
        {
            // The inherited cache can still be null before the first label, so it is created on
            // demand.
            if (this.cache == null)
                this.cache = new List<EtiquetaArticulo>();

            EtiquetaArticulo etiqueta = new EtiquetaArticulo();
            etiqueta.LabelNumeroEtiqueta = documento.LabelNumero;

            decimal unidadesTotales = 0;
            // Only the first line feeds the row and the units. A document with no lines leaves
            // lot, description and units text unset and adds zero units, but still counts one
            // package and its net total.
            if (documento.Lineas.Count > 0)
            {
                if (!string.IsNullOrEmpty(documento.Lineas[0].Lote))
                {
                    // A lot of A12 with order 3 gives the localized sLote text followed by ":
                    // A12-3".
                    etiqueta.LabelLoteOrden = string.Format("{0}: {1}-{2}", Strings.Get("sLote"), documento.Lineas[0].Lote, documento.Lineas[0].Orden);
                }
                else
                {
                    etiqueta.LabelLoteOrden = "";
                }
                etiqueta.LabelDescripcion = documento.Lineas[0].Descripcion;
                etiqueta.LabelUnidadesXPrecio = documento.Lineas[0].LabelUnidadesXPrecio;
                unidadesTotales = documento.Lineas[0].UnidadesTotal;
            }
            etiqueta.LabelTotalNeto = documento.LabelTotalNeto;

            this.cache.Add(etiqueta);

            // The first line's UnidadesTotal is added as the package's Peso; LabelPeso later shows
            // it in kg or U depending on IsPorPeso.
            this.Totales.AddTotal(unidadesTotales, documento.TotalNeto);
            // Only the most recent document is kept, so it is the only one that can be cancelled.
            this.ultimoDocumento = documento;

            SendSourceChanged(SourceChangedAction.ItemAdded, etiqueta);
            SendPropertyChanged("IsEmpty");
        }

        public TotalesEtiqueta Totales
        {
            get { return this.totales; }
        }

        public bool IsEmpty
        {
            get { return cache == null || this.cache.Count == 0; }
        }

        public override void Clear()
        {
            // Forgetting the document means CancelarUltimaEtiqueta returns null until a new label
            // is added.
            this.ultimoDocumento = null;
            this.Totales.Clear();
            base.Clear();
            SendPropertyChanged("IsEmpty");
        }

        /// <summary>
        /// Si había una venta por peso abierta, se vacía y se cambia al modo de venta por unidades
        /// </summary>
        /// <returns></returns>
        public bool SetVentaPorUnidades()
        {
            // Returns true only when the mode actually changes, and in that case all rows and
            // totals are discarded before switching.
            if (this.Totales.IsPorPeso)
            {
                this.Clear();
                this.Totales.IsPorPeso = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Si había alguna venta por unidades abierta, se vacía y se cambia al modo de venta por peso
        /// </summary>
        /// <returns></returns>
        public bool SetVentaPorPeso()
        {
            if (!this.Totales.IsPorPeso)
            {
                this.Clear();
                this.Totales.IsPorPeso = true;
                return true;
            }
            return false;
        }

        public Documento CancelarUltimaEtiqueta()
        {
            // A document that is already cancelled is skipped, so a second call for the same label
            // returns null and subtracts nothing more.
            if (this.ultimoDocumento != null && !this.ultimoDocumento.IsCancelado)
            {
                if (this.cache != null && this.cache.Count > 0)
                {
                    // AddEtiqueta appends the row and sets ultimoDocumento in the same call, so
                    // the last row is that document's label; it is flagged rather than removed.
                    this.cache[this.cache.Count - 1].IsCancelada = true;
                }
                this.ultimoDocumento.IsCancelado = true;
                // A document with no lines takes off zero units, as it added none.
                decimal unidades = this.ultimoDocumento.Lineas.Count > 0 ? this.ultimoDocumento.Lineas[0].UnidadesTotal : 0;
                decimal importeTotal = this.ultimoDocumento.TotalNeto;
                // Subtracts the same figures AddEtiqueta added, so a cancel right after an add
                // restores the previous totals unless a zero clamp applies.
                this.Totales.DescontarTotal(unidades, importeTotal);
                return this.ultimoDocumento;
            }
            return null;
        }
    }
}
