/*
 * Describes a label template: its size in display units with millimetre accessors, the feed
 * settings that reduce the usable height, and the elements placed on it. A grid of points spaced
 * SizeCuadricula apart over Width by HeightVisible is built lazily on the first Cuadricula read.
 * Each setter that affects the grid drops it, so the next read rebuilds it. GetPuntoCuadricula
 * maps a position to its grid point, and AddElemento sizes new elements in whole grid cells. Most
 * setters also mark IsModified and notify dependent properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Entities
{
    public class PlantillaEtiqueta : Base.Entidad, IPlantillaEtiqueta, ICloneable
    {
        #region Propiedades
        private string descripcion;
        private double width;
        private double height;
        private double widthMilimetros;
        private double heightMilimetros;
        private Thickness margen;
        private int forwardFeed;
        private bool isBackwardFeedEnabled;
        private Base.PuntoCuadricula[] cuadricula = null;
        private int sizeCuadricula;

        public PlantillaEtiqueta()
        {
            Elementos = new List<ElementoEtiqueta>();
            // The SizeCuadricula setter stores 0 as 1, so a new template starts with a one-unit
            // grid.
            this.SizeCuadricula = 0;
            this.ForwardFeed = 56;
        }

        private void Inicializar()
        {

        }
        public int Id { get; set; }

        public TipoEtiqueta Tipo { get; set; }

        /// <summary>
        /// Descripcion de la etiqueta
        /// </summary>
        public string Descripcion
        {
            get { return descripcion; }
            set
            {
                descripcion = value;
                IsModified = true;
                SendPropertyChanged("Descripcion");
            }
        }

        /// <summary>
        /// Has no field of its own; it reads Descripcion and so changes with it.
        /// </summary>
        public string Nombre { get { return Descripcion; } }

        /// <summary>
        /// Lista de elementos a mostrar en la etiqueta
        /// </summary>
        public List<ElementoEtiqueta> Elementos { get; set; }

        /// <summary>
        /// Ancho de la etiqueta
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                IsModified = true;
                EsNecesarioRefrescarCuadricula = true;
                // Dropping the grid makes the next Cuadricula read rebuild it for the new width.
                this.cuadricula = null;
                SendPropertyChanged("Width");
            }
        }

        public double WidthEnMilimetros
        {
            get
            {
                // Converts back at 3.779 units per millimetre and rounds to a whole number: Width
                // 100 gives 26.46, shown as 26.
                return Math.Ceiling(Math.Round(this.Width / 3.779));
            }
            set
            {
                this.widthMilimetros = value;
                // 50 mm sets Width to 188.95 through the Width setter, so the grid reset and
                // notifications happen there.
                Width = this.widthMilimetros * 3.779;
            }
        }

        /// <summary>
        /// Alto de la etiqueta
        /// </summary>
        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                IsModified = true;
                EsNecesarioRefrescarCuadricula = true;
                this.cuadricula = null;
                SendPropertyChanged("Height");
                SendPropertyChanged("HeightVisible");
            }
        }

        /// <summary>
        /// Usable height after taking off the feed distance plus a fixed 7. With the default
        /// ForwardFeed of 56 and Height 200 this is 200 − (31.74 + 7) ≈ 161.26, or 193 when
        /// backward feed is enabled.
        /// </summary>
        public double HeightVisible { get { return this.Height - (this.ForwardFeedEnPixeles + 7); } }

        public double ForwardFeedEnPixeles
        {
            get
            {
                if (IsBackwardFeedEnabled)
                    return 0;

                // Computed as forwardFeed × 0.15 × 3.779, so 56 gives 8.4 and then about 31.74.
                double distanciaCm = this.forwardFeed * 0.15;
                double distanciaEnPixels = distanciaCm * 3.779;
                return distanciaEnPixels;
            }
        }

        public double HeightEnMilimetros
        {
            get
            {
                return Math.Ceiling(Math.Round(this.height / 3.779));
            }
            set
            {
                this.heightMilimetros = value;
                this.Height = this.heightMilimetros * 3.779;
            }
        }

        public int ForwardFeed
        {
            get { return forwardFeed; }
            set
            {
                forwardFeed = value;
                IsModified = true;
                EsNecesarioRefrescarCuadricula = true;
                this.cuadricula = null;
                SendPropertyChanged("ForwardFeed");
                // HeightVisible depends on the feed, so it is notified along with ForwardFeed.
                SendPropertyChanged("HeightVisible");
                SendPropertyChanged("Height");
            }
        }

        public bool IsBackwardFeedEnabled
        {
            get { return isBackwardFeedEnabled; }
            set
            {
                isBackwardFeedEnabled = value;
                IsModified = true;
                EsNecesarioRefrescarCuadricula = true;
                this.cuadricula = null;
                SendPropertyChanged("IsBackwardFeedEnabled");
                SendPropertyChanged("HeightVisible");
                SendPropertyChanged("Height");
            }
        }

        public Thickness Margen
        {
            get { return margen; }
            set
            {
                margen = value;
                if (this.width > 0 && this.height > 0)
                    this.Inicializar();
            }
        }
        [XmlIgnore]
        public ILoaderEtiqueta Loader { get; set; }
        [XmlIgnore]
        public ILoaderDataSourceEtiqueta LoaderDataSource { get; set; }

        public int SizeCuadricula
        {
            get { return this.sizeCuadricula; }
            set
            {
                this.sizeCuadricula = value;
                // Storing zero as 1 keeps the integer divisions in CrearCuadricula and
                // GetPuntoCuadricula from dividing by zero through this setter.
                if (this.sizeCuadricula == 0)
                    this.sizeCuadricula = 1;
                this.EsNecesarioRefrescarCuadricula = true;
                this.cuadricula = null;
                SendPropertyChanged("SizeCuadricula");
            }
        }

        public Base.PuntoCuadricula[] Cuadricula
        {
            get
            {
                // Built on the first read after any reset; the result can still be null when
                // HeightVisible is below 1, because CrearCuadricula then returns without building.
                if (this.cuadricula == null)
                    this.CrearCuadricula();
                return this.cuadricula;
            }
        }
        [XmlIgnore]
        public bool EsNecesarioRefrescarCuadricula { get; set; }

        #endregion

        #region Metodos

        public ElementoEtiqueta AddElemento(TipoElementoEtiqueta tipo, Base.PuntoCuadricula posicion)
        {
            ElementoEtiqueta elemento = new ElementoEtiqueta();
            elemento.Indice = DateTime.Now.Ticks;
            elemento.Tipo = tipo;
            elemento.Posicion = posicion;
            // Sizes are whole multiples of the grid step: with SizeCuadricula 10, a barcode gets
            // 150 × 70 (15 and 7 cells) and other elements get 100 × 20.
            if (tipo == TipoElementoEtiqueta.CodigoBarras)
            {
                int value = this.GetValorEnPuntos(150);
                elemento.Width = this.sizeCuadricula * value;
                value = this.GetValorEnPuntos(75);
                elemento.Height = this.sizeCuadricula * value;
            }
            else
            {
                int value = this.GetValorEnPuntos(100);
                elemento.Width = this.sizeCuadricula * value;
                value = this.GetValorEnPuntos(25);
                elemento.Height = this.sizeCuadricula * value;
                // Vertical lines swap the defaults, giving 20 × 100 with step 10; images ignore
                // the grid and get 200 × 100.
                if (tipo == TipoElementoEtiqueta.LineaVertical)
                {
                    // Las líneas verticales, se crean a la inversa
                    double width = elemento.Width;
                    elemento.Width = elemento.Height;
                    elemento.Height = width;
                }
                else if (tipo == TipoElementoEtiqueta.Imagen)
                {
                    elemento.Width = 200;
                    elemento.Height = 100;
                }
            }
            elemento.GrosorLinea = 1;
            Elementos.Add(elemento);
            IsModified = true;

            return elemento;
        }

        int GetValorEnPuntos(double value)
        {
            double valorEnPuntos = (double)(value / this.sizeCuadricula);
            // Any positive quotient below 1 becomes 1, so an element spans at least one cell;
            // larger quotients are floored. With step 40, 25 gives 0.625 → 1 and 150 gives 3.75 →
            // 3.
            if (valorEnPuntos > 0 && valorEnPuntos < 1)
                return 1;
            return (int)Math.Floor((double)(value / this.sizeCuadricula));
        }

        /// <summary>
        /// Quitar todos los elementos agregados a la plantilla
        /// </summary>
        public void Limpiar()
        {
            this.Elementos.Clear();
        }

        /// <summary>
        /// Cargar cuadricula para posicionar objetos
        /// </summary>
        private void CrearCuadricula()
        {
            // Below one unit of visible height no grid is built, and cuadricula stays null.
            if (this.HeightVisible < 1)
                return;
            // Width and HeightVisible are truncated to int before the integer division, and one
            // extra row and column cover the far edge. Width 100, HeightVisible 50.5 and step 10
            // give 11 columns × 6 rows = 66 points.
            int numColumnas = (int)this.Width / this.SizeCuadricula;
            int numFilas = (int)this.HeightVisible / this.SizeCuadricula;
            numColumnas++;
            numFilas++;

            this.cuadricula = new Base.PuntoCuadricula[numFilas * numColumnas];

            for (int i = 0; i < numFilas * numColumnas; i++)
            {
                // Row-major order: with 11 columns, index 13 is row 1, column 2, at X 20, Y 10.
                int fila = i / numColumnas;
                int columna = i - (fila * numColumnas);

                double X = this.SizeCuadricula * columna;
                double Y = this.SizeCuadricula * fila;
                this.cuadricula[i] = new Base.PuntoCuadricula { X = X, Y = Y, Columna = columna, Fila = fila };
            }
            this.EsNecesarioRefrescarCuadricula = false;
        }

        public Base.PuntoCuadricula GetPuntoCuadricula(Point posicion)
        {
            // The cell comes from truncating division, so (25, 13) with step 10 is column 2, row
            // 1. SingleOrDefault returns null for a cell outside the grid.
            int numCol = (int)posicion.X / this.SizeCuadricula;
            int numFila = (int)posicion.Y / this.SizeCuadricula;
            return this.Cuadricula == null ? null : this.Cuadricula.SingleOrDefault(pc => pc.Columna == numCol && pc.Fila == numFila);
        }

        public Object Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares Loader and the grid
            // array with the original. LoaderDataSource is cleared, and Elementos is replaced with
            // element-by-element clones so element edits on the clone don't reach the original.
            PlantillaEtiqueta clon = (PlantillaEtiqueta)this.MemberwiseClone();
            clon.LoaderDataSource = null;
            List<ElementoEtiqueta> elementosClon = new List<ElementoEtiqueta>();
            foreach (ElementoEtiqueta elemento in clon.Elementos)
            {
                elementosClon.Add((ElementoEtiqueta)elemento.Clone());
            }
            clon.Elementos = elementosClon;
            return clon;
        }
        #endregion

    }
}
