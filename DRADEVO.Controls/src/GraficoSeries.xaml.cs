/*
 * Draws a collection of series as line or bar charts on the canvas canvasFondo, with axes, grid
 * lines, axis labels and per-point value labels, and can animate them. Each Serie that has a
 * Source gets a ContentSerie wrapper in a list sorted by Serie, and events from the bound
 * collection and from each Serie's Source property add or remove wrappers. Refrescar clears the
 * canvas and, for every visible wrapper, computes its points, redraws the axes and adds its lines
 * or bars. Animated line series are queued, and animated bars stay off the canvas until
 * ShowAnimacion or a visibility change starts a storyboard. The animation fields (estadoAnimacion,
 * index, indexLineas, IdSerieActual) are shared by all series, so line series animate one after
 * another from the queue and bars advance one position per storyboard.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Data;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Interaction logic for GraficoSeries.xaml
    /// </summary>
    public partial class GraficoSeries : System.Windows.Controls.UserControl
    {
        #region Atributos
        /// <summary>
        /// Target pixel height of one Y step: CalcularEscalaPunto divides the control height by it,
        /// so a 200 px chart aims at about 10 steps.
        /// </summary>
        private const int PIXELS_POR_LINEA = 20;        

        /// <summary>
        /// Position of the bar being animated inside Barras; shared by every bar series and read by
        /// CrearAnimacionAscendiente and CrearAnimacionDescendiente.
        /// </summary>
        private int index;        
        /// <summary>
        /// Segment of the line series identified by IdSerieActual that is being drawn;
        /// animacionLineas_Completed advances it.
        /// </summary>
        private int indexLineas;
        /// <summary>
        /// Animated line series waiting their turn; ShowAnimacion and the end of a line animation
        /// dequeue from it.
        /// </summary>
        private Queue<ContentSerie> animacionesPendientes;
        /// <summary>
        /// Animando while a storyboard or a chain of line segments runs; ShowAnimacionLineas queues
        /// a request instead of starting it while this is set.
        /// </summary>
        private enumEstadoAnimacionGrafica estadoAnimacion;
        /// <summary>
        /// Y-axis labels currently placed, so CrearLeyendasEjeY can remove the previous set before
        /// adding new ones.
        /// </summary>
        private List<Control> leyendasEjeY;
        /// <summary>
        /// Every line made by CrearLinea, so DibujarEjesXY can take the old axis and grid lines off
        /// the canvas before drawing new ones.
        /// </summary>
        private List<Line> lineasEjes;
        #endregion

        #region Constructor
        /// <summary>
        /// The wrapper list and the tracking lists must exist before the Series setter or any
        /// callback runs, since those read them.
        /// </summary>
        public GraficoSeries()
        {
            InitializeComponent();
            // Keys are ordered by the default comparer of Serie, so Serie must be comparable;
            // Values[0] and Keys[0], used for the Y scale and its label format, are the first
            // entries in that order.
            contentSeries = new SortedList<Serie, ContentSerie>();
            if (this.ColorLineas == null)
            {
                // ColorLineas is registered without a default value, so it starts as null and
                // black is filled in here.
                this.ColorLineas = Brushes.Black;
            }
            this.Opacidad = 0.35;
            animacionesPendientes = new Queue<ContentSerie>();
            leyendasEjeY = new List<Control>();
            lineasEjes = new List<Line>();
            // The bool dependency property defaults to false, so X-axis labels would start hidden
            // without this line.
            this.IsLeyendasEjeXVisibles = true;
        }
        #endregion

        #region Propiedades
        private SortedList<Serie, ContentSerie> contentSeries;

        /// <summary>
        /// Set when a wrapper is added and when a line animation starts; animacionLineas_Completed
        /// reads it to find the series it is drawing.
        /// </summary>
        public int IdSerieActual { get; set; }
        public double Opacidad { get; set; }
        /// <summary>
        /// When true, points start at the left edge of each X slot instead of its middle, and the X
        /// axis line stops one slot short of the right edge.
        /// </summary>
        public bool IsValorEjeXEnHoras { get; set; }

        public bool ShowLineasX
        {
            get { return (bool)GetValue(ShowLineasXProperty); }
            set { SetValue(ShowLineasXProperty, value); }
        }

        public bool ShowLineasY
        {
            get { return (bool)GetValue(ShowLineasYProperty); }
            set { SetValue(ShowLineasYProperty, value); }
        }

        public Brush ColorLineas
        {
            get { return (Brush)GetValue(ColorLineasProperty); }
            set { SetValue(ColorLineasProperty, value); }
        }

        public bool AlternarTitulosEjeX
        {
            get { return (bool)GetValue(AlternarTitulosEjeXProperty); }
            set { SetValue(AlternarTitulosEjeXProperty, value); }
        }

        public ControlTemplate TemplateLeyendasEjeX
        {
            get { return (ControlTemplate)GetValue(TemplateLeyendasEjeXProperty); }
            set { SetValue(TemplateLeyendasEjeXProperty, value); }
        }

        public ControlTemplate TemplateLeyendasEjeY
        {
            get { return (ControlTemplate)GetValue(TemplateLeyendasEjeYProperty); }
            set { SetValue(TemplateLeyendasEjeYProperty, value); }
        }

        public ControlTemplate TemplateLeyendasValores
        {
            get { return (ControlTemplate)GetValue(TemplateLeyendasValoresProperty); }
            set { SetValue(TemplateLeyendasValoresProperty, value); }
        }

        public bool IsLeyendasEjeXVisibles
        {
            get { return (bool)GetValue(IsLeyendasEjeXVisiblesProperty); }
            set { SetValue(IsLeyendasEjeXVisiblesProperty, value); }
        }

        /// <summary>
        /// Bindings and XAML set the value through SetValue without calling this setter, and in
        /// that case only Series_CallBack runs, which subscribes to the collection but builds no
        /// wrappers.
        /// </summary>
        public ObservableCollection<Serie> Series
        {
            get { return (ObservableCollection<Serie>)GetValue(SeriesProperty); }
            set
            {
                // The old collection must be read before SetValue, because afterwards Series
                // returns the new one.
                if (this.Series != value && this.Series != null)
                {
                    this.Series.CollectionChanged -= Series_CollectionChanged;
                }

                SetValue(SeriesProperty, value);

                if (value != null)
                {                    
                    this.Series.CollectionChanged += Series_CollectionChanged;
                    // Rebuilds every wrapper from the new collection; series whose Source is null
                    // get none.
                    CreateContentSeries();
                }
                // Runs for a null value too, so the canvas is cleared and redrawn from whatever
                // wrappers remain.
                this.Refrescar();
                
            }
        }        

        //Dependency properties
        public static readonly DependencyProperty ShowLineasXProperty = DependencyProperty.Register("ShowLineasX", typeof(bool), typeof(GraficoSeries));
        public static readonly DependencyProperty ShowLineasYProperty = DependencyProperty.Register("ShowLineasY", typeof(bool), typeof(GraficoSeries));
        public static readonly DependencyProperty ColorLineasProperty = DependencyProperty.Register("ColorLineas", typeof(Brush), typeof(GraficoSeries));
        public static readonly DependencyProperty AlternarTitulosEjeXProperty = DependencyProperty.Register("AlternarTitulosEjeX", typeof(bool), typeof(GraficoSeries));
        public static readonly DependencyProperty TemplateLeyendasEjeXProperty = DependencyProperty.Register("TemplateLeyendasEjeX", typeof(ControlTemplate), typeof(GraficoSeries));
        public static readonly DependencyProperty TemplateLeyendasEjeYProperty = DependencyProperty.Register("TemplateLeyendasEjeY", typeof(ControlTemplate), typeof(GraficoSeries));
        public static readonly DependencyProperty TemplateLeyendasValoresProperty = DependencyProperty.Register("TemplateLeyendasValores", typeof(ControlTemplate), typeof(GraficoSeries));
        public static readonly DependencyProperty IsLeyendasEjeXVisiblesProperty = DependencyProperty.Register("IsLeyendasEjeXVisibles", typeof(bool), typeof(GraficoSeries));
        /// <summary>
        /// Only Series has a change callback; the other properties take effect the next time the
        /// chart is redrawn.
        /// </summary>
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register("Series", typeof(ObservableCollection<Serie>), typeof(GraficoSeries), new PropertyMetadata(new PropertyChangedCallback(Series_CallBack)));
        #endregion

        #region Eventos
        /// <summary>
        /// Static callback that WPF runs on every change of Series, whichever way it was set: it
        /// detaches the handler from the old collection and attaches it to the new one.
        /// </summary>
        private static void Series_CallBack(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {            
            if(e.OldValue != null)
            {                
                ((ObservableCollection<Serie>)e.OldValue).CollectionChanged -= (o as GraficoSeries).Series_CollectionChanged;
            }
            if(e.NewValue != null)
            {                
                (o as GraficoSeries).SuscribirToSeriesCollectionChanged();
            }
        }

        private void SuscribirToSeriesCollectionChanged()
        {            
            this.Series.CollectionChanged += Series_CollectionChanged;
            
        }
        private void DesuscribirToSeriesCollectionChanged()
        {           
            this.Series.CollectionChanged -= Series_CollectionChanged;
        }

        /// <summary>
        /// Keeps the wrappers in step with the bound collection; Replace and Move change nothing.
        /// </summary>
        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // Only the item at position 0 of the changed items is handled for an Add,
                        // and likewise for a Remove.
                        AddContentSerie((Serie)e.NewItems[0]);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        RemoveContentSerie((Serie)e.OldItems[0]);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        // ObservableCollection.Clear raises Reset after the items are gone, so the
                        // reset finds the collection already empty.
                        ResetSeriesFromGrafica();
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default: break;                
            }
        }
        
        /// <summary>
        /// Detaches the handler from the old wrappers, empties the list and builds one wrapper per
        /// serie that has a Source; ContainsKey skips a serie that appears twice. The new wrappers
        /// get no PropertyChanged handler here; only AddContentSerie attaches one.
        /// </summary>
        private void CreateContentSeries()
        {
            foreach (ContentSerie anterior in contentSeries.Values)
            {
                anterior.PropertyChanged -= contentSerie_PropertyChanged;
            }
            contentSeries.Clear();
            foreach(Serie serie in this.Series)
            {
                if (serie.Source != null && !contentSeries.ContainsKey(serie))
                {
                    contentSeries.Add(serie, CreateContentSerie(serie));
                }
            }
        }
        /// <summary>
        /// X values are read from each item's "Caption" property and Y values from "Value" through
        /// reflection in GetPropertyInfo; TipoValor of the Source decides how Y-axis labels are
        /// formatted.
        /// </summary>
        private ContentSerie CreateContentSerie(Serie serie)
        {
            // Id is one more than the highest Id in use, so every serie keeps a distinct Id.
            ContentSerie contentSerie = new ContentSerie
            {
                Id = contentSeries.Count == 0 ? 0 : contentSeries.Values.Max(c => c.Id) + 1,
                ItemsSource = serie.Source.ItemSource,
                Titulo = serie.TituloLeyenda,
                TemplateElemento = serie.Template,
                PropiedadX = "Caption",
                PropiedadY = new KeyValuePair<string, enumTipoPropiedad>("Value", serie.Source.TipoValor),
                TipoGrafico = serie.TipoGrafico,
                ColorLinea = serie.ColorLinea
            };

            //Determinamos que las propiedades que son dependientes unicamente de la serie se actualicen
            BindingOperations.SetBinding(contentSerie, ContentSerie.IsValorPuntoVisibleProperty, 
                new Binding("IsValorPuntoVisible") { Source = serie });

            // The path goes through Source, so when a Serie gets a new Source the binding follows
            // it and the wrapper's IsVisible tracks the new one.
            BindingOperations.SetBinding(contentSerie, ContentSerie.IsVisibleProperty,
                new Binding("Source.IsVisible") { Source = serie });

            return contentSerie;
        }

        /// <summary>
        /// Adds a wrapper for a serie and redraws the whole chart. The handler for the serie's
        /// Source changes is attached only when IsPropertyChangedNull is true, and it is attached
        /// even when Source is null, so that assigning a Source later brings the serie back through
        /// serie_PropertyChanged.
        /// </summary>
        private void AddContentSerie(Serie serie)
        {
            if(serie.IsPropertyChangedNull)
            {
                serie.PropertyChanged += serie_PropertyChanged;
            }
            
            if(serie.Source == null)
            {
                return;
            }

            if(!contentSeries.ContainsKey(serie))
            {
                ContentSerie serieGrafica = CreateContentSerie(serie);
                contentSeries.Add(serie, serieGrafica);
                // The new wrapper becomes the current series, the one that
                // animacionLineas_Completed looks up.
                this.IdSerieActual = serieGrafica.Id;
                serieGrafica.PropertyChanged += contentSerie_PropertyChanged;
                // A full redraw is needed because the new series can change the Y scale, the
                // number of X slots and the width of every bar.
                this.Refrescar();
            }                      
        }
        /// <summary>
        /// Takes the serie's shapes off the canvas and drops its wrapper without redrawing, so the
        /// axes and the other series keep their current scale until the next Refrescar.
        /// </summary>
        private void RemoveContentSerie(Serie serie)
        {   
            if(contentSeries.ContainsKey(serie))
            {
                contentSeries[serie].PropertyChanged -= contentSerie_PropertyChanged;
                this.RemoveElementosFromCanvas(contentSeries[serie]);
                contentSeries.Remove(serie);                
            }
        }

        /// <summary>
        /// Detaches the Source handler from the series still in the collection, drops all wrappers
        /// and clears the canvas.
        /// </summary>
        private void ResetSeriesFromGrafica()
        {
            foreach(Serie serie in this.Series)
            {
                serie.PropertyChanged -= serie_PropertyChanged;
            }
            contentSeries.Clear();
            this.InvalidateVisual();
            canvasFondo.Children.Clear();
        }

        /// <summary>
        /// Only a change of Source matters: null removes the wrapper, a non-null value adds one,
        /// and a wrapper that is already present is kept as it is.
        /// </summary>
        private void serie_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Source")
            {                
                if((sender as Serie).Source == null)
                {
                    RemoveContentSerie((Serie)sender);
                }
                else
                {
                    AddContentSerie((Serie)sender);
                }                
            }            
        }

        /// <summary>
        /// Reacts to changes raised by a wrapper; what it handles depends on the chart type of the
        /// wrapper.
        /// </summary>
        private void contentSerie_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ContentSerie contentSerie = (ContentSerie)sender;            
            switch(contentSerie.TipoGrafico)
            {
                case DRADEVO.Base.enumTipoGrafico.Barras:
                    {
                        // Only animated bar series whose bars exist are handled; a series that has
                        // finished animating has IsAnimada false and is drawn by Refrescar
                        // instead.
                        if (e.PropertyName == "IsVisible" && contentSerie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Barras
                            && contentSerie.IsAnimada && contentSerie.Barras != null)
                        {
                            if (contentSerie.IsVisible)
                            {
                                // The redraw rebuilds the bars with the new count of visible bar
                                // series, but because the series is animated its bars are not
                                // added, so they are added here before they grow.
                                this.Refrescar();
                                foreach (Control barra in contentSerie.Barras)
                                {
                                    if (barra.Template == null)
                                    {
                                        // TemplateDefecto comes from the control's own XAML
                                        // resources and is used when a bar has no template.
                                        barra.Template = (ControlTemplate)this.Resources["TemplateDefecto"];
                                    }
                                    canvasFondo.Children.Add(barra);
                                }
                                this.ShowAnimacionEnParalelo(enumTipoAnimacion.Ascendiente, contentSerie);
                            }
                            else
                            {
                                // Shrinking is shown while the bars are still on the canvas; the
                                // completion handler then redraws, and that redraw leaves out the
                                // now hidden series.
                                this.ShowAnimacionEnParalelo(enumTipoAnimacion.Descendiente, contentSerie);
                            }
                        }
                    }
                    break;
                case DRADEVO.Base.enumTipoGrafico.Lineas:
                    {
                        if (e.PropertyName == "IsValorPuntoVisible" && contentSerie.IsValorPuntoVisible == true)
                        {
                            // Showing the point values of a line series brings its lines above
                            // those of the other line series.
                            SetToFront(contentSerie);
                        }
                    }
                    break;
            }            
        }

        /// <summary>
        /// Clears every child of the canvas and adds the elements of each wrapper again in sorted
        /// key order; InvalidateVisual asks WPF to render the control again.
        /// </summary>
        private void Refrescar()
        {            
            this.InvalidateVisual();            
            canvasFondo.Children.Clear();
            this.AddElementos();
        }

        /// <summary>
        /// Adds the shapes of one series. Hidden series add nothing. The axes are redrawn for every
        /// visible series, and each redraw replaces the previous lines through lineasEjes.
        /// </summary>
        private void AddElementos(ContentSerie serie)
        {
            if (serie.IsVisible)
            {
                // Fills serie.Puntos before CreateLineas or CreateBarras, which build the shapes.
                this.CalcularPuntos(CalcularDistanciaEntrePuntosEjeX(), serie);
                this.DibujarEjesXY();
                switch (serie.TipoGrafico)
                {
                    case DRADEVO.Base.enumTipoGrafico.Lineas:
                        {
                            serie.CreateLineas();
                            // Animated line series are never put on the canvas here: a series not
                            // yet queued is enqueued, and a series already in the queue adds
                            // nothing; ShowAnimacionLineas adds its lines later.
                            if (serie.IsAnimada)
                            {
                                if (!animacionesPendientes.Contains(serie))
                                {
                                    animacionesPendientes.Enqueue(serie);
                                    return;
                                }
                            }
                            else
                            {
                                foreach (Line linea in serie.Lineas)
                                {
                                    canvasFondo.Children.Add(linea);
                                }
                                foreach (Control leyenda in serie.LeyendasPuntos)
                                {
                                    if (leyenda.Template == null)
                                    {
                                        leyenda.Template = this.TemplateLeyendasValores;
                                    }
                                    canvasFondo.Children.Add(leyenda);                                 
                                }
                            }
                        }
                        break;
                    case DRADEVO.Base.enumTipoGrafico.Barras:
                        {
                            // The position of the series among the visible bar series gives its
                            // slot within each group of bars; the method receives the chart size,
                            // the number of bars per group and the slot width.
                            serie.CreateBarras(this.GetSortedSeries().IndexOf(serie), this.Width, this.Height, GetNumSeriesTipoBarra(), CalcularDistanciaEntrePuntosEjeX());
                            // Animated bars stay off the canvas; ShowAnimacionSequencial or
                            // contentSerie_PropertyChanged adds them.
                            if (!serie.IsAnimada)
                            {
                                foreach (Control barra in serie.Barras)
                                {
                                    if (barra.Template == null)
                                    {
                                        barra.Template = (ControlTemplate)this.Resources["TemplateDefecto"];
                                    }
                                    canvasFondo.Children.Add(barra);                                   
                                }
                                foreach (Control leyenda in serie.LeyendasPuntos)
                                {
                                    if (leyenda.Template == null)
                                    {
                                        leyenda.Template = this.TemplateLeyendasValores;
                                    }
                                    canvasFondo.Children.Add(leyenda);
                                }
                            }
                        }
                        break;
                    default:
                        {

                        }
                        break;
                }
            }            
        }

        /// <summary>
        /// Visits every wrapper, hidden or not, in the order of the sorted list.
        /// </summary>
        private void AddElementos()
        {
            foreach (ContentSerie serieGrafica in this.contentSeries.Values)
            {
                this.AddElementos(serieGrafica);
            }
        }

        /// <summary>
        /// Takes a series' shapes off the canvas without rebuilding them. When its lines or bars
        /// were never built it returns before removing the point labels as well.
        /// </summary>
        private void RemoveElementosFromCanvas(ContentSerie contentSerie)
        {
            switch (contentSerie.TipoGrafico)
            {
                case DRADEVO.Base.enumTipoGrafico.Lineas:
                    {
                        if (contentSerie.Lineas == null) return;
                        foreach (Line linea in contentSerie.Lineas)
                        {
                            canvasFondo.Children.Remove(linea);
                        }
                    }
                    break;
                case DRADEVO.Base.enumTipoGrafico.Barras:
                    {
                        if (contentSerie.Barras == null) return;
                        foreach (Control barra in contentSerie.Barras)
                        {
                            canvasFondo.Children.Remove(barra);
                        }
                    }
                    break;
            }
            foreach (Control control in contentSerie.LeyendasPuntos)
            {
                canvasFondo.Children.Remove(control);
            }
        }        

        /// <summary>
        /// Sets z-index 1 on the lines of the given series and 0 on the lines of every other line
        /// series, so the chosen one is drawn on top; bars keep their z-index.
        /// </summary>
        private void SetToFront(ContentSerie serie)
        {
            foreach (ContentSerie auxSerie in this.contentSeries.Values)
            {
                if (auxSerie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Lineas)
                {
                    if (serie.Equals(auxSerie))
                    {
                        foreach (Line linea in auxSerie.Lineas)
                        {
                            Panel.SetZIndex(linea, 1);
                        }
                    }
                    else
                    {

                        foreach (Line linea in auxSerie.Lineas)
                        {
                            Panel.SetZIndex(linea, 0);
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Finds a property by name, ignoring case through ToLower, on the runtime type of the
        /// first item only; returns null when ItemsSource is empty.
        /// </summary>
        private PropertyInfo GetPropertyInfo(ContentSerie serie, string propiedad)
        {
            int i = 0;
            PropertyInfo obj = null;
            var enumerator = serie.ItemsSource.GetEnumerator();
            if (enumerator.MoveNext())
            {
                PropertyInfo[] list = enumerator.Current.GetType().GetProperties();

                for (; i < list.Length; i++)
                {
                    if (list[i].Name.ToLower() == propiedad.ToLower())
                    {
                        break;
                    }
                }
                obj = list[i];
            }
            return obj;
        }

        /// <summary>
        /// Redraws the axes, tick marks and grid lines from the current wrappers. The Y scale uses
        /// the Y key of the first wrapper, but GetValorMaximo scans every wrapper, so all series
        /// share one scale. Example: height 200 and largest value 87 give a top of 90, a step of 10
        /// and 9 intervals of 200/9 ≈ 22.2 px, and a value of 10 lands at 200 − 22.2, the same
        /// height CalcularPuntos gives it.
        /// </summary>
        private void DibujarEjesXY()
        {
            if(contentSeries.Count == 0)
            {
                return;
            }
            foreach (Line lineaEje in this.lineasEjes)
            {
                canvasFondo.Children.Remove(lineaEje);
            }
            this.lineasEjes.Clear();

            #region Eje Y
            this.CrearLinea(this.ColorLineas, 2, 0, 0, 0, this.Height, false);
            // Y labels are rebuilt here so they always match the scale computed next.
            this.CrearLeyendasEjeY();

            
            double maxYSeries = this.CalcularValorMaximoEjeY(this.GetValorMaximo(contentSeries.Values[0].PropiedadY.Key));
            double PTS_POR_ESCALA = this.CalcularEscalaPunto(maxYSeries);
            // The ref call raises maxYSeries to the value at the top of the axis.
            int num_lineas_y = this.CalcularNumPuntosEjeY(PTS_POR_ESCALA, ref maxYSeries);
            #endregion

            #region Eje X
            double x = 0;
            double y = this.Height;
            int adicion = 0;
            List<string> distinctValues;
            double distanciaX;
            for (int i = 0; i <= num_lineas_y; i++)
            {
                if (i > 0)
                {
                    adicion += (int)PTS_POR_ESCALA;
                    // With an all-zero series the step is 0, so adicion stays 0 and no tick or
                    // grid line is drawn.
                    if (adicion > 0)
                        {
                        // A short tick 6 px to the left of the Y axis, at the height of this step.
                        this.CrearLinea(this.ColorLineas, 2, 0, y, -6, y, false);
                        if (ShowLineasY == true)
                        {
                            // A dotted horizontal grid line across the whole width.
                            this.CrearLinea(this.ColorLineas, 1, 0, y, this.Width, y, true);
                        }
                    }
                }
                // Steps upward by one interval; the first pass only moves y from the baseline to
                // the first tick.
                y -= this.Height / num_lineas_y;
			}
            
            distinctValues = this.GetDistinctValuesX();
            distanciaX = this.CalcularDistanciaEntrePuntosEjeX();
			
            // The X axis; in hour mode it ends one slot before the right edge.
            this.CrearLinea(this.ColorLineas, 2, 0, this.Height, (this.IsValorEjeXEnHoras) ? (this.Width - distanciaX) : this.Width, this.Height, false);
            
            if(this.IsValorEjeXEnHoras)
            {
                x = 0;
            }
            else
            {
                // In normal mode ticks sit in the middle of each slot, for example at 50, 150 and
                // 250 for a width of 300 and three captions.
                x = distanciaX / 2;
            }

            y = this.Height;
            this.CrearLeyendasEjeX();

            for (int i = 0; i < distinctValues.Count; i++)
			{
                // A 6 px tick below the X axis.
                this.CrearLinea(this.ColorLineas, 2, x, y, x, y + 6, false);
                if (ShowLineasX == true)
                {
                    // A dotted vertical grid line from the axis to the top.
                    this.CrearLinea(this.ColorLineas, 1, x, this.Height, x, 0, true);
                }
                x += distanciaX;
            }

            if (ShowLineasX && this.GetNumSeriesTipoBarra() > 0)
            {
                // Closes the plot on the right when bars are present, since their last slot
                // reaches the edge.
                this.CrearLinea(this.ColorLineas, 1, this.Width, this.Height, this.Width, 0, true);
            }
            #endregion
        }        

        /// <summary>
        /// Builds a line, adds it to the canvas and records it in lineasEjes, so every line made
        /// here is removed on the next axis redraw; it is meant for axis and grid lines only.
        /// </summary>
        private Line CrearLinea(Brush color, double strokeThickness, double x1, double y1, double x2, double y2, bool punteada)
        {
            Line linea = new Line();
            linea.Stroke = color;
            linea.StrokeThickness = strokeThickness;
            linea.X1 = x1;
            linea.Y1 = y1;
            linea.X2 = x2;
            linea.Y2 = y2;
            if (punteada)
            {
                // StrokeDashArray is measured in multiples of the stroke thickness, so 0.5 and 2
                // make short dots with wider gaps.
                DoubleCollection doubles = new DoubleCollection();
                doubles.Add(0.5);
                doubles.Add(2);
                linea.StrokeDashArray = doubles;
            }
            Canvas.SetTop(linea, 0);
            canvasFondo.Children.Add(linea);
            this.lineasEjes.Add(linea);
            return linea;
        }

        /// <summary>
        /// Rebuilds the Y-axis labels with the same scale as DibujarEjesXY, one label per step,
        /// formatted by the value type of the first wrapper.
        /// </summary>
        private void CrearLeyendasEjeY()
        {
            if (contentSeries.Count == 0) return;
            foreach (Control ctrl in leyendasEjeY)
            {
                canvasFondo.Children.Remove(ctrl);
            }
            
            double maxYSeries = this.CalcularValorMaximoEjeY(this.GetValorMaximo(contentSeries.Values[0].PropiedadY.Key));
            double PTS_POR_ESCALA = this.CalcularEscalaPunto(maxYSeries);
            int num_lineas_y = this.CalcularNumPuntosEjeY(PTS_POR_ESCALA, ref maxYSeries);
            
            double x = 0;
            double y = this.Height;
            int adicion = 0;
            for (int i = 0; i <= num_lineas_y; i++)
            {
                if (i > 0)
                {
                    adicion += (int)PTS_POR_ESCALA;
                    if (adicion > 0)
                    {
                        Control leyendaEY = new Control();
                        leyendaEY.Template = this.TemplateLeyendasEjeY;
                        switch (this.contentSeries.Values[0].PropiedadY.Value)
                        {
                            case enumTipoPropiedad.Porcentaje:
                                {
                                    // Percentage values get a "%" suffix, for example "40%".
                                    leyendaEY.DataContext = adicion.ToString() + "%";
                                }
                                break;
                            case enumTipoPropiedad.Moneda:
                                // Currency formatting takes the Moneda of the first serie in the
                                // sorted list.
                                DRADEVO.Entities.Moneda moneda = this.contentSeries.Keys[0].Source.Moneda;
                                if (moneda != null)
                                {
                                    string format = "#0";
                                    if (!string.IsNullOrEmpty(moneda.Iniciales))
                                    {
                                        // The initials go before or after the digits as literal
                                        // text in a custom number format; for example "USD" after
                                        // the digits turns 40 into "40 USD".
                                        format = moneda.MostrarInicialesDelante ? moneda.Iniciales + " " + format : format + " " + moneda.Iniciales;
                                    }
                                    leyendaEY.DataContext = adicion.ToString(format);
                                }
                                else
                                {
                                    leyendaEY.DataContext = adicion.ToString();
                                }
                                break;
                            case enumTipoPropiedad.Unidades:
                                {
                                    if(!string.IsNullOrEmpty(this.contentSeries.Keys[0].Source.UnidadValores))
                                    {
                                        leyendaEY.DataContext = adicion.ToString() + " " + this.contentSeries.Keys[0].Source.UnidadValores;
                                    }
                                    else
                                    {
                                        leyendaEY.DataContext = adicion.ToString();
                                    }
                                }
                                break;
                            default:
                                {
                                    leyendaEY.DataContext = adicion.ToString();
                                }
                                break;
                        }
                        // Labels longer than 3 characters move left 3.5 px per extra character, so
                        // 12000 (5 characters) is placed at x = −7; values only grow, so later
                        // labels never move back right.
                        if (adicion.ToString().Length > 3)
                        {
                            x = -((adicion.ToString().Length - 3) * 3.5);
                        }                           
                        Canvas.SetLeft(leyendaEY, x);
                        // The top of the label lines up with the tick at this height.
                        Canvas.SetTop(leyendaEY, y);
                        this.leyendasEjeY.Add(leyendaEY);
                        canvasFondo.Children.Add(leyendaEY);                            
                    }
                }
                y -= this.Height / num_lineas_y;
            }            
        }

        /// <summary>
        /// Adds one label per distinct X caption. Each label's intended center is kept in Tag, and
        /// its SizeChanged handler centers it once WPF has measured its width. Example: width 300
        /// and three captions give centers 50, 150 and 250.
        /// </summary>
        private void CrearLeyendasEjeX()
        {
            if(contentSeries.Count == 0)
            {
                return;
            }

            List<string> ejeXValues = this.GetDistinctValuesX();            
            double distanciaEntrePuntos = this.Width / ejeXValues.Count;
            double x = distanciaEntrePuntos / 2;
            if (this.IsValorEjeXEnHoras)
            {
                // In hour mode labels start at the left edge instead of the middle of the first
                // slot.
                x = 1;
            }
            double y = this.Height;
            int index = 0;


            foreach (string leyendaEjeX in ejeXValues)
            {
                Control leyenda = new Control();
                leyenda.Tag = x;
                leyenda.SizeChanged += (object sender, SizeChangedEventArgs e) =>
                {
                    if (e.WidthChanged)
                    {
                        Size newSize = e.NewSize;
                        if (newSize.Width != double.NaN)
                        {
                            Canvas.SetLeft(leyenda, (double)leyenda.Tag - (e.NewSize.Width / 2));
                        }
                    }
                };

                leyenda.DataContext = leyendaEjeX.ToString();
                leyenda.Template = this.TemplateLeyendasEjeX;
                // With alternation, labels at odd positions sit 10 px lower than those at even
                // positions, so long neighbouring captions don't overlap.
                if (this.AlternarTitulosEjeX)
                {
                    if (index % 2 == 1)
                    {
                        y += 10;
                    }
                    else if (index > 0)
                    {
                        y -= 10;
                    }
                }
                if (this.IsLeyendasEjeXVisibles == false)
                {
                    // Hidden rather than collapsed, so the label still takes part in layout.
                    leyenda.Visibility = System.Windows.Visibility.Hidden;
                }
                Canvas.SetTop(leyenda, y);
                canvasFondo.Children.Add(leyenda);

                x += distanciaEntrePuntos;
                index++;
            }
        }        

        private FormattedText GetNewFormattedText(string text, Brush forecolor)
        {
            Typeface typeface = new Typeface("Segoe");
            return new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection.RightToLeft,
                typeface,
                10,
                forecolor);
        }

        private Pen GetPenConLineaPunteada(Brush brush)
        {
            DashStyle dashStyle = new DashStyle();
            dashStyle.Dashes.Add(0);
            dashStyle.Dashes.Add(5);
            return new Pen(brush, 1.0) { DashStyle = dashStyle };
        }

        /// <summary>
        /// Counts the visible bar series; CreateBarras uses it to split each slot, and
        /// DibujarEjesXY uses it to decide whether to draw the right border.
        /// </summary>
        private int GetNumSeriesTipoBarra()
        {
            int count = 0;

            foreach (ContentSerie serie in this.contentSeries.Values)
            {
                if (serie.IsVisible && serie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Barras)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Linear search of the wrappers by Id; returns null when none matches.
        /// </summary>
        private ContentSerie GetSerie(int id)
        {
            foreach (ContentSerie serie in this.contentSeries.Values)
            {
                if (serie.Id == id)
                {
                    return serie;
                }
            } return null;
        }

        /// <summary>
        /// The visible bar series, put in order by List.Sort with the default comparer, so
        /// ContentSerie must be comparable; a series' position in this list is its slot within a
        /// bar group.
        /// </summary>
        private List<ContentSerie> GetSortedSeries()
        {
            List<ContentSerie> valores = new List<ContentSerie>();
            foreach (ContentSerie item in this.contentSeries.Values)
            {
                if (item.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Barras && item.IsVisible)
                {
                    valores.Add(item);
                }
            }
            valores.Sort();
            return valores;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone shares the wrapper list, the queue, the
        /// tracking lists and the named canvas with the original.
        /// </summary>
        public GraficoSeries Clonar()
        {
            return (GraficoSeries)this.MemberwiseClone();
        }

        /// <summary>
        /// Width of one X slot, the width divided by the number of distinct captions; for example a
        /// width of 300 with 4 captions gives 75.
        /// </summary>
        private double CalcularDistanciaEntrePuntosEjeX()
        {
            List<string> distinctValues = this.GetDistinctValuesX();            
            return this.Width / distinctValues.Count;
        }

        /// <summary>
        /// The largest value among all wrappers, starting from 0, so a chart with only negative
        /// values gets 0.
        /// </summary>
        private int GetValorMaximo(string propiedad)
        {
            int maximo = 0;
            foreach(ContentSerie serie in this.contentSeries.Values)
            {
                int valor = serie.GetValorMaximo(propiedad);
                if(valor > maximo)
                {
                    maximo = valor;
                }
            }
            return maximo;
        }

        /// <summary>
        /// The X axis uses the series with the most distinct captions. A series with no items is
        /// skipped. An empty result makes Width / count divide by zero.
        /// </summary>
        private List<string> GetDistinctValuesX()
        {
            List<string> mejorDistintos = new List<string>(); 
            foreach (ContentSerie serie in this.contentSeries.Values)
            {
                List<string> distintos = new List<string>();

                // info is null when the series has no items, so an empty series does not count
                // toward the X axis.
                PropertyInfo info = this.GetPropertyInfo(serie, serie.PropiedadX);

                if (info == null)
                {
                    continue;
                }

                foreach (object item in serie.ItemsSource)
                {
                    // Captions are compared as strings, so items with the same caption share one
                    // slot.
                    string value = Convert.ToString(info.GetValue(item, null));
                    if (!distintos.Contains(value))
                    {
                        distintos.Add(value);
                    }
                }

                // Strictly greater, so on a tie the earlier series in sorted order keeps the axis.
                if (distintos.Count > mejorDistintos.Count)
                {
                    mejorDistintos = distintos;
                }
            }
            return mejorDistintos;
        }

        /// <summary>
        /// Fills serie.Puntos with one point per item, on the shared Y scale. X comes from the
        /// item's position in ItemsSource, not from its caption: each item moves one slot width to
        /// the right.
        /// </summary>
        private void CalcularPuntos(double distanciaX, ContentSerie serie)
        {
            this.GetDistinctValuesX();

            double maxYSeries = this.CalcularValorMaximoEjeY(this.GetValorMaximo(serie.PropiedadY.Key));
            double PTS_POR_ESCALA = this.CalcularEscalaPunto(maxYSeries);
            // Only the ref result is used: maxYSeries becomes the value at the top of the axis, so
            // points line up with the ticks.
            this.CalcularNumPuntosEjeY(PTS_POR_ESCALA, ref maxYSeries);


            double x = 0;
            double y = 0;
            double valorY = 0;
            double pixelEscala;

            PropertyInfo infoX = this.GetPropertyInfo(serie, serie.PropiedadX);
            PropertyInfo infoY = this.GetPropertyInfo(serie, serie.PropiedadY.Key);


            serie.Puntos.Clear();
            switch (serie.TipoGrafico)
            {
                case DRADEVO.Base.enumTipoGrafico.Lineas:
                    {
                        if (this.IsValorEjeXEnHoras)
                        {
                            x = 0.5;
                        }
                        else
                        {
                            // Line points sit in the middle of each slot, plus half a pixel; bar
                            // series start at 0 and CreateBarras places the bars.
                            x = (distanciaX / 2) + 0.5;
                        }
                    }
                    break;
                case DRADEVO.Base.enumTipoGrafico.Barras:
                    {                        
                    }
                    break;
            }

            foreach (object objeto in serie.ItemsSource)
            {
                string valorX = Convert.ToString(infoX.GetValue(objeto, null));
                valorY = Convert.ToDouble(infoY.GetValue(objeto, null));
                // When maxYSeries is 0 this double division gives infinity or NaN without
                // throwing, and the branch below ignores the result.
                pixelEscala = (this.Height / maxYSeries) * valorY;
                if (maxYSeries == 0)
                {
                    // With an all-zero scale every point is drawn 5 px above the baseline.
                    y = this.Height - 5;
                }
                else
                {
                    // For example, with height 200 and a top of 90, a value of 45 lands at y = 200
                    // − 100 = 100.
                    y = this.Height - pixelEscala;
                }

                serie.Puntos.Add(new Point(x, y));
                x += distanciaX;
            }

            // X grows with each item, so the sort keeps the points in item order.
            serie.Puntos.Sort((p1, p2) =>
                {
                    int result = 0;
                    if (p1.X < p2.X) result = -1;
                    else if (p1.X == p2.X) result = 0;
                    else if (p1.X > p2.X) result = 1;
                    return result;
                });
        }

        /// <summary>
        /// Counts the intervals up to the first multiple of escala that is at least maxYSeries and
        /// writes that multiple back through ref. Example: escala 20 and max 90 give i = 100 and 5
        /// intervals. escala must be positive when maxYSeries is positive, or the loop never ends.
        /// </summary>
        private int CalcularNumPuntosEjeY(double escala, ref double maxYSeries)
        {
            int num_lineas_y = 1;
            double i = 0;
            for (; i < maxYSeries; i += escala)
            {
                if (i > 0)
                {
                    num_lineas_y++;
                }
            }

            // Writing the rounded-up top back means callers scale points to the top of the axis
            // rather than to the raw maximum.
            maxYSeries = i;
            return num_lineas_y;
        }

        /// <summary>
        /// Rounds to the nearest whole number, then up to a multiple of 10: 87.4 becomes 90, 90
        /// stays 90, and −3 rises to 0.
        /// </summary>
        private double CalcularValorMaximoEjeY(double maxYSeries)
        {
            maxYSeries = Math.Round(maxYSeries);
            while (maxYSeries % 10 != 0)
            {
                maxYSeries += 1;
            }
            return maxYSeries;
        }

        /// <summary>
        /// Step between Y ticks: the maximum divided by the number of steps that fit at
        /// PIXELS_POR_LINEA px each, rounded up to a multiple of 10. Height 200 and max 500 give 10
        /// steps and a step of 50; max 30 gives 3, rounded up to 10; max 0 gives 0.
        /// </summary>
        private double CalcularEscalaPunto(double maxYSeries)
        {
            double PTS_POR_ESCALA = (int)(this.Height / PIXELS_POR_LINEA);
            double maxValorY = maxYSeries / PTS_POR_ESCALA;
            maxValorY = Math.Round(maxValorY);
            while (maxValorY % 10 != 0)
            {
                maxValorY++;
            }
            if (maxValorY == 0 && maxYSeries > 0)
            {
                // A positive maximum never gets a 0 step here, which keeps CalcularNumPuntosEjeY
                // from looping forever in this case.
                maxValorY = 10;
            }
            return maxValorY;
        }

        #endregion

        #region Métodos Animación
        /// <summary>
        /// Public entry point: starts the first queued line series, then starts the bar animation.
        /// </summary>
        public void ShowAnimacion()
        {
            if (animacionesPendientes.Count > 0)
            {
                this.ShowAnimacionLineas(animacionesPendientes.Dequeue().Id);                        
            }
            this.ShowAnimacionSequencial();     
        }

        /// <summary>
        /// Starts drawing a line series one segment at a time. If another animation is running, the
        /// series is queued and animacionLineas_Completed starts it later. Otherwise the series'
        /// shapes are replaced by hidden lines, and CrearAnimacionLineas reveals them from segment
        /// 0.
        /// </summary>
        public void ShowAnimacionLineas(int idSerieActual)
        {
            ContentSerie serie = GetSerie(idSerieActual);
            if (serie != null && serie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Lineas)
            {
                if (estadoAnimacion == enumEstadoAnimacionGrafica.Animando)
                {
                    if (!animacionesPendientes.Contains(serie))
                    {
                        animacionesPendientes.Enqueue(serie);
                    }
                    return;
                }
                else
                {
                    estadoAnimacion = enumEstadoAnimacionGrafica.Animando;
                    IdSerieActual = idSerieActual;
                    RemoveElementosFromCanvas(serie);

                    foreach (Line linea in serie.Lineas)
                    {
                        linea.Visibility = System.Windows.Visibility.Hidden;
                        canvasFondo.Children.Add(linea);
                    }

                    indexLineas = 0;
                    CrearAnimacionLineas(serie);
                }
            }
        }

        /// <summary>
        /// Grows the first bar of every animated bar series together in one storyboard, and
        /// animacionAscendienteSequencial_Completed moves on to the next position. A new NameScope
        /// is set each time because RegisterName throws when a name is already registered in the
        /// same scope.
        /// </summary>
        private void ShowAnimacionSequencial()
        {
            if (contentSeries.Count == 0)
            {
                return;
            }
            // Begin(this) looks up the target names in this scope, so bars within one storyboard
            // need distinct Names.
            NameScope.SetNameScope(this, new NameScope());
            Storyboard storyBoard = new Storyboard();

            index = 0;

            foreach (ContentSerie serie in this.contentSeries.Values)
            {
                if (serie.IsAnimada && serie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Barras && serie.Barras != null)
                {
                    estadoAnimacion = enumEstadoAnimacionGrafica.Animando;
                    this.RemoveElementosFromCanvas(serie);
                    foreach (Control barra in serie.Barras)
                    {
                        if (barra.Template == null)
                        {
                            barra.Template = (ControlTemplate)this.Resources["TemplateDefecto"];
                        }
                        barra.Visibility = Visibility.Hidden;
                        canvasFondo.Children.Add(barra);                        
                    }
                    this.CrearAnimacionAscendiente(storyBoard, serie, 1);
                }
            }

            storyBoard.Completed += animacionAscendienteSequencial_Completed;
            // At speed 1 each bar takes the full 200 ms of MakeAnimation.
            storyBoard.Begin(this);
        }

        /// <summary>
        /// Grows or shrinks all bars of one series at once: each pass of the loop moves index
        /// forward, and the Crear methods read Barras[index].
        /// </summary>
        private void ShowAnimacionEnParalelo(enumTipoAnimacion tipoAnimacion, ContentSerie serie)
        {
            if (serie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Barras && serie.Barras != null)
            {
                NameScope.SetNameScope(this, new NameScope());
                Storyboard storyBoard = new Storyboard();

                index = 0;
                estadoAnimacion = enumEstadoAnimacionGrafica.Animando;
                
                foreach (Control barra in serie.Barras)
                {
                    switch (tipoAnimacion)
                    {
                        case enumTipoAnimacion.Ascendiente:
                            {
                                // A speed ratio of 0.1 stretches the 200 ms animation to 2 s.
                                this.CrearAnimacionAscendiente(storyBoard, serie, 0.1);
                            }
                            break;
                        case enumTipoAnimacion.Descendiente:
                            {
                                this.CrearAnimacionDescendiente(storyBoard, serie);
                            }
                            break;
                    }
                    index++;
                }


                switch (tipoAnimacion)
                {
                    case enumTipoAnimacion.Ascendiente:
                        {
                            storyBoard.Completed += animacionEnParaleloAscendiente_Completed;
                        } break;
                    case enumTipoAnimacion.Descendiente:
                        {
                            storyBoard.Completed += animacionEnParaleloDescendiente_Completed;
                        } break;
                }

                storyBoard.Begin(this);
            }
        }

        /// <summary>
        /// Growing ends with the bars in place, so only the state goes back to idle.
        /// </summary>
        private void animacionEnParaleloAscendiente_Completed(object sender, EventArgs e)
        {
            estadoAnimacion = enumEstadoAnimacionGrafica.Esperando;
        }

        private void animacionEnParaleloDescendiente_Completed(object sender, EventArgs e)
        {
            estadoAnimacion = enumEstadoAnimacionGrafica.Esperando;
            // After shrinking, a redraw rebuilds the chart without the hidden series and rescales
            // the other bars.
            this.Refrescar();
        }

        /// <summary>
        /// Runs after each step of the bar animation. It moves to the next bar position and adds
        /// that bar of every animated bar series to a new storyboard. A position where the bar has
        /// zero height is skipped by looping again. A pass also stops the loop when it meets a
        /// series that has run out of bars or that is not an animated bar series.
        /// </summary>
        private void animacionAscendienteSequencial_Completed(object sender, EventArgs e)
        {
            Storyboard storyBoard = new Storyboard();

            bool animados = false;
            while (!animados)
            {
                bool avanzado = false;
                for (int i = 0; i < contentSeries.Count; i++)
                {
                    ContentSerie serie = contentSeries.Values[i];
                    if (serie.IsAnimada && serie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Barras && serie.Barras != null)
                    {
                        if (index < serie.Barras.Count - 1)
                        {
                            // The index is shared by every series, so it advances only once per
                            // pass, at the first animated bar series; the remaining series then
                            // animate the bar at the same position in the same storyboard.
                            if (!avanzado)
                            {
                                index++;
                                avanzado = true;
                            }
                            // Bars of zero height get no animation, since there would be nothing
                            // to show.
                            if (serie.Barras[index].Height > 0)
                            {
                                this.CrearAnimacionAscendiente(storyBoard, serie, 1);
                                animados = true;
                            }
                        }
                        else
                        {
                            animados = true;
                        }
                    }
                    else
                    {
                        animados = true;
                    }
                }
            }

            // A non-empty storyboard chains to this same handler, so the bars rise one position
            // every 200 ms.
            if (storyBoard.Children.Count > 0)
            {
                storyBoard.Completed += animacionAscendienteSequencial_Completed;
                storyBoard.Begin(this);
            }
            else
            {
                // When nothing is left to animate, the value labels are added, and IsAnimada is
                // cleared so that later redraws add these bars directly.
                foreach (ContentSerie serie in this.contentSeries.Values)
                {
                    if (serie.IsAnimada && serie.TipoGrafico == DRADEVO.Base.enumTipoGrafico.Barras)
                    {
                        foreach (Control leyenda in serie.LeyendasPuntos)
                        {
                            if(leyenda.Template == null)
                            {
                                leyenda.Template = this.TemplateLeyendasValores;
                            }
                            canvasFondo.Children.Add(leyenda);
                        }
                        estadoAnimacion = enumEstadoAnimacionGrafica.Esperando;
                        serie.IsAnimada = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the X2 animation of a segment ends: it starts the next segment, or, after the
        /// last one, adds the point labels, marks the series as animated and starts the next queued
        /// line series.
        /// </summary>
        private void animacionLineas_Completed(object sender, EventArgs e)
        {
            ContentSerie serie = GetSerie(IdSerieActual);
            if (serie == null || serie.TipoGrafico != DRADEVO.Base.enumTipoGrafico.Lineas)
            {
                estadoAnimacion = enumEstadoAnimacionGrafica.Esperando;
                return;
            }
            // This compares against the last index of the current series, so the line index must
            // not be changed by another animation while a line series is running.
            if (indexLineas == serie.Lineas.Count - 1)
            {
                if (serie.IsVisible == false)
                {
                    serie.IsVisible = true;
                }

                foreach (Control leyenda in serie.LeyendasPuntos)
                {
                    if (leyenda.Template == null)
                    {
                        leyenda.Template = this.TemplateLeyendasValores;
                    }
                    canvasFondo.Children.Add(leyenda);
                }

                estadoAnimacion = enumEstadoAnimacionGrafica.Esperando;
                // Clearing IsAnimada makes later redraws add these lines directly instead of
                // queueing them again.
                serie.IsAnimada = false;

                if(animacionesPendientes.Count > 0)
                {
                    this.ShowAnimacionLineas(this.animacionesPendientes.Dequeue().Id);
                }
            }
            else
            {
                indexLineas++;
                CrearAnimacionLineas(serie);
            }
        }

        /// <summary>
        /// Grows a bar up from the X axis: Height goes from 0 to its final value while Canvas.Top
        /// goes from the chart height to the bar's final top. For example, a bar 60 px high with
        /// top 140 in a 200 px chart animates Height 0→60 and Top 200→140, so its bottom edge stays
        /// at 200.
        /// </summary>
        private void CrearAnimacionAscendiente(Storyboard storyBoard, ContentSerie serie, double speedRatio)
        {
            // Names are registered in the scope set by the caller, which the storyboard uses to
            // find its targets.
            this.RegisterName(serie.Barras[index].Name, serie.Barras[index]);

            DoubleAnimation animationHeight = MakeAnimation(0, serie.Barras[index].Height);
            DoubleAnimation animationTop = MakeAnimation(this.Height, Canvas.GetTop(serie.Barras[index]));

            animationHeight.SpeedRatio = speedRatio;
            animationTop.SpeedRatio = speedRatio;

            // The bar is shown when its animation is created, and the animation starts it at zero
            // height.
            serie.Barras[index].Visibility = Visibility.Visible;

            Storyboard.SetTargetName(animationHeight, serie.Barras[index].Name);
            // Rectangle.HeightProperty is the inherited FrameworkElement.HeightProperty, so it
            // applies to the Control bars as well.
            Storyboard.SetTargetProperty(animationHeight, new PropertyPath(Rectangle.HeightProperty));
            Storyboard.SetTargetName(animationTop, serie.Barras[index].Name);
            Storyboard.SetTargetProperty(animationTop, new PropertyPath(Canvas.TopProperty));

            storyBoard.Children.Add(animationHeight);
            storyBoard.Children.Add(animationTop);
        }

        /// <summary>
        /// The reverse of CrearAnimacionAscendiente: Height falls to 0 while Top moves down to the
        /// X axis, over about 1.33 s at a speed ratio of 0.15.
        /// </summary>
        private void CrearAnimacionDescendiente(Storyboard storyBoard, ContentSerie serie)
        {
            this.RegisterName(serie.Barras[index].Name, serie.Barras[index]);

            DoubleAnimation animationHeight = MakeAnimation(serie.Barras[index].Height, 0);
            DoubleAnimation animationTop = MakeAnimation(Canvas.GetTop(serie.Barras[index]), this.Height);

            animationHeight.SpeedRatio = 0.15;
            animationTop.SpeedRatio = 0.15;

            Storyboard.SetTargetName(animationHeight, serie.Barras[index].Name);
            Storyboard.SetTargetProperty(animationHeight, new PropertyPath(Rectangle.HeightProperty));
            Storyboard.SetTargetName(animationTop, serie.Barras[index].Name);
            Storyboard.SetTargetProperty(animationTop, new PropertyPath(Canvas.TopProperty));

            storyBoard.Children.Add(animationHeight);
            storyBoard.Children.Add(animationTop);
        }

        /// <summary>
        /// Draws the current segment by moving its end point from the start point to the stored end
        /// point, so the line grows from X1,Y1 instead of appearing whole.
        /// </summary>
        private void CrearAnimacionLineas(ContentSerie serie)
        {
            DoubleAnimation x2 = MakeAnimation(serie.Lineas[indexLineas].X1, serie.Lineas[indexLineas].X2);
            DoubleAnimation y2 = MakeAnimation(serie.Lineas[indexLineas].Y1, serie.Lineas[indexLineas].Y2);

            // Only the X2 animation carries the completion handler; both take the same 200 ms, so
            // the chain moves on when the segment is done.
            x2.Completed += animacionLineas_Completed;

            serie.Lineas[indexLineas].Visibility = Visibility.Visible;

            // By default an animation holds its final value when it ends, so the segment keeps its
            // end point.
            serie.Lineas[indexLineas].BeginAnimation(Line.X2Property, x2);
            serie.Lineas[indexLineas].BeginAnimation(Line.Y2Property, y2);
        }

        /// <summary>
        /// A 200 ms animation at constant speed that runs once; callers change SpeedRatio to make
        /// it faster or slower.
        /// </summary>
        private static DoubleAnimation MakeAnimation(Double start, Double end)
        {
            return new DoubleAnimation(
                start, end, new Duration(TimeSpan.FromMilliseconds(200))
            )
            {
                AccelerationRatio = 0,
                RepeatBehavior = new RepeatBehavior(1)
            };
        }
        #endregion
                
        public event PropertyChangedEventHandler PropertyChanged;
        protected void SendPropertyChanged(String name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Esperando means idle and Animando means a storyboard or a line chain is running.
        /// </summary>
        private enum enumEstadoAnimacionGrafica
        {
            Esperando = 0,
            Animando = 1
        }

        /// <summary>
        /// Ascendiente grows bars from the axis; Descendiente shrinks them back to it.
        /// </summary>
        private enum enumTipoAnimacion
        {
            Ascendiente = 0,
            Descendiente = 1
        }

    }
}
