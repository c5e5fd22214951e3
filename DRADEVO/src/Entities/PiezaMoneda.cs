using System.Xml.Serialization;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Representa una Pieza de Moneda que se usa para pagar Documentos.
    /// </summary>
    public class PiezaMoneda : DRADEVO.Base.EntidadSeleccionable, DRADEVO.Base.IPosicionable
    {
        private decimal importe;
        private int posicion;
        private byte[] imagen;
        private Moneda moneda;

        public int IdPiezaMoneda { get; set; }
        public int IdMoneda { get; set; }
        /// <summary>
        /// Moneda a la que pertenece esta pieza
        /// </summary>
        public Moneda Moneda
        {
            get { return moneda;}
            set
            {
                if (moneda != value)
                {
                    moneda = value;
                    SendPropertyChanged("Moneda");
                }
            }
        }
        /// <summary>
        /// Importe de la moneda
        /// </summary>
        public decimal Importe
        {
            get { return importe; }
            set
            {
                if (importe != value)
                {
                    importe = value;
                    this.IsModified = true;
                    SendPropertyChanged("Importe");
                }
            }
        }
        /// <summary>
        /// Orden en el que aparece esta pieza de moneda en la botonera
        /// </summary>
        public int Posicion
        {
            get { return posicion; }
            set
            {
                if (posicion != value)
                {
                    posicion = value;
                    this.IsModified = true;
                    SendPropertyChanged("Posicion");
                }
            }
        }
        /// <summary>
        /// Imagen de la pieza de moneda
        /// </summary>
        public byte[] Imagen
        {
            get { return imagen; }
            set
            {
                if (imagen != value)
                {
                    imagen = value;
                    this.IsModified = true;
                    SendPropertyChanged("Imagen");
                }
            }
        }

        /// <summary>
        /// Descripción de la entidad, se usa en el contexto del ListBox
        /// </summary>
        public string Descripcion
        {
            get
            {
                if (Moneda != null)
                {
                    string formato;
                    // Whole amounts are shown without decimals, e.g. 2 becomes "2", while 0.50
                    // uses the currency's decimals.
                    if (Importe == (int)Importe)
                        formato = Moneda.GetMascara(0);
                    else
                        formato = Moneda.GetMascara(this.Moneda.Decimales);
                    return Importe.ToString(formato);
                }
                else
                    return Importe.ToString("#.#");
            }
        }
    }
}
