using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    public delegate void ExternalDragDropEventHandler(object sender, ExternalDragDropEventArgs e);

    /// <summary>
    /// Elemento de un PanelDragDrop (Origen) soltado sobre un elemento de otro (Destino).
    /// </summary>
    public class ExternalDragDropEventArgs : EventArgs
    {
        public ExternalDragDropEventArgs(object origen, object destino)
        {
            Origen = origen;
            Destino = destino;
        }

        public object Origen { get; private set; }
        public object Destino { get; private set; }
    }

    /// <summary>
    /// Rejilla paginada por líneas de los registros de un IVirtualSource que se ordenan arrastrando.
    /// </summary>
    public interface IPanelDragDrop : INotifyPropertyChanged
    {
        IVirtualSource ItemsSource { get; set; }
        Size ItemSize { get; set; }
        int NumeroFilasPagina { get; set; }
        double DurationAnimationDragDrop { get; set; }
        StyleSelector ItemStyleSelector { get; set; }
        Size SizeViewer { get; }
        int CurrentLinea { get; }
        int TotalLineas { get; }
        int TotalPaginas { get; }
        int ItemsVerticales { get; }
        int ItemsHorizontales { get; }

        void AvanzarLinea();
        void RetrocederLinea();
        void IrLinea(int linea);
        void ScrollIntoView(object item);
        void RefreshItemStyle();
        void RefreshItemStyle(object item);
        void CancelarDragDrop();

        event ItemsPositionChangedEventHandler OnItemsPositionChanged;
        event ItemSelectedEventHandler ItemSeleccionado;
        event ExternalDragDropEventHandler OnDragDrop;
    }

    /// <summary>
    /// Muestra los registros de ItemsSource en una rejilla de ItemSize, tantos por línea como caben
    /// a lo ancho y tantas líneas como caben a lo alto, desde CurrentLinea. Pulsar un elemento avisa
    /// con ItemSeleccionado; arrastrarlo a otra casilla lo cambia de posición (OnItemsPositionChanged,
    /// primero el elemento movido y después los desplazados) y soltarlo sobre un elemento de otro
    /// PanelDragDrop avisa a ese panel con OnDragDrop.
    /// </summary>
    public class PanelDragDrop : Canvas, IPanelDragDrop
    {
        private const double UMBRAL_ARRASTRE = 10;

        private readonly List<ContentControl> casillas = new List<ContentControl>();
        private IVirtualSource itemsSource;
        private Size itemSize = new Size(90, 90);
        private int numeroFilasPagina = 1;
        private int currentLinea;
        private int totalLineas;
        private int itemsHorizontales;
        private int itemsVerticales;
        private long idPeticion;
        private Style itemStyle;
        private Style itemEmptyStyle;
        private StyleSelector itemStyleSelector;

        private ContentControl casillaPulsada;
        private Point puntoPulsado;
        private ContentControl fantasma;

        public PanelDragDrop()
        {
            Background = Brushes.Transparent;
            ClipToBounds = true;
            AllowDrag = true;
            DurationAnimationDragDrop = 200;
            SizeChanged += (sender, e) => Redimensionar();
        }

        #region Propiedades

        public IVirtualSource ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource != null)
                {
                    itemsSource.BloqueDatosLoaded -= ItemsSource_BloqueDatosLoaded;
                    itemsSource.SourceChanged -= ItemsSource_SourceChanged;
                }
                itemsSource = value;
                if (itemsSource != null)
                {
                    itemsSource.BloqueDatosLoaded += ItemsSource_BloqueDatosLoaded;
                    itemsSource.SourceChanged += ItemsSource_SourceChanged;
                }
                currentLinea = 0;
                Recargar();
            }
        }

        public Size ItemSize
        {
            get { return itemSize; }
            set { itemSize = value; SendPropertyChanged("ItemSize"); Redimensionar(); }
        }

        public int NumeroFilasPagina
        {
            get { return numeroFilasPagina; }
            set { numeroFilasPagina = Math.Max(1, value); SendPropertyChanged("NumeroFilasPagina"); SendPropertyChanged("TotalPaginas"); }
        }

        public bool AllowDrag { get; set; }

        /// <summary>
        /// Milisegundos que tarda el elemento arrastrado en desvanecerse al soltarlo.
        /// </summary>
        public double DurationAnimationDragDrop { get; set; }

        public StyleSelector ItemStyleSelector
        {
            get { return itemStyleSelector; }
            set { itemStyleSelector = value; RefreshItemStyle(); }
        }

        public Style ItemStyle
        {
            get { return itemStyle; }
            set { itemStyle = value; RefreshItemStyle(); }
        }

        public Style ItemEmptyStyle
        {
            get { return itemEmptyStyle; }
            set { itemEmptyStyle = value; RefreshItemStyle(); }
        }

        public Size SizeViewer
        {
            get { return new Size(itemsHorizontales * itemSize.Width, itemsVerticales * itemSize.Height); }
        }

        public int CurrentLinea
        {
            get { return currentLinea; }
        }

        public int TotalLineas
        {
            get { return totalLineas; }
        }

        public int TotalPaginas
        {
            get { return (totalLineas + numeroFilasPagina - 1) / numeroFilasPagina; }
        }

        public int ItemsVerticales
        {
            get { return itemsVerticales; }
        }

        public int ItemsHorizontales
        {
            get { return itemsHorizontales; }
        }

        #endregion

        #region Navegación

        public void AvanzarLinea()
        {
            IrLinea(currentLinea + 1);
        }

        public void RetrocederLinea()
        {
            IrLinea(currentLinea - 1);
        }

        /// <summary>
        /// Muestra desde la línea indicada, sin pasar de la última que deja la rejilla llena.
        /// </summary>
        public void IrLinea(int linea)
        {
            linea = Math.Max(0, Math.Min(linea, totalLineas - itemsVerticales));
            if (linea != currentLinea)
            {
                currentLinea = linea;
                SendPropertyChanged("CurrentLinea");
            }
            PedirBloque();
        }

        public void ScrollIntoView(object item)
        {
            if (itemsSource == null || itemsHorizontales == 0)
                return;
            int registro = itemsSource.GetNumeroRegistro(item);
            if (registro < 0)
                return;
            int linea = registro / itemsHorizontales;
            if (linea < currentLinea)
                IrLinea(linea);
            else if (linea >= currentLinea + itemsVerticales)
                IrLinea(linea - itemsVerticales + 1);
        }

        #endregion

        #region Estilos

        public void RefreshItemStyle()
        {
            foreach (ContentControl casilla in casillas)
                AplicarEstilo(casilla);
        }

        public void RefreshItemStyle(object item)
        {
            foreach (ContentControl casilla in casillas)
            {
                if (casilla.DataContext == item)
                    AplicarEstilo(casilla);
            }
        }

        private void AplicarEstilo(ContentControl casilla)
        {
            Style estilo;
            if (casilla.DataContext == null)
                estilo = itemEmptyStyle;
            else
                estilo = itemStyleSelector != null ? itemStyleSelector.SelectStyle(casilla.DataContext, casilla) : itemStyle;
            // Volver a asignar el mismo estilo no repinta el elemento
            casilla.Style = null;
            casilla.Style = estilo;
        }

        #endregion

        #region Carga de datos

        private void Redimensionar()
        {
            int horizontales = itemSize.Width > 0 ? Math.Max(1, (int)(ActualWidth / itemSize.Width)) : 1;
            int verticales = itemSize.Height > 0 ? Math.Max(1, (int)(ActualHeight / itemSize.Height)) : 1;
            if (horizontales != itemsHorizontales || verticales != itemsVerticales)
            {
                itemsHorizontales = horizontales;
                itemsVerticales = verticales;
                SendPropertyChanged("ItemsHorizontales");
                SendPropertyChanged("ItemsVerticales");
            }
            SendPropertyChanged("SizeViewer");

            Children.Clear();
            casillas.Clear();
            for (int i = 0; i < itemsHorizontales * itemsVerticales; i++)
            {
                ContentControl casilla = new ContentControl { Width = itemSize.Width, Height = itemSize.Height };
                SetLeft(casilla, (i % itemsHorizontales) * itemSize.Width);
                SetTop(casilla, (i / itemsHorizontales) * itemSize.Height);
                casillas.Add(casilla);
                Children.Add(casilla);
            }
            Recargar();
        }

        private void Recargar()
        {
            int registros = itemsSource != null ? itemsSource.NumeroTotalRegistros : 0;
            int lineas = itemsHorizontales > 0 ? (registros + itemsHorizontales - 1) / itemsHorizontales : 0;
            if (lineas != totalLineas)
            {
                totalLineas = lineas;
                SendPropertyChanged("TotalLineas");
                SendPropertyChanged("TotalPaginas");
            }
            IrLinea(currentLinea);
        }

        private void PedirBloque()
        {
            idPeticion++;
            if (itemsSource == null || casillas.Count == 0)
            {
                AsignarDatos(new List<object>());
                return;
            }
            int primero = currentLinea * itemsHorizontales;
            int ultimo = Math.Min(primero + casillas.Count, itemsSource.NumeroTotalRegistros);
            itemsSource.GetBloqueDatos(primero, ultimo, idPeticion);
        }

        private void ItemsSource_BloqueDatosLoaded(object sender, BloqueDatosLoadedEventArgs e)
        {
            // Solo vale la respuesta a la última petición; las anteriores son de otra línea
            if (e.IdPeticion == idPeticion)
                Dispatcher.BeginInvoke(new Action(() => AsignarDatos(e.BloqueDatos)));
        }

        private void ItemsSource_SourceChanged(object sender, DRADEVO.Base.SourceChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Recargar));
        }

        private void AsignarDatos(List<object> datos)
        {
            for (int i = 0; i < casillas.Count; i++)
            {
                object dato = datos != null && i < datos.Count ? datos[i] : null;
                casillas[i].DataContext = dato;
                casillas[i].Content = dato;
                AplicarEstilo(casillas[i]);
            }
        }

        #endregion

        #region Arrastre

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            casillaPulsada = GetCasilla(e.OriginalSource as DependencyObject);
            puntoPulsado = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (casillaPulsada == null || casillaPulsada.DataContext == null || !AllowDrag || e.LeftButton != MouseButtonState.Pressed)
                return;

            Point punto = e.GetPosition(this);
            if (fantasma == null && (Math.Abs(punto.X - puntoPulsado.X) > UMBRAL_ARRASTRE || Math.Abs(punto.Y - puntoPulsado.Y) > UMBRAL_ARRASTRE))
            {
                fantasma = new ContentControl { Width = itemSize.Width, Height = itemSize.Height, Style = casillaPulsada.Style, Content = casillaPulsada.DataContext, DataContext = casillaPulsada.DataContext, Opacity = 0.6, IsHitTestVisible = false };
                SetZIndex(fantasma, int.MaxValue);
                Children.Add(fantasma);
                CaptureMouse();
            }
            if (fantasma != null)
            {
                SetLeft(fantasma, punto.X - itemSize.Width / 2);
                SetTop(fantasma, punto.Y - itemSize.Height / 2);
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            ContentControl origen = casillaPulsada;
            casillaPulsada = null;
            if (origen == null)
                return;

            if (fantasma == null)
            {
                // Como en VirtualViewer, el elemento pulsado pasa a ser el actual del origen
                if (origen.DataContext != null)
                    itemsSource.Current = origen.DataContext;
                if (origen.DataContext != null && ItemSeleccionado != null)
                    ItemSeleccionado(this, new ItemSelectedEventArgs(origen.DataContext, e.GetPosition(this), GetNombrePanel(e.OriginalSource as FrameworkElement)));
                return;
            }

            object dato = origen.DataContext;
            TerminarArrastre();
            Point punto = e.GetPosition(this);
            if (new Rect(RenderSize).Contains(punto))
                MoverElemento(dato, punto);
            else
                SoltarEnOtroPanel(dato, e);
        }

        public void CancelarDragDrop()
        {
            casillaPulsada = null;
            if (fantasma != null)
                TerminarArrastre();
        }

        private void TerminarArrastre()
        {
            ContentControl soltado = fantasma;
            fantasma = null;
            ReleaseMouseCapture();
            DoubleAnimation desvanecer = new DoubleAnimation(0, TimeSpan.FromMilliseconds(DurationAnimationDragDrop));
            desvanecer.Completed += (sender, e) => Children.Remove(soltado);
            soltado.BeginAnimation(OpacityProperty, desvanecer);
        }

        /// <summary>
        /// Lleva el registro a la casilla del punto y avisa de las posiciones que cambian: la del
        /// elemento movido y la de cada elemento que se desplaza una posición para dejarle sitio.
        /// Las posiciones son las líneas de la rejilla. Cada elemento IPosicionable toma la Posicion
        /// del que ocupaba su nueva casilla, así el origen ordena como la rejilla y guardarlo guarda
        /// el orden.
        /// </summary>
        private void MoverElemento(object dato, Point punto)
        {
            int columna = Math.Min(itemsHorizontales - 1, (int)(punto.X / itemSize.Width));
            int fila = Math.Min(itemsVerticales - 1, (int)(punto.Y / itemSize.Height));
            int primero = currentLinea * itemsHorizontales;
            int nuevaPosicion = Math.Min(primero + fila * itemsHorizontales + columna, itemsSource.NumeroTotalRegistros - 1);
            int indice = casillas.FindIndex(c => c.DataContext == dato);
            int antiguaPosicion = primero + indice;
            if (indice < 0 || nuevaPosicion == antiguaPosicion)
                return;

            List<ItemPositionChanged> cambios = new List<ItemPositionChanged>();
            cambios.Add(new ItemPositionChanged { Item = dato, OldPosition = antiguaPosicion, NewPosition = nuevaPosicion });
            int paso = nuevaPosicion > antiguaPosicion ? -1 : 1;
            for (int i = 0; i < casillas.Count; i++)
            {
                int posicion = primero + i;
                if (casillas[i].DataContext != null && i != indice && posicion >= Math.Min(antiguaPosicion, nuevaPosicion) && posicion <= Math.Max(antiguaPosicion, nuevaPosicion))
                    cambios.Add(new ItemPositionChanged { Item = casillas[i].DataContext, OldPosition = posicion, NewPosition = posicion + paso });
            }

            Dictionary<int, int> posiciones = new Dictionary<int, int>();
            foreach (ItemPositionChanged cambio in cambios)
                if (cambio.Item is IPosicionable)
                    posiciones[cambio.OldPosition] = ((IPosicionable)cambio.Item).Posicion;
            foreach (ItemPositionChanged cambio in cambios)
                if (cambio.Item is IPosicionable && posiciones.ContainsKey(cambio.NewPosition))
                    ((IPosicionable)cambio.Item).Posicion = posiciones[cambio.NewPosition];

            if (OnItemsPositionChanged != null)
                OnItemsPositionChanged(this, new ItemsPositionChangedEventArgs(cambios));
            PedirBloque();
        }

        private void SoltarEnOtroPanel(object dato, MouseButtonEventArgs e)
        {
            Visual raiz = this;
            while (VisualTreeHelper.GetParent(raiz) is Visual)
                raiz = (Visual)VisualTreeHelper.GetParent(raiz);
            UIElement raizElemento = raiz as UIElement;
            if (raizElemento == null)
                return;

            HitTestResult resultado = VisualTreeHelper.HitTest(raiz, e.GetPosition(raizElemento));
            DependencyObject elemento = resultado != null ? resultado.VisualHit : null;
            ContentControl destino = null;
            while (elemento != null && !(elemento is PanelDragDrop))
            {
                if (destino == null && elemento is ContentControl && VisualTreeHelper.GetParent(elemento) is PanelDragDrop)
                    destino = (ContentControl)elemento;
                elemento = VisualTreeHelper.GetParent(elemento);
            }
            PanelDragDrop panelDestino = elemento as PanelDragDrop;
            if (panelDestino != null && panelDestino != this && destino != null && destino.DataContext != null && panelDestino.OnDragDrop != null)
                panelDestino.OnDragDrop(panelDestino, new ExternalDragDropEventArgs(dato, destino.DataContext));
        }

        private ContentControl GetCasilla(DependencyObject elemento)
        {
            while (elemento != null && elemento != this)
            {
                if (elemento is ContentControl && casillas.Contains((ContentControl)elemento))
                    return (ContentControl)elemento;
                elemento = VisualTreeHelper.GetParent(elemento);
            }
            return null;
        }

        private static string GetNombrePanel(FrameworkElement source)
        {
            FrameworkElement panel = source != null ? HelperView.GetParent(source, typeof(Panel), true) : null;
            while (panel != null && string.IsNullOrEmpty(panel.Name))
                panel = HelperView.GetParent(panel, typeof(Panel), false);
            return panel != null ? panel.Name : "";
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        public event ItemsPositionChangedEventHandler OnItemsPositionChanged;
        public event ItemSelectedEventHandler ItemSeleccionado;
        public event ExternalDragDropEventHandler OnDragDrop;

        private void SendPropertyChanged(string propiedad)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propiedad));
        }
    }
}
