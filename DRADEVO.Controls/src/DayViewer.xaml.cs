/*
 * Shows a horizontally scrolling strip of day items, from today back into the past, and raises an
 * event when the user clicks one day. The constructor builds the items for today and the 15 days
 * before it on the PanelDias canvas, positioned by how many days each lies from today. Dragging
 * feeds mouse positions to a GestureControl; its Move and Stop gestures shift or freeze a
 * TranslateTransform on the panel, and the two buttons scroll by whole days. Every change of
 * HorizontalScroll may append older days and updates the forward button. ItemTemplate must be set
 * before any item is generated, because the item width it measures drives every position and
 * scroll step.
 */
namespace DRADEVO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Input;
    using System.Linq;

    /// <summary>
    /// Lógica de interacción para DayViewer.xaml
    /// </summary>
    public partial class DayViewer : UserControl
    {
        /// <summary>
        /// Receives the mouse down/move/up positions and reports Move and Stop gestures back
        /// through OnGestureCaptured.
        /// </summary>
        private GestureControl gestureControl;
        private double itemWidth;
        /// <summary>
        /// Date of the item under the pointer at mouse down; it is kept only until mouse up decides
        /// whether that press was a click or a drag.
        /// </summary>
        private DateTime? dateTimeMouseDown = null;
        public const double SCROLL_EXTRA_HORIZONTAL = 0d;
        /// <summary>
        /// Oldest day that already has an item on the panel; it moves further into the past as
        /// items are generated on demand.
        /// </summary>
        private DateTime minDate;
        /// <summary>
        /// X offset of the panel's translate transform: 0 puts today's item at the viewer's left
        /// edge, and larger values bring older days into view.
        /// </summary>
        private double horizontalScroll;
        /// <summary>
        /// Backing delegate for OnFechaSeleccionada; the synchronized accessors below guard changes
        /// to it.
        /// </summary>
        private EventHandler<DateSelectedEventArgs> epDateSelected;

        public DayViewer()
        {
            // The templates below reach named parts such as btAvanzar and PanelDias, so they can
            // only be assigned after InitializeComponent has created them.
            InitializeComponent();

            // Las templates se inicializan en el arranque para que puedan ser cambiadas desde fuera.
            this.TemplateAvanzar = (ControlTemplate)this.FindResource("TemplateBotonAvanzar");
            this.TemplateRetroceder = (ControlTemplate)this.FindResource("TemplateBotonRetroceder");
            // ItemTemplate is assigned before any item is generated because its change callback
            // computes itemWidth, which GenerarDayItem uses to place each item.
            this.ItemTemplate = (ControlTemplate)this.FindResource("TemplateItem");

            this.gestureControl = new GestureControl();

            DateTime today = DateTime.Today;
            // Midnight of today, so every generated day is a whole number of days from
            // DateTime.Today.
            DateTime from = new DateTime(today.Year, DateTime.Today.Month, DateTime.Today.Day);

            // Se crean 15 dias hacia el pasado
            this.minDate = from.AddDays(-15);
            // Creates 16 items, today-15 through today inclusive, since GenerarDayItems includes
            // both ends.
            GenerarDayItems(this.minDate, from);

            // Inicializar selección
            foreach (ListBoxItem item in PanelDias.Children)
            {
                // Only the item whose date equals today starts selected.
                item.IsSelected = item.DataContext != null && DateTime.Today.Equals(item.DataContext);
            }

            this.Loaded += new RoutedEventHandler(DayViewer_Loaded);
            this.Unloaded += new RoutedEventHandler(DayViewer_Unloaded);
        }

        private void DayViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Suscripcion a GetureControl
            this.gestureControl.OnGestureCaptured += new GestureCapturedEventHandler(this.gestureControl_OnGestureCaptured);
            // Handlers are attached on Loaded and detached on Unloaded, so a control that is
            // loaded again does not end up with duplicate handlers.
            this.PanelDias.PreviewMouseDown += new MouseButtonEventHandler(this.PanelDias_PreviewMouseDown);
            this.PanelDias.PreviewMouseMove += new MouseEventHandler(this.PanelDias_PreviewMouseMove);
            this.PanelDias.PreviewMouseUp += new MouseButtonEventHandler(this.PanelDias_PreviewMouseUp);

            // Se deja el scroll al fondo de las fechas hacia el pasado
            this.horizontalScroll = 0;
            // The field is zeroed without the setter so that the following += runs through the
            // setter, regenerating items and updating btAvanzar. With DiasVisibles 3 and itemWidth
            // 80, fin is 160: today moves to X 160, and the two previous days fill the space to
            // its left.
            double fin = (this.DiasVisibles - 1) * this.itemWidth;
            this.DesplazarEjeHorizontal(this.HorizontalScroll, this.HorizontalScroll + fin);
            this.HorizontalScroll += fin;
        }

        private void DayViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Suscripcion a GetureControl
            this.gestureControl.OnGestureCaptured -= new GestureCapturedEventHandler(this.gestureControl_OnGestureCaptured);
            this.PanelDias.PreviewMouseDown -= new MouseButtonEventHandler(this.PanelDias_PreviewMouseDown);
            this.PanelDias.PreviewMouseMove -= new MouseEventHandler(this.PanelDias_PreviewMouseMove);
            this.PanelDias.PreviewMouseUp -= new MouseButtonEventHandler(this.PanelDias_PreviewMouseUp);
        }

        private double HorizontalScroll
        {
            get
            {
                return this.horizontalScroll;
            }

            set
            {
                // Only a real change regenerates older items and re-evaluates btAvanzar. That
                // button is enabled only while the view sits further in the past than the
                // MaxScroll position, where today is the rightmost visible day.
                if (this.horizontalScroll != value)
                {
                    this.horizontalScroll = value;
                    this.GenerarDayItemsDinamicamente();
                    this.btAvanzar.IsEnabled = this.horizontalScroll > this.MaxScroll;
                }
            }
        }

        private double MaxScroll
        {
            get
            {
                // Lowest scroll allowed, the position where today is the rightmost visible item;
                // with DiasVisibles 3 and itemWidth 80 it is 160. Math.Max keeps it at 0 when
                // DiasVisibles is 0 or negative.
                return this.itemWidth * Math.Max(this.DiasVisibles - 1, 0);
            }
        }

        #region Propiedades de control

        public DateTime FechaSeleccionada
        {
            get
            {
                // Returns the date of the first selected item, or DateTime.MinValue when nothing
                // is selected or the selected item has no date.
                DateTime result = DateTime.MinValue;
                foreach (ListBoxItem item in this.PanelDias.Children)
                {
                    if (item.IsSelected)
                    {
                        if (item.DataContext == null)
                        {
                            break;
                        }

                        result = (DateTime)item.DataContext;
                        break;
                    }
                }

                return result;
            }
        }

        public int DiasVisibles
        {
            get { return (int)GetValue(DiasVisiblesProperty); }
            set { SetValue(DiasVisiblesProperty, value); }
        }
        
        /// <summary>
        /// Defaults to 3 days. On change, the viewer is resized to show that many items at the
        /// current itemWidth.
        /// </summary>
        public static readonly DependencyProperty DiasVisiblesProperty = DependencyProperty.Register("DiasVisibles", typeof(int), typeof(DayViewer), new PropertyMetadata(3, new PropertyChangedCallback(DiasVisibles_Changed)));
        private static void DiasVisibles_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DayViewer c = (DayViewer)d;
            int i = (int)e.NewValue;
            c.ViewerPanelDias.Width = c.itemWidth * i;
        }

        public ControlTemplate TemplateAvanzar
        {
            get { return (ControlTemplate)GetValue(TemplateAvanzarProperty); }
            set { SetValue(TemplateAvanzarProperty, value); }
        }
        /// <summary>
        /// Each template property forwards its new value straight to the matching button.
        /// </summary>
        public static readonly DependencyProperty TemplateAvanzarProperty = DependencyProperty.Register("TemplateAvanzar", typeof(ControlTemplate), typeof(DayViewer), new PropertyMetadata(null, new PropertyChangedCallback(TemplateAvanzar_Changed)));
        private static void TemplateAvanzar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DayViewer dayViewer = d as DayViewer;
            dayViewer.btAvanzar.Template = e.NewValue as ControlTemplate;
        }

        public ControlTemplate TemplateRetroceder
        {
            get { return (ControlTemplate)GetValue(TemplateRetrocederProperty); }
            set { SetValue(TemplateRetrocederProperty, value); }
        }
        public static readonly DependencyProperty TemplateRetrocederProperty = DependencyProperty.Register("TemplateRetroceder", typeof(ControlTemplate), typeof(DayViewer), new PropertyMetadata(null, new PropertyChangedCallback(TemplateRetroceder_Changed)));
        private static void TemplateRetroceder_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DayViewer dayViewer = d as DayViewer;
            dayViewer.btRetroceder.Template = e.NewValue as ControlTemplate;
        }

        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(DayViewer), new PropertyMetadata(null, new PropertyChangedCallback(ItemTemplate_Changed)));
        /// <summary>
        /// Applies the new template to every existing item, then measures one instance of it to get
        /// itemWidth (root Width plus left and right margins, or 0 if the root is not a
        /// FrameworkElement). It then repositions the items and resizes the viewer.
        /// </summary>
        private static void ItemTemplate_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DayViewer dayViewer = d as DayViewer;
            ControlTemplate controlTemplate = e.NewValue as ControlTemplate;

            // Modifica la template de los items ya existentes
            foreach (ListBoxItem item in dayViewer.PanelDias.Children)
            {
                item.Template = (ControlTemplate)e.NewValue;
            }

            // Toma las extensiones de la template para aplicarlas a la aplicacion final
            FrameworkElement element = controlTemplate.LoadContent() as FrameworkElement;
            // itemWidth is the step for every Canvas.Left, MaxScroll and button scroll, so
            // changing it rescales the whole strip.
            dayViewer.itemWidth = element != null ? element.Width + element.Margin.Left + element.Margin.Right : 0;

            // Recoloca los items ya existentes con el nuevo ancho
            foreach (ListBoxItem item in dayViewer.PanelDias.Children)
            {
                // Existing items are re-placed with the new width using the same day offset from
                // today as GenerarDayItem.
                Canvas.SetLeft(item, dayViewer.GetDaysDifference((DateTime)item.DataContext, DateTime.Today) * dayViewer.itemWidth);
            }

            dayViewer.ViewerPanelDias.Width = dayViewer.itemWidth * dayViewer.DiasVisibles;
            dayViewer.ViewerPanelDias.Height = element != null ? element.Height + element.Margin.Top + element.Margin.Bottom : 0;
            // A template root without an explicit Height gives NaN, which is replaced by 0 here.
            if (double.IsNaN(dayViewer.ViewerPanelDias.Height))
            {
                dayViewer.ViewerPanelDias.Height = 0;
            }
        }

        public Thickness MarginBotonAvanzar
        {
            get { return (Thickness)GetValue(MarginBotonAvanzarProperty); }
            set { SetValue(MarginBotonAvanzarProperty, value); }
        }
        /// <summary>
        /// Both margin properties simply copy the new Thickness onto the panel that holds the
        /// matching button.
        /// </summary>
        public static readonly DependencyProperty MarginBotonAvanzarProperty = DependencyProperty.Register("MarginBotonAvanzar", typeof(Thickness), typeof(DayViewer), new PropertyMetadata(new Thickness(), new PropertyChangedCallback(MarginBotonAvanzar_Changed)));
        private static void MarginBotonAvanzar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DayViewer dayViewer = d as DayViewer;
            dayViewer.PanelBotonAvanzar.Margin = (Thickness)e.NewValue;
        }

        public Thickness MarginBotonRetroceder
        {
            get { return (Thickness)GetValue(MarginBotonRetrocederProperty); }
            set { SetValue(MarginBotonRetrocederProperty, value); }
        }
        public static readonly DependencyProperty MarginBotonRetrocederProperty = DependencyProperty.Register("MarginBotonRetroceder", typeof(Thickness), typeof(DayViewer), new PropertyMetadata(new Thickness(), new PropertyChangedCallback(MarginBotonRetroceder_changed)));
        private static void MarginBotonRetroceder_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DayViewer dayViewer = d as DayViewer;
            dayViewer.PanelBotonRetroceder.Margin = (Thickness)e.NewValue;
        }
        #endregion

        #region Animación DayItems

        private void GenerarDayItemsDinamicamente()
        {
            // Converts the scroll into a day offset that truncates toward zero; scroll 800 with
            // itemWidth 80 gives -10, meaning today-10 is near the left edge. With minDate
            // today-15 and DiasVisibles 3, the gap |(-15)-(-10)| = 5 is below 6, so 12 more days
            // (minDate-12 to minDate-1) are added and minDate moves back 12 days.
            int shift = (int)(-this.HorizontalScroll / this.itemWidth);
            if (shift < 0)
            {
                // Desplazamiento hacia el pasado lejano
                DateTime shiftDate = DateTime.Today.AddDays(shift);
                if (Math.Abs(GetDaysDifference(this.minDate, shiftDate)) < this.DiasVisibles * 2)
                {
                    this.GenerarDayItems(this.minDate.AddDays(-this.DiasVisibles * 4), this.minDate.AddDays(-1));
                    this.minDate = this.minDate.AddDays(-this.DiasVisibles * 4);
                }
            }
        }

        /// <summary>
        /// Both ends are inclusive; nothing is generated when fromDate is later than toDate.
        /// </summary>
        private void GenerarDayItems(DateTime fromDate, DateTime toDate)
        {
            for (DateTime i = fromDate; i.CompareTo(toDate) <= 0; i = i.AddDays(1))
            {
                this.GenerarDayItem(i);
            }
        }

        /// <summary>
        /// Creates one item bound to its date and adds it to PanelDias. Its X is the number of days
        /// from today times itemWidth, so today is at 0 and yesterday at -itemWidth.
        /// </summary>
        private ListBoxItem GenerarDayItem(DateTime day)
        {
            ListBoxItem item = new ListBoxItem();
            item.Template = this.ItemTemplate;
            item.DataContext = day;

            // Información del dia
            int diff = this.GetDaysDifference(day, DateTime.Today);

            this.PanelDias.Children.Add(item);
            Canvas.SetLeft(item, diff * this.itemWidth);
            Canvas.SetTop(item, 0);
            return item;
        }
        #endregion

        #region Eventos que realiza el control
        private void PanelDias_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Captures the mouse so move and up events keep arriving even when the pointer leaves
            // the panel during a drag.
            if (!this.PanelDias.IsMouseCaptured)
            {
                this.PanelDias.CaptureMouse();

                // Se precalcula que item es pinchado
                this.dateTimeMouseDown = null;
                // Climbs from the clicked visual up to its ListBoxItem; a press outside any item
                // leaves dateTimeMouseDown null, so mouse up will select nothing.
                ListBoxItem listBoxItem = this.GetParent(e.OriginalSource as FrameworkElement, typeof(ListBoxItem), true) as ListBoxItem;
                if (listBoxItem != null)
                {
                    this.dateTimeMouseDown = listBoxItem.DataContext as DateTime?;
                }

                this.gestureControl.MouseDown(e.GetPosition(this));
            }
        }

        private void PanelDias_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.PanelDias.IsMouseCaptured)
            {
                bool gesture = this.gestureControl.MouseMove(e.GetPosition(this));
                // The cursor shows horizontal scrolling while the gesture control reports a
                // gesture, and a hand otherwise.
                this.Cursor = gesture ? Cursors.ScrollWE : Cursors.Hand;
            }
        }

        private void PanelDias_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.PanelDias.IsMouseCaptured)
            {
                this.PanelDias.ReleaseMouseCapture();
                // The value returned by MouseUp decides whether this press counts as a drag (true)
                // or a plain click.
                bool gesture = this.gestureControl.MouseUp(e.GetPosition(this));

                /* Comprobacion de estar fuera de scroll de la derecha */
                if (this.HorizontalScroll < this.MaxScroll)
                {
                    // A drag that ended past today's limit springs back to MaxScroll.
                    this.RealizarAnimacionElastica(this.HorizontalScroll, this.MaxScroll);
                    this.HorizontalScroll = this.MaxScroll;
                }
                
                // Selects only for a click on an item that happened while no animation was in
                // progress, so stopping a moving strip does not also pick a day.
                if (this.IsAnimationCompleted() && !gesture && this.dateTimeMouseDown != null)
                {
                    this.SeleccionarItem(this.dateTimeMouseDown);
                }

                this.dateTimeMouseDown = null;

                // Se hace visible que se ha finalizado la captura
                this.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Move shifts the strip by IncrementoX; Stop freezes any running animation where it is.
        /// </summary>
        private void gestureControl_OnGestureCaptured(object sender, GestureCapturedEventArgs e)
        {
            switch (e.GestureType)
            {
                case GestureControl.GestureType.Move:
                    if (e.IncrementoX != 0)
                    {
                        double gap = e.IncrementoX;
                        // Clamps the step so the scroll never goes below MaxScroll -
                        // SCROLL_EXTRA_HORIZONTAL. For example, at scroll 200 with MaxScroll 160,
                        // an increment of -70 becomes -40.
                        if (this.HorizontalScroll + e.IncrementoX < this.MaxScroll - SCROLL_EXTRA_HORIZONTAL)
                        {
                            gap = this.MaxScroll - SCROLL_EXTRA_HORIZONTAL - this.HorizontalScroll;
                        }

                        this.DesplazarEjeHorizontal(this.HorizontalScroll, this.HorizontalScroll + gap);
                        this.HorizontalScroll += gap;
                    }

                    break;

                case GestureControl.GestureType.Stop:
                    // Cancela la animación activa
                    this.CancelarAnimacionActiva();
                    break;
            }
        }

        /// <summary>
        /// Frena las animaciones a la posición que ocupen actualmente.
        /// </summary>
        private void CancelarAnimacionActiva()
        {
            if (!this.IsAnimationCompleted())
            {
                // Frena la animación.
                TranslateTransform translate = this.PanelDias.RenderTransform as TranslateTransform;
                if (translate != null)
                {
                    // Re-pins the transform at its current animated X and makes that the logical
                    // scroll, so later moves continue from where the strip visibly is.
                    this.DesplazarEjeHorizontal(translate.X, translate.X);
                    this.HorizontalScroll = translate.X;
                }
            }
        }

        /// <summary>
        /// An animation counts as finished when the transform's current X equals HorizontalScroll,
        /// the target every animation sets.
        /// </summary>
        private bool IsAnimationCompleted()
        {
            double realPosition = this.HorizontalScroll;

            TranslateTransform translate = this.PanelDias.RenderTransform as TranslateTransform;
            if (translate != null)
            {
                // Hay Animación activa
                realPosition = (double)translate.GetValue(TranslateTransform.XProperty);
            }

            return realPosition == this.HorizontalScroll;
        }

        private void btAvanzar_Click(object sender, RoutedEventArgs e)
        {
            // Moves toward today by DiasVisibles-1 items, with at least one item, and adds a
            // correction that lands on a whole-item boundary. With itemWidth 80 and DiasVisibles
            // 3: from scroll 520, distanciaBarrido is 40, so the step becomes 160+40 = 200, ending
            // at 320. From 200 the step of 200 would pass MaxScroll 160, so it is cut to 40.
            double desplazamiento = Math.Max(this.DiasVisibles - 1, 1) * this.itemWidth;
            
            // Comprueba si es necesario realizar otro desplazamiento
            double distanciaBarrido = Math.Abs(((int)(this.HorizontalScroll / this.itemWidth) + 1) * this.itemWidth - this.HorizontalScroll);
            desplazamiento += Math.Abs(distanciaBarrido - this.itemWidth);

            // Limita el desplazamiento máximo a la derecha del scroll
            if (this.HorizontalScroll - desplazamiento < this.MaxScroll)
            {
                desplazamiento = this.HorizontalScroll - this.MaxScroll;
            }

            this.RealizarAnimacionAcelerada(this.HorizontalScroll, this.HorizontalScroll - desplazamiento);
            this.HorizontalScroll -= desplazamiento;
        }
        
        private void btRetroceder_Click(object sender, RoutedEventArgs e)
        {
            // Moves into the past by DiasVisibles-1 items minus the same correction. From scroll
            // 520 with itemWidth 80 and DiasVisibles 3, the step is 160-40 = 120, ending at 640, a
            // whole number of items. An aligned scroll gets no correction.
            double desplazamiento = Math.Max(this.DiasVisibles - 1, 1) * itemWidth;

            // Comprueba si es necesario realizar otro desplazamiento
            double distanciaBarrido = Math.Abs(((int)(this.HorizontalScroll / this.itemWidth) + 1) * this.itemWidth - this.HorizontalScroll);
            desplazamiento -= Math.Abs(distanciaBarrido - this.itemWidth);

            this.RealizarAnimacionAcelerada(this.HorizontalScroll, this.HorizontalScroll + desplazamiento);
            this.HorizontalScroll += desplazamiento;
        }
        #endregion

        #region Control de dibujado
        /// <summary>
        /// Puts a new TranslateTransform on the panel and animates it from iniX to finX. With a
        /// zero duration, the transform takes finX at once and holds it.
        /// </summary>
        private void DesplazarEjeHorizontal(double iniX, double finX)
        {
            TranslateTransform translate = new TranslateTransform();
            DoubleAnimation move = new DoubleAnimation(iniX, finX, TimeSpan.FromMilliseconds(0));
            // Propiedades de desaceleración
            move.AccelerationRatio = 0.3;
            move.DecelerationRatio = 0.7;

            this.PanelDias.RenderTransform = translate;

            // Asociación de los objetos
            translate.BeginAnimation(TranslateTransform.XProperty, move);
        }

        /// <summary>
        /// Like DesplazarEjeHorizontal, but uses an exponential ease-out animation. It returns the
        /// new transform's hash code.
        /// </summary>
        private int RealizarAnimacionAcelerada(double fromX, double toX)
        {
            TranslateTransform translate = new TranslateTransform();

            double ms = 0;
            
            // Definición de la animación
            ExponentialDoubleAnimation move = new ExponentialDoubleAnimation();
            move.From = fromX;
            move.To = toX;
            move.Duration = TimeSpan.FromMilliseconds(ms);
            move.EdgeBehavior = ExponentialDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            move.Power = 3.5;

            this.PanelDias.RenderTransform = translate;

            // Asociación de los objetos
            translate.BeginAnimation(TranslateTransform.XProperty, move);
            return translate.GetHashCode();
        }

        /// <summary>
        /// Same pattern as RealizarAnimacionAcelerada, with an elastic ease-out of 3.5
        /// oscillations; used when a drag ends past the limit.
        /// </summary>
        private int RealizarAnimacionElastica(double fromX, double toX)
        {
            double ms = 0;
            TranslateTransform translate = new TranslateTransform();

            ElasticDoubleAnimation move = new ElasticDoubleAnimation();
            move.From = fromX;
            move.To = toX;
            move.Duration = TimeSpan.FromMilliseconds(ms);
            move.EdgeBehavior = ElasticDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            move.Oscillations = 3.5;

            this.PanelDias.RenderTransform = translate;

            // Asociación de los objetos
            translate.BeginAnimation(TranslateTransform.XProperty, move);
            return translate.GetHashCode();
        }
        #endregion

        #region Métodos auxiliares

        /// <summary>
        /// Selects the item whose date equals dateTime and deselects all others. The event is
        /// raised only for a non-null date, so clearing the selection raises nothing.
        /// </summary>
        private void SeleccionarItem(DateTime? dateTime)
        {
            foreach (ListBoxItem item in this.PanelDias.Children)
            {
                item.IsSelected = dateTime != null && item.DataContext != null && dateTime.Equals(item.DataContext);
            }

            if (dateTime != null)
            {
                this.SendOnFechaSeleccionada((DateTime)dateTime);
            }
        }
        
        /// <summary>
        /// Clears the selection without raising OnFechaSeleccionada.
        /// </summary>
        public void DeseleccionarItems()
        {
            this.SeleccionarItem(null);
        }

        /// <summary>
        /// Whole days between two dates, truncated toward zero by integer division of ticks. For
        /// two midnights it is exact: yesterday against today gives -1.
        /// </summary>
        private int GetDaysDifference(DateTime dateTime1, DateTime dateTime2)
        {
            // Cuantas horas(ticks) tiene un día
            long horasDia = TimeSpan.FromDays(1).Ticks;

            long dif = (dateTime1.Ticks - dateTime2.Ticks) / horasDia;
            return (int)dif;
        }

        /// <summary>
        /// Returns the first ancestor in the visual tree (including startElement when
        /// verifyStartElement is true) that is an instance of type, or null if there is none or an
        /// ancestor is not a FrameworkElement.
        /// </summary>
        private FrameworkElement GetParent(FrameworkElement startElement, Type type, bool verifyStartElement)
        {
            FrameworkElement parent = verifyStartElement ? startElement : VisualTreeHelper.GetParent(startElement) as FrameworkElement;
            if (parent != null && !type.IsInstanceOfType(parent))
            {
                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                while (parent != null && !type.IsInstanceOfType(parent))
                {
                    parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
                }
            }

            return parent;
        }

        /// <summary>
        /// Restores the state set up on load: today selected and the scroll set so that today is
        /// the rightmost visible day. As in DayViewer_Loaded, the field is zeroed first so the +=
        /// goes through the setter.
        /// </summary>
        public void Reset()
        {
            // Inicializar selección
            foreach (ListBoxItem item in PanelDias.Children)
            {
                item.IsSelected = item.DataContext != null && DateTime.Today.Equals(item.DataContext);
            }

            // Se deja el scroll al fondo de las fechas hacia el pasado
            this.horizontalScroll = 0;
            double fin = (this.DiasVisibles - 1) * this.itemWidth;
            this.DesplazarEjeHorizontal(this.HorizontalScroll, this.HorizontalScroll + fin);
            this.HorizontalScroll += fin;
        }
        #endregion

        #region ICondicionRegistro
        public event System.EventHandler<DateSelectedEventArgs> OnFechaSeleccionada
        {
            // Both accessors are synchronized on the instance, so concurrent subscriptions cannot
            // lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.epDateSelected += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.epDateSelected -= value;
            }
        }

        /// <summary>
        /// Raises OnFechaSeleccionada with this control as sender; nothing happens when no handler
        /// is attached.
        /// </summary>
        private void SendOnFechaSeleccionada(DateTime dateTime)
        {
            if (this.epDateSelected != null)
            {
                this.epDateSelected(this, new DateSelectedEventArgs(dateTime));
            }
        }
        #endregion
    }
}
