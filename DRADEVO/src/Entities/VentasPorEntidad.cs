/*
 * Holds sales totals for one grouping of point-of-sale sales, identified by Id and Codigo,
 * together with display strings for each figure. TiempoVenta is treated as minutes by both
 * ImportePorHora and LabelTiempoVenta. AcumularVenta folds another instance's counters into this
 * one, and IsEmpty reports whether the main counters are all zero. Money labels take their format
 * mask from Moneda when one is set and fall back to a fixed mask otherwise.
 */
using System;
using DRADEVO.Base;
using static DRADEVO.Recursos.Strings;

namespace DRADEVO.Entities {
    /// <summary>
    /// Clase que representa la agrupación de ventas de TPV para un muestreo cualquiera de los asistentes
    /// </summary>
    public class VentasPorEntidad : Entidad {
        #region Constructors

        /// <summary>
        /// Codigo and Descripcion start as empty strings instead of null.
        /// </summary>
        public VentasPorEntidad() {
            Descripcion = "";
            Codigo = "";
        }

        #endregion

        #region Props

        /// <summary>
        /// Id de una referencia, tienda, sección, articulo o cliente, etc.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Código del artículo u otras entidades
        /// </summary>
        public string Codigo { get; set; }

        public string Descripcion { get; set; }

        /// <summary>
        /// Número de operaciones
        /// </summary>
        public decimal Operaciones { get; set; }

        public decimal Importe { get; set; }
        public decimal Descuento { get; set; }
        public decimal BaseImponible { get; set; }
        public decimal Unidades { get; set; }
        public decimal Peso { get; set; }
        public decimal Porcentaje { get; set; }

        public DateTime Fecha { get; set; }
        public int Hora { get; set; }
        public long TiempoVenta { get; set; }

        /// <summary>
        /// Media de importe/hora de muestreo
        /// </summary>
        public decimal ImportePorHora {
            get {
                decimal result = 0.0M;
                // If either value is zero the result is 0, which also avoids dividing by zero.
                // Otherwise the amount per minute is multiplied by 60: an Importe of 300 over 90
                // minutes gives 200 per hour.
                if(Importe != 0.0M && TiempoVenta != 0) {
                    result = (Importe/TiempoVenta)*60;
                }

                return result;
            }
        }

        public Moneda Moneda { get; set; }

        #endregion

        #region Labels

        public string LabelOperaciones {
            get { return Operaciones.ToString(); }
        }

        public string LabelUnidades {
            get { return Unidades.ToString("0")+" U"; }
        }

        public string LabelPeso {
            get { return Peso.ToString("0.000") + " kg"; }
        }

        public string LabelImporte {
            get {
                // Without a Moneda, the mask "0.#" shows at most one decimal, so 12.34 prints as
                // 12.3. LabelBaseImponible and LabelDescuento make the same choice.
                string mask = Moneda == null ? "0.#" : Moneda.GetMascara(false, true);
                return Importe.ToString(mask);
            }
        }

        public string LabelBaseImponible {
            get {
                string mask = Moneda == null ? "0.#" : Moneda.GetMascara(false, true);
                return BaseImponible.ToString(mask);
            }
        }

        public string LabelDescuento {
            get {
                string mask = Moneda == null ? "0.#" : Moneda.GetMascara(false, true);
                return Descuento.ToString(mask);
            }
        }

        public string LabelPorcentaje {
            // Porcentaje is printed as stored with two decimals and is not multiplied by 100 here,
            // so 12.5 shows as "12.50 %".
            get { return (Porcentaje.ToString("0.00") + " %"); }
        }

        public string LabelFecha {
            get {
                string result = "";
                if(Fecha != DateTime.MinValue) {
                    result = Fecha.ToString("dd MMM yyyy", Cultura.DateTimeFormat);
                }

                return result;
            }
        }

        public string LabelHora {
            get { return HelperHora.GetIdHoraAsString(Hora); }
        }

        public string LabelTiempoVenta {
            get {
                var result = "";
                // Unlike the elapsed-time label in RegistroEntrada, there is no guard here. A
                // value of 135 gives "2h 15min", and 0 gives "0h".
                var horas = TiempoVenta/60;
                var minutos = TiempoVenta%60;

                result = horas + "h";
                if(minutos > 0) {
                    result = result + " " + minutos + "min";
                }

                return result;
            }
        }

        public string LabelImportePorHora {
            get {
                var result = "";
                // With a Moneda, the result is the masked figure, a space, the initials (empty
                // when null) and "/h". Without one, the "#########0" mask rounds to a whole number
                // with no unit.
                if(Moneda != null) {
                    string mask = Moneda.GetMascara(false, false);
                    var iniciales = (Moneda.Iniciales == null) ? "" : Moneda.Iniciales;
                    decimal media = ImportePorHora;
                    result = media.ToString(mask) + " " + iniciales + "/h";
                }
                else {
                    result = ImportePorHora.ToString("#########0");
                }

                return result;
            }
        }

        #endregion

        #region Funciones

        public System.Windows.Media.Brush ColorBarra {
            // A new red brush is created on each read.
            get { return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red); }
        }

        /// <summary>
        /// Settable width for a bar display. Nothing in this class computes it.
        /// </summary>
        public double WidthBarra { get; set; }

        /// <summary>
        /// A null argument is ignored. Only Importe, Operaciones, Unidades, Peso and TiempoVenta
        /// are added, while Descuento, BaseImponible, Porcentaje and the identity fields keep this
        /// instance's values.
        /// </summary>
        public void AcumularVenta(VentasPorEntidad venta) {
            if(venta == null) {
                return;
            }

            Importe += venta.Importe;
            Operaciones += venta.Operaciones;
            Unidades += venta.Unidades;
            Peso += venta.Peso;
            TiempoVenta += venta.TiempoVenta;
        }

        #endregion

        #region Predicados

        public bool IsEmpty {
            get {
                // TiempoVenta, Descuento and BaseImponible are not checked, so an entry that only
                // has time recorded still counts as empty.
                bool result = Importe == 0.0M && Operaciones == 0.0M && Unidades == 0.0M && Peso == 0.0M;
                return result;
            }
        }

        #endregion
    }
}
