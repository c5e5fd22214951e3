/*
 * Models one on-screen keyboard key as a bindable object that raises PropertyChanged so a view can
 * redraw it. The key holds four character slots and matching alignment slots: index 0 and 1 are
 * the primary character in normal and extended mode, and index 2 and 3 are the secondary
 * character. SetModoExtendido picks which pair the computed properties read. SetMayusculas
 * rewrites the stored characters and sets the case applied when they are read. Each setter
 * notifies only when the value changes, but both Set methods always notify their derived
 * properties.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace DRADEVO.Controls
{
    public class Tecla : INotifyPropertyChanged
    {
        #region Fields
        private int FIdTecla;
        private Key FKeyAsociada;
        /// <summary>
        /// Must keep at least four elements, since the loops and the computed properties index up
        /// to 3; a zero char in a slot means the slot is empty.
        /// </summary>
        private char[] FCaracteresTecla = new char[4];
        private BitmapImage FImagenTecla;
        private VerticalAlignment[] FAlignVertCaracteresTecla = new VerticalAlignment[4];
        private HorizontalAlignment[] FAlignHorCaracteresTecla = new HorizontalAlignment[4];
        private string FTextoTecla;
        private HorizontalAlignment FImagenHorizontalAlignment;
        /// <summary>
        /// Text defaults to Right, while the image and every character slot are set to Center in
        /// the constructor.
        /// </summary>
        private HorizontalAlignment FTextoHorizontalAlignment = HorizontalAlignment.Right;
        private bool FIsKeyPressed;
        private bool FModoExtendido;
        private bool FMayusActivas;
        /// <summary>
        /// Two size entries; every constructor writes the same value to both.
        /// </summary>
        private SizeTecla[] FSizeTecla = new SizeTecla[2];
        #endregion

        /// <summary>
        /// Base constructor that the other constructors chain to. It sets both sizes to Normal and
        /// centres the image and all four character slots.
        /// </summary>
        public Tecla(int idTecla)
        {
            FIdTecla = idTecla;
            FSizeTecla[0] = SizeTecla.Normal;
            FSizeTecla[1] = SizeTecla.Normal;
            this.FImagenHorizontalAlignment = HorizontalAlignment.Center;
            for (int I = 0; I < 4; I++)
            {
                this.FAlignVertCaracteresTecla[I] = VerticalAlignment.Center;
                this.FAlignHorCaracteresTecla[I] = HorizontalAlignment.Center;
            }
        }

        public Tecla(int idTecla, Key keyAsociada, BitmapImage imagenTecla) : this(idTecla)
        {
            FKeyAsociada = keyAsociada;
            FImagenTecla = imagenTecla;
        }

        /// <summary>
        /// Puts the character in slots 0 and 1, so the primary character is the same in both modes.
        /// Slots 2 and 3 stay zero, so CaracterTeclaSecundaria returns null.
        /// </summary>
        public Tecla(int idTecla, Key keyAsociada, char caracter1) : this(idTecla)
        {
            FKeyAsociada = keyAsociada;
            FCaracteresTecla[0] = caracter1;
            FCaracteresTecla[1] = caracter1;
        }

        public Tecla(int idTecla, Key keyAsociada, char caracter1, SizeTecla sizeTecla)
            : this(idTecla, keyAsociada, caracter1)
        {
            FSizeTecla[0] = sizeTecla;
            FSizeTecla[1] = sizeTecla;
        }

        public int IdTecla
        {
            set { if (this.FIdTecla != value) { this.FIdTecla = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("IdTecla")); } } }
            get { return this.FIdTecla; }
        }

        public Key KeyAsociada
        {
            set { if (this.FKeyAsociada != value) { this.FKeyAsociada = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("KeyAsociada")); } } }
            get { return this.FKeyAsociada; }
        }

        public BitmapImage ImagenTecla
        {
            set { if (this.FImagenTecla != value) { this.FImagenTecla = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("ImagenTecla")); } } }
            get { return this.FImagenTecla; }
        }

        /// <summary>
        /// The getter returns the live array, so SetMayusculas changes are visible to anyone
        /// holding it. The setter compares references, so editing the array's contents and
        /// assigning the same instance raises no notification.
        /// </summary>
        public char[] CaracteresTecla
        {
            set { if (this.FCaracteresTecla != value) { this.FCaracteresTecla = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("CaracteresTecla")); } } }
            get { return this.FCaracteresTecla; }
        }

        public bool IsKeyPressed
        {
            set { if (this.FIsKeyPressed != value) { this.FIsKeyPressed = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("IsKeyPressed")); } } }
            get { return this.FIsKeyPressed; }
        }

        /// <summary>
        /// Read-only reference, but the array itself can be changed, and doing so raises no
        /// notification.
        /// </summary>
        public SizeTecla[] SizeTeclas
        {
            get { return this.FSizeTecla; }
        }

        public HorizontalAlignment ImagenHorizontalAlignment
        {
            set { if (this.FImagenHorizontalAlignment != value) { this.FImagenHorizontalAlignment = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("ImagenHorizontalAlignment")); } } }
            get { return this.FImagenHorizontalAlignment; }
        }

        public string TextoTecla
        {
            set { if (this.FTextoTecla != value) { this.FTextoTecla = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("TextoTecla")); } } }
            get { return this.FTextoTecla; }
        }

        public HorizontalAlignment TextoHorizontalAlignment
        {
            set { if (this.FTextoHorizontalAlignment != value) { this.FTextoHorizontalAlignment = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("TextoHorizontalAlignment")); } } }
            get { return this.FTextoHorizontalAlignment; }
        }

        public HorizontalAlignment[] AlignHorCaracteresTecla
        {
            get { return FAlignHorCaracteresTecla; }
        }

        public VerticalAlignment[] AlignVertCaracteresTecla
        {
            get { return FAlignVertCaracteresTecla; }
        }

        /// <summary>
        /// The four Align…Ppal/Secundaria getters map the mode to a slot: primary reads 0 or 1,
        /// secondary reads 2 or 3 when extended. They change only through SetModoExtendido, which
        /// raises their notifications.
        /// </summary>
        public HorizontalAlignment AlignHorTeclaPpal
        {
            get
            {
                int indice = (FModoExtendido) ? 1 : 0;
                return FAlignHorCaracteresTecla[indice];
            }
        }

        public VerticalAlignment AlignVertTeclaPpal
        {
            get
            {
                int indice = (FModoExtendido) ? 1 : 0;
                return FAlignVertCaracteresTecla[indice];
            }
        }

        public HorizontalAlignment AlignHorTeclaSecundaria
        {
            get
            {
                int indice = (FModoExtendido) ? 3 : 2;
                return FAlignHorCaracteresTecla[indice];
            }
        }

        public VerticalAlignment AlignVertTeclaSecundaria
        {
            get
            {
                int indice = (FModoExtendido) ? 3 : 2;
                return FAlignVertCaracteresTecla[indice];
            }
        }

        /// <summary>
        /// Returns null for an empty slot; otherwise applies the current case flag on read.
        /// Example: slot 0 holds 'A', not extended, caps off, so this returns 'a'. Extended mode
        /// reads slot 1 instead.
        /// </summary>
        public char? CaracterTeclaPpal
        {
            get
            {
                int indice = (FModoExtendido) ? 1 : 0;
                char caracterTeclaPpal = FCaracteresTecla[indice];
                if (caracterTeclaPpal == default(char))
                {
                    return null;
                }
                else
                {
                    if (FMayusActivas)
                    {
                        return HelperChar.ToUpper(caracterTeclaPpal);
                    }
                    else
                    {
                        return HelperChar.ToLower(caracterTeclaPpal);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the primary character over slots 2/3, but the case is converted with
        /// char.ToUpper/ToLower rather than HelperChar.
        /// </summary>
        public char? CaracterTeclaSecundaria
        {
            get
            {
                int indice = (FModoExtendido) ? 3 : 2;
                char caracterTeclaSecundaria = FCaracteresTecla[indice];
                if (caracterTeclaSecundaria == default(char))
                {
                    return null;
                }
                else
                {
                    if (FMayusActivas)
                    {
                        return char.ToUpper(caracterTeclaSecundaria);
                    }
                    else
                    {
                        return char.ToLower(caracterTeclaSecundaria);
                    }
                }
            }
        }

        /// <summary>
        /// Notifies all six derived properties on every call, even when the mode does not change,
        /// because each of them depends on the index chosen here.
        /// </summary>
        public void SetModoExtendido(bool modoExtendido)
        {
            FModoExtendido = modoExtendido;
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("AlignHorTeclaPpal"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("AlignVertTeclaPpal"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("AlignHorTeclaSecundaria"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("AlignVertTeclaSecundaria"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("CaracterTeclaPpal"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("CaracterTeclaSecundaria"));
            }
        }

        /// <summary>
        /// Sets the case flag used by the character getters and also rewrites all four stored slots
        /// in place, empty ones included. Only the two character properties are notified, since the
        /// alignment slots are unaffected.
        /// </summary>
        public void SetMayusculas(bool toUpper,string cultura)
        {
            FMayusActivas = toUpper;
            for(int I = 0;I < 4;I++)
            {
                // Only the exact culture strings "th" and "th-TH" use the Tailandia conversions.
                // Any other value, including null, uses the general HelperChar conversion.
                switch(cultura)
                {
                    case("th"):
                    case("th-TH"):
                        FCaracteresTecla[I] = (toUpper) ? HelperChar.ToUpperTailandia(FCaracteresTecla[I]) : HelperChar.ToLowerTailandia(FCaracteresTecla[I]);
                    break;
                    default:
                        FCaracteresTecla[I] = (toUpper) ? HelperChar.ToUpper(FCaracteresTecla[I]) : HelperChar.ToLower(FCaracteresTecla[I]);
                    break;

                }
            }

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("CaracterTeclaPpal"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("CaracterTeclaSecundaria"));
            }
        }

        #region Navegacion
        /// <summary>
        /// Indica si la tecla corresponde a un movimiento del foco de navegación en el Viewer
        /// </summary>
        public bool IsTeclaNavegacion()
        {
            // True only for Return and the four arrow keys. Every other key, including the default
            // Key value, is not navigation.
            switch (KeyAsociada)
            { 
                case System.Windows.Input.Key.Return:
                case System.Windows.Input.Key.Left:
                case System.Windows.Input.Key.Up:
                case System.Windows.Input.Key.Right:
                case System.Windows.Input.Key.Down:
                    return true;
                default:
                    return false;
            
            }
                
        }
        #endregion
        #region ClasesAux
        #region AlignmentTecla
        /// <summary>
        /// Members carry explicit integer values that nothing in this class reads or compares with
        /// IdTecla.
        /// </summary>
        public enum PosicionTecla
        {
            Up = 23,
            Back = 12,
            Supr = 25,
            Left = 35,
            Down = 36,
            Right = 37,
            LeftShift = 38,
            BloqMayus = 39,
            Espacio = 40,
            Extendido = 41,
            AlternarAlfabetos = 42,
            Return=43
        }
        #endregion
        #region SizeTecla
        /// <summary>
        /// Nested in Tecla, which is why the fields and constructors can name it without
        /// qualification. The explicit values are not used by any code in this class.
        /// </summary>
        public enum SizeTecla
        {
            Normal = 20,
            Mediana = 22,
            Grande = 32
        }
        #endregion
        #endregion

        /// <summary>
        /// Raised directly from each setter and from the two Set methods; the null checks there
        /// skip the notifications when nothing is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
