namespace DRADEVO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Input;
    using System.Windows.Interop;
    

    public partial class MonthViewer : UserControl
    {
        #region PUBLIC

        public static readonly DependencyProperty MesesVisiblesProperty =
            DependencyProperty.Register("MesesVisibles", typeof(int), typeof(MonthViewer), new PropertyMetadata(3, new PropertyChangedCallback(MesesVisibles_Changed)));

        public static readonly DependencyProperty TemplateAvanzarProperty =
            DependencyProperty.Register("TemplateAvanzar", typeof(ControlTemplate), typeof(MonthViewer), new PropertyMetadata(null, new PropertyChangedCallback(TemplateAvanzar_Changed)));

        public static readonly DependencyProperty TemplateRetrocederProperty =
            DependencyProperty.Register("TemplateRetroceder", typeof(ControlTemplate), typeof(MonthViewer), new PropertyMetadata(null, new PropertyChangedCallback(TemplateRetroceder_Changed)));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(MonthViewer), new PropertyMetadata(null, new PropertyChangedCallback(ItemTemplate_Changed)));

        public static readonly DependencyProperty MarginBotonAvanzarProperty = 
            DependencyProperty.Register("MarginBotonAvanzar", typeof(Thickness), typeof(MonthViewer), new PropertyMetadata(default(Thickness), new PropertyChangedCallback(MarginBotonAvanzar_Changed)));

        public static readonly DependencyProperty MarginBotonRetrocederProperty =
            DependencyProperty.Register("MarginBotonRetroceder", typeof(Thickness), typeof(MonthViewer), new PropertyMetadata(default(Thickness), new PropertyChangedCallback(MarginBotonRetroceder_changed)));

        public MonthViewer()
        {
            // InitializeComponent must run before the template assignments below, because their
            // change callbacks write to btAvanzar, btRetroceder and PanelMeses, which are null
            // until the XAML is loaded.
            InitializeComponent();

            // Asignar los templates por defecto.
            TemplateAvanzar     = (ControlTemplate)this.FindResource("TemplateBotonAvanzar");
            TemplateRetroceder  = (ControlTemplate)this.FindResource("TemplateBotonRetroceder");
            // ItemTemplate is assigned before any item is generated, so its callback fixes
            // itemWidth first; otherwise every Canvas.Left below would be computed with a width of
            // 0 and all months would stack at x = 0.
            ItemTemplate        = (ControlTemplate)this.FindResource("TemplateItem");

            // With the current month 2024-06-01, minDate becomes 2023-03-01 and sixteen items are
            // created, the current month included.
            minDate = currentMonth.AddMonths(-15);

            // Generamos los elementos del viewer en un periodo de 15 meses hacia atrás.
            GenerarMonthItems(minDate, currentMonth);
            
            // Only the current month starts selected; MonthSelected is not raised here because the
            // selection is set directly rather than through SeleccionarItem.
            foreach(ListBoxItem item in PanelMeses.Children)
            {
                // DataContext holds a boxed DateTime, so Equals compares the values and not the
                // references.
                item.IsSelected = item.DataContext != null && currentMonth.Equals(item.DataContext);
            }

            Loaded += MonthViewer_Loaded;
            Unloaded += MonthViewer_Unloaded;
        }

        /// <summary>
        /// Mouse handlers are attached on Loaded and detached on Unloaded, so a control that is
        /// unloaded and loaded again never holds duplicate subscriptions.
        /// </summary>
        private void MonthViewer_Loaded(object sender, RoutedEventArgs e)
        {
            PanelMeses.PreviewMouseDown += PanelMeses_PreviewMouseDown;
            PanelMeses.PreviewMouseUp += PanelMeses_PreviewMouseUp;

            // Desactivamos el boton que avanza, ya que HorizontalScroll se encuentra en la derecha como por
            // defecto. Y también mostrar el mes actual en el centro.
            horizontalScroll = 0;

            // With 3 visible months and items 100 wide, despDer is 200, so the panel shifts right
            // and the current month, at Canvas.Left 0, lands in the last visible slot.
            double despDer = (MesesVisibles - 1) * itemWidth;

            // The animation runs before the property is assigned because the setter may add items
            // and change the button state; swapping them would leave the transform out of step
            // with the value.
            DesplazarEjeHorizontal(HorizontalScroll, HorizontalScroll + despDer);
            HorizontalScroll += despDer;
        }

        private void MonthViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            PanelMeses.PreviewMouseDown -= PanelMeses_PreviewMouseDown;
            PanelMeses.PreviewMouseUp -= PanelMeses_PreviewMouseUp;
        }

        /// <summary>
        /// Determina el eje horizontal actual de los ItemWidth que se muestran debajo del viewer.
        /// </summary>
        private double HorizontalScroll
        {
            get
            {
                return horizontalScroll;
            }
            set
            {
                // The equality check stops a redundant assignment from generating items or
                // touching the button again.
                if (horizontalScroll != value)
                {
                    horizontalScroll = value;

                    // Generamos más ItemWidth de ser necesario.
                    GenerarMonthItemsDinamicamente();

                    // Dependiendo del valor de HorizontalScroll, se habilitará el botón "Avanzar". En sentido contrario ocurre con el botón "Retroceder", que siempre
                    // está habilitado en el viewer.
                    btAvanzar.IsEnabled = horizontalScroll > MaxScroll;
                }
            }
        }

        /// <summary>
        /// Determina el valor máximo de HorizontalScroll, equivalente a la lectura del primer ItemWidth que se muestra dentro de los visibles.
        /// </summary>
        private double MaxScroll
        {
            get
            {
                // Math.Max keeps the limit at 0 when MesesVisibles is 0 or negative; with 3
                // visible months and width 100 the limit is 200.
                return itemWidth * Math.Max((MesesVisibles - 1), 0);
            }
        }

        /// <summary>
        /// Obtiene el mes seleccionado en este componente.
        /// </summary>
        public DateTime MesSeleccionado
        {
            get 
            {
                // DateTime.MinValue is the result when no item is selected or the selected item
                // has no date, and callers must treat it as "no selection".
                DateTime result = DateTime.MinValue;

                foreach (ListBoxItem item in PanelMeses.Children)
                {
                    if (item.IsSelected)
                    {
                        if (item.DataContext == null)
                            break;
                        result = (DateTime)item.DataContext;
                        break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Numero de meses que se mostrarán en el Viewer.
        /// </summary>
        public int MesesVisibles
        {
            get
            {
                return (int)GetValue(MesesVisiblesProperty);
            }
            set
            {
                SetValue(MesesVisiblesProperty, value);
            }
        }

        private static void MesesVisibles_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthViewer viewer = (MonthViewer)d;

            // Only the container width changes here; items already placed keep their Canvas.Left,
            // and MaxScroll follows the new value on its next read.
            int mesesVisibles = (int)e.NewValue;

            // Modificaremos el ancho del viewer. Esto basado en la plantilla del ItemWidth.
            viewer.ViewerPanelMeses.Width = viewer.itemWidth * mesesVisibles;
        }

        /// <summary>
        /// Template del botón avanzar.
        /// </summary>
        public ControlTemplate TemplateAvanzar
        {
            get
            {
                return (ControlTemplate)GetValue(TemplateAvanzarProperty);
            }
            set
            {
                SetValue(TemplateAvanzarProperty, value);
            }
        }

        private static void TemplateAvanzar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthViewer viewer = (MonthViewer)d;

            // The template is assigned directly to the button, so a null value clears the button
            // template as well.
            viewer.btAvanzar.Template = (ControlTemplate)e.NewValue;
        }

        /// <summary>
        /// Template del botón retroceder.
        /// </summary>
        public ControlTemplate TemplateRetroceder
        {
            get
            {
                return (ControlTemplate)GetValue(TemplateRetrocederProperty);
            }
            set
            {
                SetValue(TemplateRetrocederProperty, value);
            }
        }

        private static void TemplateRetroceder_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthViewer viewer = (MonthViewer)d;

            viewer.btRetroceder.Template = (ControlTemplate)e.NewValue;
        }

        /// <summary>
        /// Template de los ItemWidth.
        /// </summary>
        public ControlTemplate ItemTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(ItemTemplateProperty);
            }
            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }

        private static void ItemTemplate_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthViewer viewer = (MonthViewer)d;

            var template = (ControlTemplate)e.NewValue;

            // Every existing item gets the new template, but its Canvas.Left is not recalculated,
            // so a template with a different width leaves the items at their old spacing.
            foreach(ListBoxItem item in viewer.PanelMeses.Children)
                item.Template = (ControlTemplate)e.NewValue;

            // Modificamos y recalculamos las dimensiones del panel y el viewer, en base a la template cargada.
            if(template != null)
            {
                // LoadContent builds a throwaway instance only to read Width and Margin; if Width
                // is not set explicitly it is NaN and itemWidth becomes NaN too.
                FrameworkElement element = template.LoadContent() as FrameworkElement;

                // Item width includes the horizontal margins: Width 80 with margins 10 and 10
                // gives 100.
                viewer.itemWidth = element != null ? element.Width + element.Margin.Left + element.Margin.Right : 0;

                viewer.ViewerPanelMeses.Width = viewer.itemWidth * viewer.MesesVisibles;
                viewer.ViewerPanelMeses.Height = element != null ? element.Height + element.Margin.Top + element.Margin.Bottom : 0;
                // A template without an explicit Height produces NaN, which is replaced with 0
                // before it can be used as the viewer height.
                if (double.IsNaN(viewer.ViewerPanelMeses.Height))
                    viewer.ViewerPanelMeses.Height = 0;
            }
        }

        /// <summary>
        /// Margen del contenedor del botón avanzar.
        /// </summary>
        public Thickness MarginBotonAvanzar
        {
            get
            {
                return (Thickness)GetValue(MarginBotonAvanzarProperty);
            }
            set
            {
                SetValue(MarginBotonAvanzarProperty, value);
            }
        }

        
        private static void MarginBotonAvanzar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthViewer viewer = (MonthViewer)d;

            viewer.PanelBotonAvanzar.Margin = (Thickness)e.NewValue;
        }

        /// <summary>
        /// Margen del contenedor del botón retroceder.
        /// </summary>
        public Thickness MarginBotonRetroceder
        {
            get
            {
                return (Thickness)GetValue(MarginBotonRetrocederProperty);
            }
            set
            {
                SetValue(MarginBotonRetrocederProperty, value);
            }
        }

        private static void MarginBotonRetroceder_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthViewer viewer = (MonthViewer)d;

            viewer.PanelBotonRetroceder.Margin = (Thickness)e.NewValue;
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Crea dinamicamente ItemWidth a medida que vamos desplazando el Viewer hacia la derecha/izquierda.
        /// El criterio seguido para saber cuando generar más Items es de mantener un X% de exceso de CurrentMonth en el eje izquierdo.
        /// </summary>
        private void GenerarMonthItemsDinamicamente()
        {
            // The cast truncates toward zero, so a scroll of -250 with width 100 gives -2 fully
            // hidden months, and any positive scroll gives 0 or more and generates nothing.
            int mesesOcultados = (int)(-HorizontalScroll / itemWidth);

            if(mesesOcultados < 0)
            {
                // Se están ocultando meses por el lado izquierdo.
                DateTime dtMesesOcultados = currentMonth.AddMonths(mesesOcultados);

                // Si existen menos de 2 veces los items visibles ocultos por la izquierda, generamos más items basado en el mínimo actual.
                // Los generamos desde el cuádruple del número de meses visibles para atras.
                if (Math.Abs(GetMonths(minDate, dtMesesOcultados)) < (MesesVisibles * 2))
                {
                    // The new block ends one month before minDate, so no month is duplicated; with
                    // 3 visible months it adds 12 earlier months.
                    GenerarMonthItems(minDate.AddMonths(-MesesVisibles * 4), minDate.AddMonths(-1));
                    // minDate moves only after generation, because GenerarMonthItems needs the old
                    // value to compute the block.
                    minDate = minDate.AddMonths(-MesesVisibles * 4);
                }
            }
        }

        /// <summary>
        /// Genera los ItemWidth y los agregar en el panel.
        /// </summary>
        /// <param name="fromDate">La fecha de inicio.</param>
        /// <param name="toDate">La fecha final.</param>
        private void GenerarMonthItems(DateTime fromDate, DateTime toDate)
        {
            // fromDate and toDate are both inclusive; if fromDate is later than toDate, no item is
            // created.
            for (DateTime dtTemp = fromDate; dtTemp.CompareTo(toDate) <= 0; dtTemp = dtTemp.AddMonths(1))
            {
                ListBoxItem item = new ListBoxItem();
                item.Template = this.ItemTemplate;
                item.DataContext = dtTemp;

                PanelMeses.Children.Add(item);

                // GetMonths never returns a positive value, so every month before the current one
                // sits at a negative x; the current month is at 0.
                Canvas.SetLeft(item, GetMonths(dtTemp, currentMonth) * itemWidth);
                Canvas.SetTop(item, 0);
            }

        }

        /// <summary>
        /// Evento de que el usuario ha pulsado el ratón en algún elemento.
        /// </summary>
        private void PanelMeses_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The capture check ignores a second button press while a drag is already under way.
            if (!PanelMeses.IsMouseCaptured)
            {
                PanelMeses.CaptureMouse();

                // The previous date is cleared first, so a press outside any item does not select
                // a month from an earlier click.
                dateTimeMouseDown = null;

                ListBoxItem item = GetParent(e.OriginalSource as FrameworkElement, typeof(ListBoxItem), true) as ListBoxItem;

                if(item != null)
                {
                    dateTimeMouseDown = item.DataContext as DateTime?;
                }
            }
        }

        /// <summary>
        /// Evento de que el usuario ha liberado el ratón en algún elemento.
        /// </summary>
        private void PanelMeses_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (PanelMeses.IsMouseCaptured)
            {
                PanelMeses.ReleaseMouseCapture();

                // On release the scroll is pushed back to MaxScroll so it cannot stay past the
                // current month; this assigns the property without animating the transform.
                if (HorizontalScroll < MaxScroll)
                    HorizontalScroll = MaxScroll;

                if (dateTimeMouseDown.HasValue)
                {
                    SeleccionarItem(dateTimeMouseDown);
                }

                dateTimeMouseDown = null;
                this.Cursor = Cursors.Hand;
            }
        }

        private void btAvanzar_Click(object sender, RoutedEventArgs e)
        {
            // The step is at least one item even when MesesVisibles is 1 or less.
            double widthDesde = Math.Max(MesesVisibles - 1, 1) * itemWidth;

            // Hacemos una deducción para que siempre le deje el scroll en el limite del itemWidth si es que está entre medio de dos items.
            double ajustaDifference = Math.Abs((((int)(HorizontalScroll / itemWidth) + 1) * itemWidth) - HorizontalScroll);
            // ajustaDifference is the distance up to the next item edge; the added difference is
            // how far the scroll sits past the last edge. With width 100 and scroll 250,
            // widthDesde grows by 50 to land on a multiple of 100.
            widthDesde += Math.Abs(ajustaDifference - itemWidth);

            // Evitamos que se muestren ItemsWidth en el Panel y dejar mas del "espacio en blanco" en el viewer.
            if (HorizontalScroll - widthDesde < MaxScroll)
                widthDesde = HorizontalScroll - MaxScroll;

            RealizarAnimacionAcelerada(HorizontalScroll, HorizontalScroll - widthDesde);
            HorizontalScroll -= widthDesde;
        }

        private void btRetroceder_Click(object sender, RoutedEventArgs e)
        {
            double widthDesde = Math.Max(MesesVisibles - 1, 1) * itemWidth;

            // Hacemos una deducción para que siempre le deje el scroll en el limite del itemWidth si es que está entre medio de dos items.
            double ajustaDifference = Math.Abs((((int)(HorizontalScroll / itemWidth) + 1) * itemWidth) - HorizontalScroll);
            // Backward steps are shortened by the same offset instead, so they also end on an item
            // edge; this direction has no limit because older items are generated as needed.
            widthDesde -= Math.Abs(ajustaDifference - itemWidth);

            RealizarAnimacionAcelerada(HorizontalScroll, HorizontalScroll + widthDesde);
            HorizontalScroll += widthDesde;
        }
        
        /// <summary>
        /// Mueve los meses en el eje horizontal.
        /// </summary>
        private void DesplazarEjeHorizontal(double iniX, double finX)
        {
            TranslateTransform tt = new TranslateTransform();

            // With a duration of 0 the move is immediate, and the acceleration ratios have no
            // visible effect.
            DoubleAnimation daTt = new DoubleAnimation(iniX, finX, TimeSpan.FromMilliseconds(0));
            daTt.AccelerationRatio = 0.3;
            daTt.DecelerationRatio = 0.7;

            // A new transform replaces the previous one, so the animation starts from iniX even if
            // an earlier move had not finished.
            PanelMeses.RenderTransform = tt;
            tt.BeginAnimation(TranslateTransform.XProperty, daTt);
        }

        private int RealizarAnimacionAcelerada(double fromX, double toX)
        {
            TranslateTransform tt = new TranslateTransform();

            double duration = 0;

            ExponentialDoubleAnimation eda = new ExponentialDoubleAnimation();
            eda.From = fromX;
            eda.To = toX;
            eda.Duration = TimeSpan.FromMilliseconds(duration);
            eda.EdgeBehavior = ExponentialDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            eda.Power = 3.5;

            PanelMeses.RenderTransform = tt;
            tt.BeginAnimation(TranslateTransform.XProperty, eda);

            // The return value is only the hash of a newly created transform; it identifies
            // nothing that can be looked up later.
            return tt.GetHashCode();
        }

        /// <summary>
        /// Selecciona el mes en el control.
        /// </summary>
        private void SeleccionarItem(DateTime? dateTime)
        {
            foreach (ListBoxItem item in PanelMeses.Children)
            {
                // A null argument deselects every item, because HasValue is false.
                item.IsSelected = dateTime.HasValue && item.DataContext != null && dateTime.Equals(item.DataContext);
            }

            // Si se ha seleccionado un mes, lanzamos evento notificando al cliente.
            if(dateTime.HasValue)
                SendMonthSelected(dateTime.Value);
        }

        /// <summary>
        /// Deselecciona el mes en el control.
        /// </summary>
        public void DeseleccionarItems()
        {
            SeleccionarItem(null);
        }

        #region GET MONTHS BETWEEN TWO DATES

        // UTILIDADES PARA OBTENER DIFERENCIA ENTRE DOS FECHAS.
        private int GetMonths(DateTime dateTime1, DateTime dateTime2)
        {
            // The result is never positive, whatever the argument order, and it counts whole
            // AddMonths steps, so dates that are not the first of the month round up.
            int months = 0;

            if (dateTime1.CompareTo(dateTime2) != 0)
            {
                DateTime smallDate = dateTime1.CompareTo(dateTime2) < 0 ? dateTime1 : dateTime2;
                DateTime bigDate = dateTime1.CompareTo(dateTime2) > 0 ? dateTime1 : dateTime2;

                while (smallDate.CompareTo(bigDate) < 0)
                {
                    smallDate = smallDate.AddMonths(1);
                    // The counter goes down so the positions of past months come out negative.
                    months--;
                }
            }

            return months;
        }

        #endregion

        #region GET PARENT

        private FrameworkElement GetParent(FrameworkElement startElement, Type type, bool verifyStartElement)
        {
            // When verifyStartElement is true, the start element itself can be the result; a null
            // start element returns null straight away when it is true.
            FrameworkElement result = verifyStartElement ? startElement : VisualTreeHelper.GetParent(startElement) as FrameworkElement;

            if (result != null && !type.IsInstanceOfType(result))
            {
                result = VisualTreeHelper.GetParent(result) as FrameworkElement;

                while (result != null && !type.IsInstanceOfType(result))
                {
                    result = VisualTreeHelper.GetParent(result) as FrameworkElement;
                }
            }

            return result;
        }

        #endregion

        #endregion

        #region PUBLIC EVENTS

        public event EventHandler<MonthSelectedEventArgs> MonthSelected;
        /// <summary>
        /// Notifica de que hemos pulsado el botón y se ha seleccionado un mes.
        /// El método le envía al cliente MonthSelected con el datetime del mes.
        /// </summary>
        /// <param name="dateTime">El dateTime del mes seleccionado</param>
        private void SendMonthSelected(DateTime dateTime)
        {
            if (MonthSelected != null)
            {
                MonthSelected(this, new MonthSelectedEventArgs(dateTime));
            }
        }

        #endregion

        #region VARIABLES PRIVADAS

        /// <summary>
        /// Es el ancho del ItemWidth. Se carga por defecto de la configuración de la plantilla entregada.
        /// </summary>
        private double itemWidth = 0;

        /// <summary>
        /// Mes del elemento sobre el que se ha pulsado el ratón.
        /// </summary>
        private DateTime? dateTimeMouseDown = null;

        /// <summary>
        /// Fecha del mes actual.
        /// El mes actual se establecerá al costado izquierdo del primer mes visible.
        /// Este no cambiará su mes actual con las operacion que se ejecuten en el control.
        /// </summary>
        private DateTime currentMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

        /// <summary>
        /// Mes mínimo cargado en el sistema. Y que no se puede llegar a el desplazamiento del viewer.
        /// </summary>
        private DateTime minDate;

        /// <summary>
        /// Posición del eje horizontal X en el que se encontrará el Viewer.
        /// </summary>
        private double horizontalScroll;

        #endregion
    }
}
