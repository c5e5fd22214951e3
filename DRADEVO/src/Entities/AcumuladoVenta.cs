using System;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Totales de venta de una balanza, un tipo de documento y un día (tabla AcumuladoVentas).
    /// </summary>
    public class AcumuladoVenta : DRADEVO.Base.Entidad
    {
        public DateTime Fecha { get; set; }

        public Guid IdBalanza { get; set; }

        public int NumeroBalanza { get; set; }

        public TipoDocumento Tipo { get; set; }

        private decimal importe;
        public decimal Importe
        {
            get { return importe; }
            set
            {
                if (importe != value)
                {
                    importe = value;
                    SendPropertyChanged("Importe");
                }
            }
        }

        private int operaciones;
        public int Operaciones
        {
            get { return operaciones; }
            set
            {
                if (operaciones != value)
                {
                    operaciones = value;
                    SendPropertyChanged("Operaciones");
                }
            }
        }

        private decimal unidades;
        public decimal Unidades
        {
            get { return unidades; }
            set
            {
                if (unidades != value)
                {
                    unidades = value;
                    SendPropertyChanged("Unidades");
                }
            }
        }

        private decimal peso;
        public decimal Peso
        {
            get { return peso; }
            set
            {
                if (peso != value)
                {
                    peso = value;
                    SendPropertyChanged("Peso");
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

        private decimal porcentaje;
        public decimal Porcentaje
        {
            get { return porcentaje; }
            set
            {
                if (porcentaje != value)
                {
                    porcentaje = value;
                    SendPropertyChanged("Porcentaje");
                }
            }
        }

        private double widthBarra;
        public double WidthBarra
        {
            get { return widthBarra; }
            set
            {
                if (widthBarra != value)
                {
                    widthBarra = value;
                    SendPropertyChanged("WidthBarra");
                }
            }
        }

        /// <summary>
        /// Suma a este acumulado los importes, operaciones, unidades y peso de otro.
        /// </summary>
        public void Acumular(AcumuladoVenta acumulado)
        {
            Importe += acumulado.Importe;
            Operaciones += acumulado.Operaciones;
            Unidades += acumulado.Unidades;
            Peso += acumulado.Peso;
        }

        // Textos de los totales, con los formatos de VentasPorEntidad.
        public string LabelOperaciones { get { return Operaciones.ToString(); } }

        public string LabelUnidades { get { return Unidades.ToString("0") + " U"; } }

        public string LabelPeso { get { return Peso.ToString("0.000") + " kg"; } }

        public string LabelImporte { get { return Importe.ToString(Moneda == null ? "0.#" : Moneda.GetMascara(false, true)); } }
    }
}
