/*
 * Model of one label element: text and font formatting, size, rotation, line thickness, radius,
 * barcode settings, grid position and selection state. Most formatting and layout properties keep
 * a backing field and raise PropertyChanged on every set, even when the value is unchanged, so
 * bound views refresh. The ids, spans, position and drag state are plain auto-properties that
 * notify nobody. Clone builds a detached copy with its own Posicion, and the two UI references
 * marked XmlIgnore are left out of both XML serialization and the copy.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class ElementoEtiqueta : IElementoEtiqueta, INotifyPropertyChanged, ICloneable
    {
        private bool isBold;
        private bool isCursiva;
        private string valor;
        private string fontFamily;
        private double fontSize;
        private TextAlignment textAlignment;
        private double rotacion;
        private double grosorLinea;
        private bool isElementoRotado;
        private double width;
        private double height;
        private VerticalAlignment verticalAlignment;
        private bool isSelected;
        private bool isLabelCodigoBarrasVisible;
        private double radius;
        private ConfigCodigoBarras configCodigoBarras;

        /// <summary>
        /// New elements start at font size 10, rotation 270 and Arial, while the other fields keep
        /// their type defaults, such as width, height and radius of 0 and bold off. These setters
        /// fire PropertyChanged before any handler can be attached, so nothing is notified.
        /// </summary>
        public ElementoEtiqueta()
        {
            this.FontSize = 10.0;
            this.Rotacion = 270;
            this.FontFamily = "Arial";
        }

        public int IdElemento { get; set; }

        public long Indice { get; set; }
        public long IdCampoDisponible { get; set; }
        public int IdCampoTrazabilidad { get; set; }

        /// <summary>
        /// XmlSerializer skips this member, so after an element is read back from XML it stays null
        /// until something assigns it.
        /// </summary>
        [XmlIgnore]
        public FrameworkElement FrameworkElement { get; set; }

        public TipoElementoEtiqueta Tipo { get; set; }
        public TipoFormatoNumerico Formato { get; set; }
        /// <summary>
        /// The setter raises the change without comparing to the old value. Clone assigns this same
        /// value to the copy rather than building a new one as it does for Posicion.
        /// </summary>
        public ConfigCodigoBarras ConfigCodigoBarras 
        { 
            get
            {
                return configCodigoBarras;
            }
            set
            {
                this.configCodigoBarras = value;
                SendPropertyChanged("ConfigCodigoBarras");
            }
        }

        public string FontFamily
        {
            get { return this.fontFamily; }
            set
            {
                this.fontFamily = value;
                SendPropertyChanged("FontFamily");
            }
        }
        public double FontSize
        {
            get { return this.fontSize; }
            set
            {
                this.fontSize = value;
                SendPropertyChanged("FontSize");
            }
        }

        public TextAlignment TextAlignment
        {
            get { return this.textAlignment; }
            set
            {
                this.textAlignment = value;
                SendPropertyChanged("TextAlignment");
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return this.verticalAlignment; }
            set
            {
                this.verticalAlignment = value;
                SendPropertyChanged("VerticalAlignment");
            }
        }

        public bool IsBold
        {
            get
            {
                return this.isBold;
            }
            set
            {
                this.isBold = value;
                SendPropertyChanged("IsBold");
            }
        }

        public bool IsCursiva
        {
            get
            {
                return this.isCursiva;
            }
            set
            {
                this.isCursiva = value;
                SendPropertyChanged("IsCursiva");
            }
        }

        public string Valor
        {
            get { return valor; }
            set
            {
                this.valor = value;
                SendPropertyChanged("Valor");
            }
        }

        public double Rotacion
        {
            get { return rotacion; }
            set
            {
                this.rotacion = value;
                SendPropertyChanged("Rotacion");
            }
        }

        /// <summary>
        /// FormatoFecha and the two span counts are plain auto-properties, so changing them raises
        /// no PropertyChanged. Clone copies the spans but not FormatoFecha, which stays null in the
        /// copy.
        /// </summary>
        public System.Globalization.DateTimeFormatInfo FormatoFecha { get; set; }
        public int SpanColumnas { get; set; }
        public int SpanFilas { get; set; }

        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                SendPropertyChanged("Width");
            }
        }

        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                SendPropertyChanged("Height");
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                SendPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Posicion has no backing field or notification. Clone reads its X, Y, Columna and Fila,
        /// so it must be non-null before Clone is called or a NullReferenceException is thrown.
        /// </summary>
        public Base.PuntoCuadricula Posicion { get; set; }

        /// <summary>
        /// Esta propiedad es para cuando el elemento está rotado a 90º y el elemento 
        /// adorno en el adorner rendering de su contenedor rota a 180º (y los controlpoints están al revés del elemento)
        /// </summary>
        public bool IsElementoRotado
        {
            get
            {
                return isElementoRotado;
            }
            set
            {
                isElementoRotado = value;
                SendPropertyChanged("IsElementoRotado");
            }
        }

        /// <summary>
        /// propiedad para saber si se ha realizado la rotación del AdornerElemento al que pertenece el wrapPanel 
        /// (si el campo se hubiera incluido en un evento anterior)
        /// </summary>
        public bool IsRotacionAplicada { get; set; }

        /// <summary>
        /// Determina si la "etiqueta" del código de barras está visible (código EAN o tipo 128)
        /// </summary>
        public bool IsLabelCodigoBarrasVisible
        {
            get
            {
                return this.isLabelCodigoBarrasVisible;
            }
            set
            {
                this.isLabelCodigoBarrasVisible = value;
                SendPropertyChanged("IsLabelCodigoBarrasVisible");
            }
        }

        public double GrosorLinea 
        { 
            get 
            { 
                return grosorLinea; 
            } 
            set 
            {
                this.grosorLinea = value; 
                SendPropertyChanged("GrosorLinea"); 
            } 
        }

        /// <summary>
        /// Also excluded from XML serialization, and Clone does not copy it, so a clone starts with
        /// no adorner.
        /// </summary>
        [XmlIgnore]
        public AdornerElemento AdornerPrev { get; set; }

        /// <summary>
        /// Drag and in-progress selection state is neither notified nor copied by Clone, so a clone
        /// starts with null and false here; IsSelected is likewise left false.
        /// </summary>
        public DRADEVO.Base.PuntoCuadricula PosicionFinalArrastre { get; set; }
        public bool IsSeleccionando { get; set; }

        public double Radius 
        { 
            get 
            { 
                return radius; 
            } 
            set 
            { 
                this.radius = value; 
                SendPropertyChanged("Radius"); 
            } 
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, and with no subscribers the null check makes
        /// it do nothing. The name is a plain string, so renaming a property means updating the
        /// string passed in its setter.
        /// </summary>
        private void SendPropertyChanged(string pName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(pName));
            }
        }

        #endregion

        /// <summary>
        /// Returns the copy typed as object, so callers must cast. The constructor's defaults run
        /// first and are then overwritten by the initializer, so the copy ends with this element's
        /// font size, rotation and font family.
        /// </summary>
        public object Clone()
        {
            // Posicion is rebuilt as a new PuntoCuadricula, so changing the copy's position leaves
            // the original's untouched. The remaining members are assigned straight across, with
            // FontFamily and IsBold read from their fields, which hold the same values as the
            // properties.
            return new ElementoEtiqueta()
            {
                Posicion = new Base.PuntoCuadricula()
                { 
                    X = this.Posicion.X,
                    Y = this.Posicion.Y,
                    Columna = this.Posicion.Columna, 
                    Fila=this.Posicion.Fila,
                },
                FontFamily = this.fontFamily,
                FontSize = this.FontSize,
                Formato = this.Formato,
                GrosorLinea = this.GrosorLinea,
                Height = this.Height,
                IdCampoDisponible = this.IdCampoDisponible,
                IdCampoTrazabilidad = this.IdCampoTrazabilidad,
                IdElemento = this.IdElemento,
                Indice = this.Indice,
                IsBold = this.isBold,
                IsCursiva = this.IsCursiva,
                ConfigCodigoBarras = this.ConfigCodigoBarras,
                IsElementoRotado = this.IsElementoRotado,
                IsRotacionAplicada = this.IsRotacionAplicada,
                Rotacion = this.Rotacion,
                SpanColumnas = this.SpanColumnas,
                SpanFilas = this.SpanFilas,
                TextAlignment = this.TextAlignment,
                Tipo = this.Tipo,
                Valor = this.Valor,
                VerticalAlignment = this.VerticalAlignment,
                Width = this.Width,
                Radius = this.Radius,
                IsLabelCodigoBarrasVisible = this.IsLabelCodigoBarrasVisible
            };
        }
    }
}
