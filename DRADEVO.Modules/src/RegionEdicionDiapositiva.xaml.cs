/*
 * Lets the user position a slide's image inside a fixed-size scroll area and stores the chosen
 * offsets back into the slide. Initialize sizes the editing zone for the presentation's screen
 * ratio. RefreshVisualizacionDiapositiva then lays out the background panel and the image for the
 * slide's fit mode, and AplicarOffsetDiapositiva scrolls to the saved offset; the fit buttons,
 * restore and image change repeat these last steps in the same order. When the panel grows, the
 * scroll is deferred through the pending fields until ScrollChanged reports the new extent.
 * Dragging pans through ScrollerControl, and closing turns the scroll position back into offsets
 * before raising OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRADEVO.Utils;
using DRADEVO.Entities;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Interaction logic for RegionEdicionDiapositiva.xaml
    /// </summary>
    public partial class RegionEdicionDiapositiva : UserControl, IRegionEdicionDiapositiva
    {
        private ScrollerControl scroller = null;
        /// <summary>
        /// Deferred scroll targets. Nonzero means the scroll must wait until the scroll viewer
        /// reports an extent change, and the value then becomes the offset. Zero means scrolling
        /// happens at once.
        /// </summary>
        private double scrollHorizontalPending = 0;
        private double scrollVerticalPending = 0;

        public RegionEdicionDiapositiva()
        {
            InitializeComponent();
            BarraTitulo.OnClose += new System.EventHandler(BarraTitulo_OnClose);
            // Once Initialize has set the model, it is kept as DataContext; before that, any
            // DataContext is left alone.
            DependencyPropertyChangedEventHandler handler = (sender, e) =>
            {
                if (Model != null)
                    DataContext = Model;
            };
            DataContextChanged += handler;

            display.Initialize();
            scrollViewer.ScrollChanged += new ScrollChangedEventHandler(scrollViewer_ScrollChanged);
            
            // Panning is on in both directions, with the edge effect and without fast scrolling.
            scroller = new ScrollerControl(scrollViewer);
            scroller.IsVerticalScrollEnabled = true;
            scroller.IsEfectoTopeVerticalEnabled = true;
            scroller.IsHorizontalScrollEnabled = true;
            scroller.IsEfectoTopeHorizontalEnabled = true;
            scroller.IsFastScrollEnabled = false;

            this.PanelImagen.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(PanelImagen_PreviewMouseDown);
            this.PanelImagen.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(PanelImagen_PreviewMouseMove);
            this.PanelImagen.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(PanelImagen_PreviewMouseUp);
           
            /* TEXTOS */
            BarraTitulo.Titulo = Strings.Get("sDiapositiva");
            rbAplicarAjusteHorizontal.Content = Strings.Get("sAjustarHorizontalmente");
            rbAplicarAjusteVertical.Content = Strings.Get("sAjustarVerticalmente");
            rbAplicarStretch.Content = Strings.Get("sAjustarAPantalla");
            btRestaurar.Content = Strings.Get("sRestaurarImagen");
            tbTituloImagen.Text = Strings.Get("sImagenOriginal");
            btCambiarImagen.Content = Strings.Get("sCambiarImagen");
        }

        public IModelEdicionPresentacion Model { get; private set; }

        /// <summary>
        /// The model's current slide, or null when there is no model, no source, or the current
        /// item is not a Diapositiva; every handler checks for null before acting.
        /// </summary>
        private Diapositiva Diapositiva
        {
            get
            {
                Diapositiva diapositiva = null;
                if (Model != null && Model.SourceDiapositivas != null)
                    diapositiva = Model.SourceDiapositivas.Current as Diapositiva;
                return diapositiva;
            }
        }

        public void Initialize(IModelEdicionPresentacion model)
        {
            // Order matters: AplicarOffsetDiapositiva reads the canvas position that
            // RefreshVisualizacionDiapositiva has just given the image.
            Model = model;
            this.DataContext = Model;
            ResizeZonaEdicionDiapositiva(Model.CurrentPresentacion);            
            SeleccionarRadioButtonTipoAjuste();
            RefreshVisualizacionDiapositiva();
            AplicarOffsetDiapositiva();
        }

        private void BarraTitulo_OnClose(object sender, System.EventArgs e)
        {
            if (Diapositiva != null)
            {
                // An offset is the image's canvas position minus the scroll position, the inverse
                // of AplicarOffsetDiapositiva; an image at left 224 scrolled to 200 gives an
                // offset of 24.
                double offSetX = Canvas.GetLeft(imagen) - scrollViewer.HorizontalOffset;
                double offSetY = Canvas.GetTop(imagen) - scrollViewer.VerticalOffset;
                Diapositiva.AjustarImagen(offSetX, offSetY);
            }
            // Raised after the offsets are stored, and also when there is no slide.
            SendOnClosed();
        }

        public void Dispose()
        {
            if (display != null)
            {
                // Clearing the field makes a second call do nothing.
                display.Dispose();
                display = null;
            }
        }

        #region EVENTOS DE TECLADO Y RATÓN

        private void PanelImagen_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // When the slide reports IsSizeMultiplo, no panning is possible; the fit selector is
            // hidden in the same case.
            if (Diapositiva != null && Diapositiva.IsSizeMultiplo())
                return;

            if (!PanelImagen.IsMouseCaptured)
            {
                // Capturing the mouse keeps move and up events coming to the panel while dragging
                // outside it; positions are taken relative to this control so the scroller sees
                // one coordinate space.
                PanelImagen.CaptureMouse();
                scroller.MouseDown(e.GetPosition(this));
            }
        }

        private void PanelImagen_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (PanelImagen.IsMouseCaptured)
            {
                // The scroll-all cursor shows only while the drag really moves the view and the
                // scroller can scroll.
                bool moved = scroller.MouseMove(e.GetPosition(this));
                if (moved && PanelImagen.IsMouseCaptured && scroller.CanScroll)
                    this.Cursor = System.Windows.Input.Cursors.ScrollAll;
                else
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        private void PanelImagen_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (PanelImagen.IsMouseCaptured)
            {
                PanelImagen.ReleaseMouseCapture();
                scroller.MouseUp(e.GetPosition(this));
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        #endregion

        #region GESTIÓN DE AJUSTE DE LA IMAGEN DE DIAPOSITIVA

        private void SeleccionarRadioButtonTipoAjuste()
        {
            // Mirrors the slide's fit mode in the radio buttons; with no slide, or with
            // IsSizeMultiplo, the selector is collapsed and all buttons cleared.
            if (Diapositiva != null && !Diapositiva.IsSizeMultiplo())
            {
                PanelSelectorAjusteImagen.Visibility = System.Windows.Visibility.Visible;
                switch (Diapositiva.TipoAjusteImagen)
                {
                    case Diapositiva.TipoAjuste.Vertical:
                        rbAplicarAjusteHorizontal.IsChecked = false;
                        rbAplicarAjusteVertical.IsChecked = true;
                        rbAplicarStretch.IsChecked = false;
                        break;
                    case Diapositiva.TipoAjuste.Horizontal:
                        rbAplicarAjusteHorizontal.IsChecked = true;
                        rbAplicarAjusteVertical.IsChecked = false;
                        rbAplicarStretch.IsChecked = false;
                        break;
                    case Diapositiva.TipoAjuste.Stretch:
                        rbAplicarAjusteHorizontal.IsChecked = false;
                        rbAplicarAjusteVertical.IsChecked = false;
                        rbAplicarStretch.IsChecked = true;
                        break;
                }
            }
            else
            {
                PanelSelectorAjusteImagen.Visibility = System.Windows.Visibility.Collapsed;
                rbAplicarAjusteHorizontal.IsChecked = false;
                rbAplicarAjusteVertical.IsChecked = false;
                rbAplicarStretch.IsChecked = false;
            }
        }

        private void rbAplicarAjusteVertical_Click(object sender, RoutedEventArgs e)
        {
            if (Diapositiva == null)
                return;

            Diapositiva.TipoAjusteImagen = Diapositiva.TipoAjuste.Vertical;
            // Changing the fit discards the old offsets, so the image starts where the new layout
            // places it; the other two fit handlers do the same.
            Diapositiva.OffsetImagenX = 0;
            Diapositiva.OffsetImagenY = 0;
            RefreshVisualizacionDiapositiva();
            AplicarOffsetDiapositiva();
        }

        private void rbAplicarAjusteHorizontal_Click(object sender, RoutedEventArgs e)
        {
            if (Diapositiva == null)
                return;

            Diapositiva.TipoAjusteImagen = Diapositiva.TipoAjuste.Horizontal;
            Diapositiva.OffsetImagenX = 0;
            Diapositiva.OffsetImagenY = 0;
            RefreshVisualizacionDiapositiva();
            AplicarOffsetDiapositiva();
        }

        private void rbAplicarStretch_Click(object sender, RoutedEventArgs e)
        {
            if (Diapositiva == null)
                return;

            Diapositiva.TipoAjusteImagen = Diapositiva.TipoAjuste.Stretch;
            Diapositiva.OffsetImagenX = 0;
            Diapositiva.OffsetImagenY = 0;
            RefreshVisualizacionDiapositiva();
            AplicarOffsetDiapositiva();
        }

        #endregion

        #region DISPLAY PRESENTACION

        private void ResizeZonaEdicionDiapositiva(Presentacion presentacion)
        {
            if (presentacion == null)
                return;

            Point posicionDisplay = presentacion.GetPosicionDisplay();
            PanelDisplay.Margin = new Thickness(posicionDisplay.X, posicionDisplay.Y, 0, 0);
            
            // Height-to-width factor of the price display strip, used for both screen ratios; 820
            // wide gives about 166.3 high and 1024 about 207.7.
            double proporcionDisplayPrecio = 0.2028368794326241d;
            // Any other ratio leaves these sizes unchanged, and only the margin above applies.
            switch (presentacion.ProporcionPantalla)
            {
                case ProporcionPantalla.Ratio4_3:
                    // The preview keeps the screen ratio: 700 wide gives 525 high at 4:3 and
                    // 393.75 at 16:9, and the border rectangle adds 10 on each side.
                    viewBoxImagen.Width = 700;
                    viewBoxImagen.Height = 525;
                    RectanguloBordePantalla.Width = viewBoxImagen.Width + 20;
                    RectanguloBordePantalla.Height = viewBoxImagen.Height + 20;                    
                    PanelImagen.Width = scrollViewer.Width = 1024;
                    PanelImagen.Height = scrollViewer.Height = 768;
                    viewBoxDisplay.Width = 820;
                    viewBoxDisplay.Height = 820d * proporcionDisplayPrecio;
                    fondoDisplay.Width = 820;
                    fondoDisplay.Height = 820d * proporcionDisplayPrecio;

                    PanelArticulo.Visibility = System.Windows.Visibility.Visible;
                    fondoArticulo.Margin = new Thickness(1, 0.5, 0.5, 0.5);
                    // The article panel fills what the 820-wide display leaves of the 1024 width:
                    // 1024 - 820 - 1 - 0.5 = 202.5, and the image inside is inset by 20 and 16.
                    fondoArticulo.Width = 1024 - viewBoxDisplay.Width - fondoArticulo.Margin.Left - fondoArticulo.Margin.Right;
                    fondoArticulo.Height = fondoDisplay.Height - fondoArticulo.Margin.Top - fondoArticulo.Margin.Bottom + 1;
                    imagenArticulo.Height = fondoArticulo.Height - 16;
                    imagenArticulo.Width = fondoArticulo.Width - 20;

                    Canvas.SetLeft(PanelInfoImagenOriginal, 35);
                    Canvas.SetTop(PanelInfoImagenOriginal, 665);
                    break;
                case ProporcionPantalla.Ratio16_9:
                    viewBoxImagen.Width = 700;
                    viewBoxImagen.Height = 393.75;
                    RectanguloBordePantalla.Width = viewBoxImagen.Width + 20;
                    RectanguloBordePantalla.Height = viewBoxImagen.Height + 20;
                    PanelImagen.Width = scrollViewer.Width = 1024;
                    PanelImagen.Height = scrollViewer.Height = 576;
                    // At 16:9 the display spans the whole 1024 width, so the article panel is
                    // hidden and given zero size.
                    viewBoxDisplay.Width = 1024;
                    viewBoxDisplay.Height = 1024 * proporcionDisplayPrecio;
                    fondoDisplay.Width = 1024;
                    fondoDisplay.Height = 1024 * proporcionDisplayPrecio;

                    PanelArticulo.Visibility = System.Windows.Visibility.Collapsed;
                    fondoArticulo.Width = 0;
                    fondoArticulo.Height = 0;

                    Canvas.SetLeft(PanelInfoImagenOriginal, 35);
                    Canvas.SetTop(PanelInfoImagenOriginal, 533.75);
                    break;
            }
        }

        #endregion

        #region DIAPOSITIVA

        private void RefreshVisualizacionDiapositiva()
        {
            if (Diapositiva == null)
                return;

            // Deferred scrolls from an earlier layout are cleared and the scroller reset, so only
            // the new layout decides whether to defer again.
            scrollVerticalPending = 0;
            scrollHorizontalPending = 0;
            scroller.ResetScroll();

            switch (Diapositiva.TipoAjusteImagen)
            {
                case Diapositiva.TipoAjuste.Horizontal:
                    AplicarAjusteHorizontal(Diapositiva);
                    break;
                case Diapositiva.TipoAjuste.Vertical:
                    AplicarAjusteVertical(Diapositiva);
                    break;
                case Diapositiva.TipoAjuste.Stretch:
                    AplicarAjusteStretch(Diapositiva);
                    break;
            }
        }

        private void AplicarAjusteHorizontal(Diapositiva diapositiva)
        {
            Size ajusteDiapositiva = diapositiva.GetAjusteDiapositiva();

            PanelFondo.Width = ajusteDiapositiva.Width;
            Canvas.SetLeft(imagen, 0);

            // When the fitted image is taller than the slide, the gap becomes extra panel height
            // and the image moves down by it, leaving room to scroll. Example: slide 576, fitted
            // 800, gap 224, panel 1024, image top 224.
            if (Diapositiva.SizeDiapositiva.Height < ajusteDiapositiva.Height)
            {
                double orphanSpaceHeight = Math.Abs(Diapositiva.SizeDiapositiva.Height - ajusteDiapositiva.Height);
                // An extent change arrives only if the height really changes, so the deferral is
                // set only then; otherwise ScrollChanged would never release it.
                if (PanelFondo.Height != ajusteDiapositiva.Height + orphanSpaceHeight)
                {
                    scrollVerticalPending = orphanSpaceHeight;
                    PanelFondo.Height = ajusteDiapositiva.Height + orphanSpaceHeight;
                }
                Canvas.SetTop(imagen, orphanSpaceHeight);
            }
            else
            {
                PanelFondo.Height = Diapositiva.SizeDiapositiva.Height;
                Canvas.SetTop(imagen, 0);
            }
        }

        private void AplicarAjusteVertical(Diapositiva diapositiva)
        {
            Size ajusteDiapositiva = diapositiva.GetAjusteDiapositiva();

            PanelFondo.Height = ajusteDiapositiva.Height;
            Canvas.SetTop(imagen, 0);

            // Same scheme as the horizontal fit on the other axis: the width gap widens the panel
            // and shifts the image right.
            if (Diapositiva.SizeDiapositiva.Width < ajusteDiapositiva.Width)
            {
                double orphanSpaceWidth = Math.Abs(Diapositiva.SizeDiapositiva.Width - ajusteDiapositiva.Width);
                if (PanelFondo.Width != ajusteDiapositiva.Width + orphanSpaceWidth)
                {
                    scrollHorizontalPending = orphanSpaceWidth;
                    PanelFondo.Width = ajusteDiapositiva.Width + orphanSpaceWidth;
                }
                Canvas.SetLeft(imagen, orphanSpaceWidth);
            }
            else
            {
                PanelFondo.Width = Diapositiva.SizeDiapositiva.Width;
                Canvas.SetLeft(imagen, 0);
            }
        }

        private void AplicarAjusteStretch(Diapositiva diapositiva)
        {
            Size ajusteDiapositiva = diapositiva.GetAjusteDiapositiva();

            // Stretch needs no scroll room: the panel takes the fitted size and the image sits at
            // the origin.
            PanelFondo.Height = ajusteDiapositiva.Height;
            PanelFondo.Width = ajusteDiapositiva.Width;
            Canvas.SetLeft(imagen, 0);
            Canvas.SetTop(imagen, 0);
        }

        #endregion

        private void AplicarOffsetDiapositiva()
        {
            if (Diapositiva == null)
                return;

            // The target is the image's canvas position minus the saved offset, so top 224 with
            // offset 24 scrolls to 200. While a layout change is pending, the target replaces the
            // pending value instead, and a target of 0 clears it.
            double marginTop = Canvas.GetTop(imagen) - Diapositiva.OffsetImagenY;
            if (scrollVerticalPending == 0)
                scroller.ScrollToVerticalOffset(marginTop);
            else
                scrollVerticalPending = marginTop;


            double marginLeft = Canvas.GetLeft(imagen) - Diapositiva.OffsetImagenX;
            if (scrollHorizontalPending == 0)
                scroller.ScrollToHorizontalOffset(marginLeft);
            else
                scrollHorizontalPending = marginLeft;
        }

        //Scroll completado, aplicar los valores de las diapositivas
        private void scrollViewer_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Each axis scrolls only once its extent has actually changed and a value is pending;
            // the field is cleared first because the scroll raises ScrollChanged again.
            if (e.ExtentWidthChange != 0 && scrollHorizontalPending != 0)
            {
                double value = scrollHorizontalPending;
                scrollHorizontalPending = 0;
                scroller.ScrollToHorizontalOffset(value);
            }
            if (e.ExtentHeightChange != 0 && scrollVerticalPending != 0)
            {
                double value = scrollVerticalPending;
                scrollVerticalPending = 0;
                scroller.ScrollToVerticalOffset(value);
            }
        }

        /* Eventos para restaurar y cambiar la imagen de diapositiva */
        private void btRestaurar_Click(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;

            // The view is refreshed only when the model reports that the slide was restored.
            bool restaurarDiapositiva = Model.RestaurarDiapositiva();
            if (restaurarDiapositiva)
            {
                SeleccionarRadioButtonTipoAjuste();
                RefreshVisualizacionDiapositiva();
                AplicarOffsetDiapositiva();
            }
        }

        private void btCambiarImagen_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the event; choosing the image is left to whoever handles it.
            SendOnSeleccionImagenRequiered();
        }

        public void ChangeImagenDiapositiva(string pathImagen)
        {
            if (Diapositiva == null)
                return;

            // Layout is redone only if the model accepted the new image.
            bool modificarImage = Model.ChangeImagenDiapositiva(pathImagen);
            if (modificarImage)
            {
                SeleccionarRadioButtonTipoAjuste();
                RefreshVisualizacionDiapositiva();
                AplicarOffsetDiapositiva();
            }
        }

        #region EVENTO closed

        public event EventHandler OnClosed;
        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        #endregion

        #region EVENTO seleccionImagenRequiered

        public event EventHandler OnSeleccionImagenRequiered;
        private void SendOnSeleccionImagenRequiered()
        {
            if (OnSeleccionImagenRequiered != null)
                OnSeleccionImagenRequiered(this, new EventArgs());
        }

        #endregion
    }
}
