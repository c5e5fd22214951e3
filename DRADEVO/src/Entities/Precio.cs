using System;
using System.Collections.Generic;
using DRADEVO.Recursos;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Precio de un artículo en una tarifa, para un rango de unidades y con una posible oferta. Los
    /// setters marcan la entidad como modificada y notifican solo cuando el valor cambia.
    /// </summary>
    public class Precio : DRADEVO.Base.EntidadSeleccionable
    {
        public int IdPrecio { get; set; }

        public int IdTarifa { get; set; }

        public int IdArticulo { get; set; }

        private decimal unidadesMinimo;
        public decimal UnidadesMinimo
        {
            get { return unidadesMinimo; }
            set
            {
                if (unidadesMinimo != value)
                {
                    unidadesMinimo = value;
                    IsModified = true;
                    SendPropertyChanged("UnidadesMinimo");
                }
            }
        }

        private decimal unidadesMaximo;
        public decimal UnidadesMaximo
        {
            get { return unidadesMaximo; }
            set
            {
                if (unidadesMaximo != value)
                {
                    unidadesMaximo = value;
                    IsModified = true;
                    SendPropertyChanged("UnidadesMaximo");
                }
            }
        }

        private decimal precioDefecto;
        public decimal PrecioDefecto
        {
            get { return precioDefecto; }
            set
            {
                if (precioDefecto != value)
                {
                    precioDefecto = value;
                    IsModified = true;
                    SendPropertyChanged("LabelPrecioDefecto");
                    SendPropertyChanged("PrecioDefecto");
                }
            }
        }

        private decimal precioOferta;
        public decimal PrecioOferta
        {
            get { return precioOferta; }
            set
            {
                if (precioOferta != value)
                {
                    precioOferta = value;
                    IsModified = true;
                    SendPropertyChanged("LabelPrecioOferta");
                    SendPropertyChanged("PrecioOferta");
                }
            }
        }

        private DateTime fechaInicioOferta;
        public DateTime FechaInicioOferta
        {
            get { return fechaInicioOferta; }
            set
            {
                if (fechaInicioOferta != value)
                {
                    fechaInicioOferta = value;
                    IsModified = true;
                    SendPropertyChanged("IsOfertaAplicable");
                    SendPropertyChanged("LabelPrecioOferta");
                    SendPropertyChanged("DescripcionRangoFechas");
                    SendPropertyChanged("FechaInicioOferta");
                }
            }
        }

        private DateTime fechaFinOferta;
        public DateTime FechaFinOferta
        {
            get { return fechaFinOferta; }
            set
            {
                if (fechaFinOferta != value)
                {
                    fechaFinOferta = value;
                    IsModified = true;
                    SendPropertyChanged("IsOfertaAplicable");
                    SendPropertyChanged("LabelPrecioOferta");
                    SendPropertyChanged("DescripcionRangoFechas");
                    SendPropertyChanged("FechaFinOferta");
                }
            }
        }

        private int tipoVenta;
        public int TipoVenta
        {
            get { return tipoVenta; }
            set
            {
                if (tipoVenta != value)
                {
                    tipoVenta = value;
                    SendPropertyChanged("TipoVenta");
                }
            }
        }

        private Moneda moneda;
        public Moneda Moneda
        {
            get { return moneda; }
            set
            {
                if (moneda != value)
                {
                    moneda = value;
                    SendPropertyChanged("Moneda");
                }
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    SendPropertyChanged("IsChecked");
                }
            }
        }

        public string CodigoArticulo { get; set; }

        public string DescripcionArticulo { get; set; }

        public string DescripcionTarifa { get; set; }

        /// <summary>
        /// Obtiene si la oferta está vigente hoy: tiene fecha de inicio ya alcanzada y, si tiene
        /// fecha de fin, aún no ha pasado.
        /// </summary>
        public bool IsOfertaAplicable
        {
            get
            {
                DateTime hoy = DateTime.Today;
                if (FechaInicioOferta == DateTime.MinValue || FechaInicioOferta.Date > hoy)
                    return false;
                return FechaFinOferta == DateTime.MinValue || FechaFinOferta.Date >= hoy;
            }
        }

        /// <summary>
        /// Primer rango de precios del artículo en su tarifa (lo fija FormatearPrecios).
        /// </summary>
        public bool IsPrimerPrecioTarifa { get; set; }

        /// <summary>
        /// Último rango de precios del artículo en su tarifa (lo fija FormatearPrecios).
        /// </summary>
        public bool IsUltimoPrecioTarifa { get; set; }

        public string LabelPrecioDefecto
        {
            get { return FormatearImporte(PrecioDefecto); }
        }

        public string LabelPrecioOferta
        {
            get { return IsOfertaAplicable ? FormatearImporte(PrecioOferta) : ""; }
        }

        /// <summary>
        /// Rango de unidades del precio, en kg para los artículos por peso (TipoVenta 0). Un único
        /// rango en la tarifa no se describe.
        /// </summary>
        public string DescripcionRangoUnidades
        {
            get
            {
                if (IsPrimerPrecioTarifa && IsUltimoPrecioTarifa)
                    return "";
                string mascara = TipoVenta == 0 ? "0.000" : "0";
                if (UnidadesMaximo == UNIDADES_MAXIMO)
                    return ">= " + UnidadesMinimo.ToString(mascara);
                return UnidadesMinimo.ToString(mascara) + " - " + UnidadesMaximo.ToString(mascara);
            }
        }

        /// <summary>
        /// Periodo de la oferta; vacío si no hay oferta.
        /// </summary>
        public string DescripcionRangoFechas
        {
            get
            {
                if (FechaInicioOferta == DateTime.MinValue)
                    return "";
                string result = FechaInicioOferta.ToString("d", Strings.Cultura);
                if (FechaFinOferta != DateTime.MinValue)
                    result += " - " + FechaFinOferta.ToString("d", Strings.Cultura);
                return result;
            }
        }

        /// <summary>
        /// Si la oferta está vigente, su precio pasa a ser el precio por defecto.
        /// </summary>
        public void AplicarCambioPrecio()
        {
            if (IsOfertaAplicable)
                PrecioDefecto = PrecioOferta;
        }

        /// <summary>
        /// Vuelve a notificar los importes y el periodo de la oferta, para que la fila editada muestre
        /// los valores nuevos.
        /// </summary>
        public void RefreshPrecios()
        {
            SendPropertyChanged("LabelPrecioDefecto");
            SendPropertyChanged("LabelPrecioOferta");
            SendPropertyChanged("IsOfertaAplicable");
            SendPropertyChanged("DescripcionRangoFechas");
        }

        public void RemoveOferta()
        {
            PrecioOferta = 0;
            FechaInicioOferta = DateTime.MinValue;
            FechaFinOferta = DateTime.MinValue;
        }

        /// <summary>
        /// Marca el primer y el último rango de cada grupo consecutivo de precios del mismo
        /// artículo y tarifa.
        /// </summary>
        public static void FormatearPrecios(IList<Precio> precios)
        {
            if (precios == null)
                return;
            for (int i = 0; i < precios.Count; i++)
            {
                Precio precio = precios[i];
                precio.IsPrimerPrecioTarifa = i == 0 || !IsMismoGrupo(precios[i - 1], precio);
                precio.IsUltimoPrecioTarifa = i == precios.Count - 1 || !IsMismoGrupo(precio, precios[i + 1]);
            }
        }

        private static bool IsMismoGrupo(Precio a, Precio b)
        {
            return a.IdArticulo == b.IdArticulo && a.IdTarifa == b.IdTarifa;
        }

        private string FormatearImporte(decimal importe)
        {
            if (Moneda == null)
                return importe.ToString("0.00");
            return Moneda.FormatearImporte(importe, true, false);
        }

        const decimal UNIDADES_MAXIMO = 999999M;
    }
}
