/*
 * A borderless window plays a presentation full screen on the primary or secondary monitor. It
 * combines a display bar, an article image panel that is used only on 4:3 screens, and a hosted
 * document frame. Show must size and place the window first, because that sets proporcionScreen,
 * which PosicionarDisplay and RedimensionarPresentacion then use to lay out the bar, the document
 * frame and the slide panels. ShowDiapositiva alternates between two stacked slide panels: it
 * loads the next image into the back panel and brings that panel forward with a fade or an instant
 * opacity swap. A mouse click closes the window and raises OnClosed only when the show was started
 * as cancelable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Utils;

using DRADEVO.Modules;

namespace DRADEVO.Modules
{
    public partial class ViewPresentacion : Window, DRADEVO.Base.IViewPresentacion
    {
        #region flic

        /// <summary>
        /// Ids of the two stacked slide panels. idPanelDiapositiva records which one is currently
        /// in front.
        /// </summary>
        private const int ID_PANEL_DIAPOSITIVA_1 = 1;
        private const int ID_PANEL_DIAPOSITIVA_2 = 2;
        private const int MAX_INTENTOS_REPRODUCCION = 3;

        private int idPanelDiapositiva = ID_PANEL_DIAPOSITIVA_1;

        private Documento documento = null;
        private Presentacion presentacion = null;

        private bool isCancelable = false;
        private bool isDisplayVisible = false;
        private bool isDocumentoVisible = false;

        /// <summary>
        /// Set in RedimensionarView from the monitor the window is shown on. It selects the
        /// widescreen or 4:3 layout for the bar, the slide panels and the image scaling.
        /// </summary>
        private ProporcionPantalla proporcionScreen;

        /// <summary>
        /// Kept so ImagenArticulo can fall back to the logo when it is given a null image.
        /// </summary>
        private BitmapImage logoScalePos;

        /// <summary>
        /// Fade-in and fade-out storyboards applied to the slide panels when transitions are
        /// enabled.
        /// </summary>
        private Storyboard sbMostrar;
        private Storyboard sbOcultar;

        #endregion

        public ViewPresentacion()
        {
            InitializeComponent();

            #region Main.Window

            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;

            #endregion

            #region auxiliares

            this.isDisplayVisible = true;
            this.isDocumentoVisible = true;

            try
            {
                // If the resource is missing or is not a BitmapImage, the empty catch leaves the
                // logo null and the article image empty.
                this.logoScalePos = (BitmapImage)Application.Current.Resources["Img_LogoSmall"];
                this.imagenArticulo.Source = this.logoScalePos;
            }
            catch { }

            #endregion

            #region reset.values

            try
            { this.Display.Initialize(); }
            catch { }

            #endregion

            // Unlike the logo lookup, these are not guarded; FindResource throws if either
            // storyboard is missing.
            sbMostrar = (Storyboard)this.FindResource("storyboardMostrar");
            sbOcultar = (Storyboard)this.FindResource("storyboardOcultar");
        }

        /// <summary>
        /// Releases the display and drops the document without closing the window. Errors from the
        /// display's Dispose are swallowed.
        /// </summary>
        public void Dispose()
        {
            Topmost = false;

            if (this.Display != null)
            {
                try
                { this.Display.Dispose(); }
                catch { }
            }

            this.Documento = null;
        }
        
        #region IViewPresentacion

        /// <summary>
        /// The setter skips work when the same instance is set again. Otherwise it pushes the
        /// document into the current frame; a frame created later in PosicionarDisplay receives it
        /// there.
        /// </summary>
        public Documento Documento
        {
            get
            {
                return this.documento;
            }
            set
            {
                if (this.documento != value)
                {
                    this.documento = value;

                    if (this.FrameDocumentoPresentacion != null)
                    {
                        this.FrameDocumentoPresentacion.Documento = this.documento;
                    }
                }
            }
        }

        public IDisplayPresentacion Display
        {
            get
            {
                return this.display;
            }
        }

        /// <summary>
        /// Returns null when the current source is not a BitmapImage.
        /// </summary>
        public BitmapImage ImagenArticulo
        {
            get
            {
                return this.imagenArticulo.Source as BitmapImage;
            }
            set
            {
                try
                {
                    // A real image fills the panel and may be cropped (UniformToFill). Null
                    // restores the logo scaled to fit whole (Uniform).
                    if (value != null)
                    {
                        this.imagenArticulo.Source = value;
                        this.imagenArticulo.Stretch = Stretch.UniformToFill;
                    }
                    else
                    {
                        this.imagenArticulo.Source =  this.logoScalePos;
                        this.imagenArticulo.Stretch = Stretch.Uniform;
                    }
                }
                catch { }
            }
        }

        public IFrameDocumentoPresentacion FrameDocumentoPresentacion { get; private set; }

        public bool IsDisplayVisible
        {
            get
            {
                return this.isDisplayVisible;
            }
            set
            {
                this.isDisplayVisible = value;
                this.PanelDisplay.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsDocumentoVisible
        {
            get
            {
                return this.isDocumentoVisible;
            }
            set
            {
                this.isDocumentoVisible = value;
                this.hostFrameDocumento.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region metodos

        /// <summary>
        /// The order matters: RedimensionarView picks the monitor and sets proporcionScreen, which
        /// the two layout calls that follow depend on.
        /// </summary>
        public void Show(bool showAtPrimaryScreen, Presentacion presentacion, bool isCancelable)
        {
            this.presentacion = presentacion;
            this.isCancelable = isCancelable;

            this.RedimensionarView(showAtPrimaryScreen);
            this.PosicionarDisplay();
            this.RedimensionarPresentacion();

            // Both panels stay visible; which one the viewer sees depends only on their opacity.
            this.PanelDiapositiva1.Visibility = Visibility.Visible;
            this.PanelDiapositiva2.Visibility = Visibility.Visible;

            this.imagen1.Source = null;
            this.imagen2.Source = null;
        }

        /// <summary>
        /// Loads the slide into whichever panel is at the back and brings it forward. For example,
        /// with panel 1 in front, the image goes into imagen2, panel 2 becomes the front and the id
        /// switches to 2. A null slide still swaps panels, bringing forward whatever image the back
        /// panel holds.
        /// </summary>
        public void ShowDiapositiva(Diapositiva diapositiva)
        {
            FrameworkElement elTogether = null;
            FrameworkElement elHidden = null;

            switch (this.idPanelDiapositiva)
            {
                case ID_PANEL_DIAPOSITIVA_1:
                    elTogether = this.PanelDiapositiva2;
                    elHidden = this.PanelDiapositiva1;

                    if (diapositiva != null) { this.imagen2.Source = HelperImagen.GetBitmapImageFromBytes(diapositiva.Imagen); this.RedimensionarDiapositiva(this.imagen2, diapositiva); }

                    this.idPanelDiapositiva = ID_PANEL_DIAPOSITIVA_2;
                    break;

                case ID_PANEL_DIAPOSITIVA_2:
                    elTogether = this.PanelDiapositiva1;
                    elHidden = this.PanelDiapositiva2;

                    if (diapositiva != null) { this.imagen1.Source = HelperImagen.GetBitmapImageFromBytes(diapositiva.Imagen); this.RedimensionarDiapositiva(this.imagen1, diapositiva); }

                    this.idPanelDiapositiva = ID_PANEL_DIAPOSITIVA_1;
                    break;
            }

            // Transitions are used only when a presentation is set and asks for them. Otherwise
            // the opacity swap is instant.
            if (this.presentacion != null && this.presentacion.TransicionEntreDiapositivas)
            {
                this.sbMostrar.Begin(elTogether);
                this.sbOcultar.Begin(elHidden);
            }
            else
            {
                elTogether.Opacity = 1;
                elHidden.Opacity = 0;
            }
        }

        /// <summary>
        /// Places the display bar at the position given by Presentacion.GetPosicionDisplay and
        /// sizes it from a fixed width. Widescreen gives 1024 by about 207.7 with the article panel
        /// hidden. 4:3 gives 820 by about 166.3, and the article panel takes the rest: 1024 - 820 -
        /// 3 - 0.5 = 200.5 wide. Every call creates a new document frame and replaces the host's
        /// content.
        /// </summary>
        private void PosicionarDisplay()
        {
            Point posicionDisplay = Presentacion.GetPosicionDisplay(this.proporcionScreen, VerticalAlignment.Top);

            Canvas.SetLeft(this.PanelDisplay, posicionDisplay.X);
            Canvas.SetTop(this.PanelDisplay, posicionDisplay.Y);

            // Height-to-width ratio of the display bar, applied to the chosen width.
            double proporcionWidthHeightBarra = 0.2028368794326241d;

            switch (this.proporcionScreen)
            {
                case ProporcionPantalla.Widescreen:
                    // Rezisa el display
                    this.viewBoxDisplay.Width = 1024d;
                    this.viewBoxDisplay.Height = this.viewBoxDisplay.Width * proporcionWidthHeightBarra;

                    this.fondoDisplay.Width = this.viewBoxDisplay.Width;
                    this.fondoDisplay.Height = this.viewBoxDisplay.Height;        

                    // Oculta el panel del articulo
                    this.PanelArticulo.Visibility = Visibility.Collapsed;
                    this.fondoArticulo.Width = 0;
                    this.fondoArticulo.Height = 0;

                    // Posiciona el host del documento
                    Canvas.SetLeft(this.hostFrameDocumento, posicionDisplay.X);
                    // The document host sits at a fixed top of 225 on widescreen and 190 on 4:3.
                    Canvas.SetTop(this.hostFrameDocumento, 225d);

                    this.FrameDocumentoPresentacion = new FrameDocumentoPresentacion16x9();
                    this.FrameDocumentoPresentacion.Documento = this.documento;
                    this.hostFrameDocumento.Content = this.FrameDocumentoPresentacion;
                    break;

                case ProporcionPantalla.Normal:
                    // Rezisa el display
                    this.viewBoxDisplay.Width = 820d;
                    this.viewBoxDisplay.Height = this.viewBoxDisplay.Width * proporcionWidthHeightBarra;

                    this.fondoDisplay.Width = this.viewBoxDisplay.Width;
                    this.fondoDisplay.Height = this.viewBoxDisplay.Height;

                    // Rezisa el panel del articulo
                    this.PanelArticulo.Visibility = Visibility.Visible;

                    this.fondoArticulo.Margin = new Thickness(3, 0.5, 0.5, 0.5);
                    this.fondoArticulo.Width = 1024d - this.viewBoxDisplay.Width - this.fondoArticulo.Margin.Left - this.fondoArticulo.Margin.Right;
                    this.fondoArticulo.Height = this.fondoDisplay.Height - this.fondoArticulo.Margin.Top - this.fondoArticulo.Margin.Bottom + 1;

                    this.rectFondo.Margin = new Thickness(3.5, 1, 1.5, 1.5);
                    this.rectFondo.Width = this.fondoArticulo.Width - 1;
                    this.rectFondo.Height = this.fondoArticulo.Height - 1;
                    this.imagenArticulo.Height = this.fondoArticulo.Height - 16;
                    this.imagenArticulo.Width = this.fondoArticulo.Width - 20;

                    // Posiciona el host del documento
                    Canvas.SetLeft(this.hostFrameDocumento, posicionDisplay.X);
                    Canvas.SetTop(this.hostFrameDocumento, 190d);
                    
                    this.FrameDocumentoPresentacion = new FrameDocumentoPresentacion4x3();
                    this.FrameDocumentoPresentacion.Documento = this.Documento;
                    this.hostFrameDocumento.Content = this.FrameDocumentoPresentacion;
                    break;
            }
        }

        /// <summary>
        /// Sizes the window to the full bounds of the chosen monitor and shows it on top. A
        /// secondary monitor is placed directly to the right of the primary's width. If the
        /// requested monitor, or for secondary either monitor, is not found, the window is not
        /// shown and proporcionScreen keeps its previous value.
        /// </summary>
        private void RedimensionarView(bool redimensionarPrimaryScreen)
        {
            System.Windows.Forms.Screen screenPrimaria = HelperScreen.GetPrimaryScreen();
            System.Windows.Forms.Screen screenSecundaria = HelperScreen.GetSecondaryScreen();

            if (redimensionarPrimaryScreen)
            {
                if (screenPrimaria != null)
                {
                    // The position comes from the working area while the size comes from the full
                    // bounds.
                    this.Top = screenPrimaria.WorkingArea.Top;
                    this.Left = screenPrimaria.WorkingArea.Left;
                    this.Width = (double)screenPrimaria.Bounds.Size.Width;
                    this.Height = (double)screenPrimaria.Bounds.Size.Height;
                    this.proporcionScreen = HelperScreen.GetProporcionScreen(screenPrimaria);

                    this.Topmost = true;
                    this.Show();
                }
            }
            else
            {
                if (screenPrimaria != null && screenSecundaria != null)
                {
                    this.Top = screenSecundaria.WorkingArea.Top;
                    this.Left = screenPrimaria.WorkingArea.Left + screenPrimaria.Bounds.Size.Width;
                    this.Width = (double)screenSecundaria.Bounds.Size.Width;
                    this.Height = (double)screenSecundaria.Bounds.Size.Height;
                    this.proporcionScreen = HelperScreen.GetProporcionScreen(screenSecundaria);

                    this.Topmost = true;
                    this.Show();
                }
            }
        }

        /// <summary>
        /// Slide panels are always 1024 wide: 576 high for widescreen and 768 high for 4:3.
        /// </summary>
        private void RedimensionarPresentacion()
        {
            switch (this.proporcionScreen)
            {
                case ProporcionPantalla.Widescreen:
                    // 16:9
                    PanelFondoReproduccion.Width = 1024d;
                    PanelDiapositiva1.Width = 1024d;
                    PanelDiapositiva2.Width = 1024d;

                    PanelFondoReproduccion.Height = 576d;
                    PanelDiapositiva1.Height = 576d;
                    PanelDiapositiva2.Height = 576d;
                    break;

                case ProporcionPantalla.Normal:
                    // 4:3
                    PanelFondoReproduccion.Width = 1024d;
                    PanelDiapositiva1.Width = 1024d;
                    PanelDiapositiva2.Width = 1024d;
                    
                    PanelFondoReproduccion.Height = 768d;
                    PanelDiapositiva1.Height = 768d;
                    PanelDiapositiva2.Height = 768d;
                    break;
            }
        }

        /// <summary>
        /// Scales a slide image for the screen. A widescreen presentation on a 4:3 screen is
        /// stretched to 768 high, and its extra width is shifted left by half. For a 1024x576
        /// slide, the width becomes 768 * 1024 / 576 ≈ 1365.3, and the left margin becomes
        /// OffsetImagenX - 170.7. Every other combination uses the slide's own size and offsets.
        /// With no presentation, it is treated as widescreen.
        /// </summary>
        private void RedimensionarDiapositiva(Image image, DRADEVO.Entities.Diapositiva diapositiva)
        {
            ProporcionPantalla proporcionPresentacion = (this.presentacion != null) ? this.presentacion.ProporcionPantalla : Entities.ProporcionPantalla.Widescreen;

            if (proporcionPresentacion == ProporcionPantalla.Widescreen
            && this.proporcionScreen == DRADEVO.Entities.ProporcionPantalla.Normal)
            {
                double heightOriginal = 768d;
                double widthTransformada = heightOriginal * (diapositiva.SizeDiapositiva.Width / diapositiva.SizeDiapositiva.Height);

                image.Height = heightOriginal;
                image.Width = widthTransformada;

                double offsetImagenX = (widthTransformada - diapositiva.SizeDiapositiva.Width) / 2;
                offsetImagenX = diapositiva.OffsetImagenX - offsetImagenX;

                image.Margin = new Thickness(offsetImagenX, 0, 0, 0);
            }
            else
            {
                image.Height = diapositiva.SizeDiapositiva.Height;
                image.Width = diapositiva.SizeDiapositiva.Width;
                image.Margin = new Thickness(diapositiva.OffsetImagenX, diapositiva.OffsetImagenY, 0, 0);
            }
        }
        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Ignored unless Show was called with isCancelable. Topmost is cleared before closing, and
        /// OnClosed fires after Close.
        /// </summary>
        private void Pantalla_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.isCancelable)
            {
                this.Topmost = false;
                this.Close();
                this.SendOnClosed();
            }
        }
        #endregion

        #region Eventos publicos

        #region OnClosed

        public event EventHandler OnClosed;

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #endregion

        #endregion

        #region IViewPresentacion

        /// <summary>
        /// Closes the window without raising OnClosed; only a mouse-up close raises that event.
        /// </summary>
        void IViewPresentacion.Close()
        {
            this.Close();
        }
        #endregion
    }
}
