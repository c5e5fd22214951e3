/*
 * Scrollable viewer that shows either a report (Informe) or a label preview (Etiqueta) in
 * RootStackPanel, with vertical drag scrolling through a ScrollerControl. Setting Informe detaches
 * and disposes the previous report, links the new one back to this viewer and subscribes to its
 * OnRefrescar event so the report can ask for a redraw; Refrescar then appends the elements of
 * every row not yet generated. Setting Etiqueta instead clears the panel and draws the label
 * template on a canvas. Both paths end by scrolling to the top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Visualizador de Informes
    /// </summary>
    public partial class VisualizadorInforme : UserControl, IScrollControl, IVisualizadorInforme
    {
        /// <summary>
        /// Informe que se mostrará en el visualizador.
        /// </summary>
        public static readonly DependencyProperty InformeProperty = DependencyProperty.Register("Informe", typeof(Informe), typeof(VisualizadorInforme), new PropertyMetadata(Informe_changed));

        /// <summary>
        /// Visiblidad de las formatos de elementos tipo imagen.
        /// </summary>
        public static readonly DependencyProperty IsImagenesVisibleProperty = DependencyProperty.Register("IsImagenesVisible", typeof(bool), typeof(VisualizadorInforme));

        /// <summary>
        /// Establece el incremento de scroll para los eventos de scrolling: ScrollAbajo y ScrollArriba.
        /// </summary>
        public static readonly DependencyProperty IncrementoScrollProperty = DependencyProperty.Register("IncrementoScroll", typeof(double), typeof(VisualizadorInforme));
        
        private ScrollerControl scroller;
        private SourcePlantillaEtiqueta etiqueta;
        
        public VisualizadorInforme()
        {
            InitializeComponent();
            // Overrides the property's false default. It has no change callback, so toggling it
            // affects only later Refrescar calls.
            this.IsImagenesVisible = true;
            this.scroller = new ScrollerControl(ScrollViewer);
            this.scroller.IsEfectoTopeHorizontalEnabled = false;
            this.scroller.IsEfectoTopeVerticalEnabled = true;
            this.scroller.IsHorizontalScrollEnabled = false;
            this.scroller.IsVerticalScrollEnabled = true;
        }
        public Informe Informe
        {
            get { return (Informe)GetValue(InformeProperty); }
            set
            {
                SetValue(InformeProperty, value);
            }
        }
        /// <summary>
        /// The panel is cleared and the old report unsubscribed and disposed, so a replaced report
        /// must not be reused. Refrescar runs afterwards in every case, including when the report
        /// becomes null.
        /// </summary>
        private static void Informe_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VisualizadorInforme visualizador = (d as VisualizadorInforme);

            if (e.NewValue != e.OldValue)
            {
                visualizador.RootStackPanel.Children.Clear();

                if (e.OldValue != null)
                {
                    Informe iold = e.OldValue as Informe;
                    if(iold != null)
                    {
                        // Informe_OnRefrescar is static, so this freshly built delegate equals the
                        // one added and the removal succeeds.
                        iold.OnRefrescar -= new System.Windows.RoutedEventHandler(Informe_OnRefrescar);
                        iold.Dispose();
                    }
                }

                if (e.NewValue != null)
                {
                    // A detail row with no DataContext gets the Data of the report's DataContext;
                    // a row that has one keeps it.
                    FormatoFila inewf = visualizador.Informe.GetFilaDetalle();
                    //Auto source...
                    if (inewf != null && inewf.DataContext == null)
                    {
                        if (visualizador.Informe.DataContext != null)
                        {
                            inewf.DataContext = visualizador.Informe.DataContext.Data;
                        }
                    }
                    // The viewer takes the report's width and the report keeps a reference back to
                    // this viewer.
                    visualizador.Width = visualizador.Informe.Width;
                    visualizador.Informe.Visualizador = visualizador;
                    visualizador.Informe.OnRefrescar += new System.Windows.RoutedEventHandler(Informe_OnRefrescar);
                }
            }
            visualizador.Refrescar();
        }
        /// <summary>
        /// Static handler: the viewer is reached only through sender, which must be the
        /// VisualizadorInforme.
        /// </summary>
        private static void Informe_OnRefrescar(object sender, RoutedEventArgs e)
        {
            (sender as VisualizadorInforme).Refrescar();
        }

        public SourcePlantillaEtiqueta Etiqueta
        {
            get { return etiqueta; }
            // Assigning redraws immediately, even with the same value.
            set { etiqueta = value; MostrarEtiqueta(); }
        }
                
        public bool IsImagenesVisible
        {
            get { return (bool)GetValue(IsImagenesVisibleProperty); }
            set { SetValue(IsImagenesVisibleProperty, value); }
        }

        /// <summary>
        /// Muestra la etiqueta: carga en su plantilla los valores de la línea de documento y la
        /// dibuja como en la vista previa de impresión. Sin etiqueta, el visualizador queda vacío.
        /// </summary>
        private void MostrarEtiqueta()
        {
            this.RootStackPanel.Children.Clear();
            if (etiqueta == null || etiqueta.Plantilla == null)
                return;

            IPlantillaEtiqueta plantilla = etiqueta.Plantilla;
            // The loader is tied to the template and loads the document line as a ticket, online
            // or not per the label, before drawing.
            plantilla.LoaderDataSource = new LoaderDataSourceEtiqueta { Plantilla = plantilla };
            plantilla.LoaderDataSource.Cargar(TipoDocumentoEtiqueta.Ticket, etiqueta.IdLineaDocumento, etiqueta.IsOnline);

            // The canvas takes the template size truncated to whole units; the viewer and panel
            // widths follow it.
            Canvas panel = new Canvas { Width = (int)plantilla.Width, Height = (int)plantilla.Height, Background = System.Windows.Media.Brushes.White };
            GraphicElementsBuilder builder = new GraphicElementsBuilder(panel, plantilla);
            builder.IsVistaPreliminar = true;
            builder.Build();

            this.Width = panel.Width;
            this.RootStackPanel.Width = panel.Width;
            this.RootStackPanel.Children.Add(panel);
            this.ScrollTop();
        }

        #region IVisualizador
        /// <summary>
        /// Visualizar informe.
        /// </summary>
        /// <param name="informeTexto">Informe a visualizar.</param>
        public void Visualizar(Informe informeTexto)
        {
            this.Informe = informeTexto;
        }
        /// <summary>
        /// Appends elements for each row whose IsElementosGenerados is false without clearing the
        /// panel, so that flag is what keeps rows from being added twice. Image rows are skipped
        /// while IsImagenesVisible is false, and this method leaves their flag untouched.
        /// </summary>
        public void Refrescar()
        {
            if (Informe == null)
                return;

            this.RootStackPanel.Width = this.Informe.Width;

            foreach (BandaInforme banda in Informe.Bandas)
            {
                foreach (FormatoFila fila in banda.Filas)
                {
                    if (fila.IsElementosGenerados == false)
                    {
                        if (fila.Tipo == enumTipoFormatoFila.Imagen)
                        {
                            if (IsImagenesVisible)
                            {
                                fila.CrearFrameworkElements(this.RootStackPanel, false);
                            }
                        }
                        else
                        {
                            fila.CrearFrameworkElements(this.RootStackPanel, false);
                        }
                    }
                }
            }

            this.ScrollTop();
        }
        #endregion
        #region IScrollControl
        /// <summary>
        /// Establece el incremento de scroll para los eventos de scrolling: ScrollAbajo y ScrollArriba.
        /// </summary>
        public double IncrementoScroll
        {
            get { return (double)GetValue(IncrementoScrollProperty); }
            set { SetValue(IncrementoScrollProperty, value); }
        }
        /// <summary>
        /// Scroll hacia arriba.
        /// </summary>
        public void ScrollArriba()
        {
            // An IncrementoScroll of 0, the property default, means two thirds of the visible
            // height: a 600-unit viewport scrolls 400.
            double incremento = IncrementoScroll == 0 ? ScrollViewer.ViewportHeight * 2 / 3 : IncrementoScroll;
            this.scroller.ScrollArriba(incremento);
        }
        /// <summary>
        /// Scroll hacia abajo.
        /// </summary>
        public void ScrollAbajo()
        {
            double incremento = IncrementoScroll == 0 ? ScrollViewer.ViewportHeight * 2 / 3 : IncrementoScroll;
            this.scroller.ScrollAbajo(incremento);
        }
        /// <summary>
        /// Scroll hasta el principio.
        /// </summary>
        public void ScrollTop()
        {
            this.scroller.ScrollTo(0, 0);
        }
        #endregion
        #region Eventos protegidos
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Any press on the control captures the mouse and starts drag tracking; the check
            // avoids restarting it while a capture is held.
            if (!this.IsMouseCaptured)
            {
                this.CaptureMouse();
                this.scroller.MouseDown(e.GetPosition(this));
            }
            base.OnPreviewMouseDown(e);
        }
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                bool scrolling = this.scroller.MouseMove(e.GetPosition(this));
                // The scroll cursor shows only during a drag on content that can actually scroll.
                if (scrolling && this.IsMouseCaptured && this.scroller.CanScroll)
                {
                    this.Cursor = Cursors.ScrollAll;
                }
                else
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
            base.OnPreviewMouseMove(e);
        }
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            // Release ends capture and hands the final position to the scroller to finish the
            // drag.
            if (this.IsMouseCaptured)
            {
                this.ReleaseMouseCapture();
                this.scroller.MouseUp(e.GetPosition(this));
                this.Cursor = Cursors.Arrow;
            }
            base.OnPreviewMouseUp(e);
        }
        #endregion
    }
}
