#pragma warning disable 1591

namespace DRADEVO.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using DRADEVO.Base;
    using DRADEVO.Controls;
    using DRADEVO.Entities;
    using DRADEVO.Model;
    using DRADEVO.Recursos;

    /// <summary>
    /// Lógica de interacción para RegionBusquedaArticulo.xaml
    /// </summary>
    public partial class RegionBusquedaArticulo : IRegionBusquedaArticulo
    {
        private const int INTERVALO_MINIMO_BUSQUEDA = 300;   // Milisegundos. 
        private BusquedaArticuloPorDescripcion busquedaDescripcion;
        private BusquedaArticuloPorReferencia busquedaReferencia;
        private ResultBusquedaArticulo resultPorCodigo;
        private ResultBusquedaArticulo resultPorPLU;
        private ResultBusquedaArticulo resultPorCodigoBarras;
        private string ultimoFiltroAplicado = "";
        private int? idSeccion = null;
        private bool isArticuloPorDescripcionEncontrado;
        private bool canCreateArticulo;
        private bool isIntroPulsado;                       // Indica si se ha pulsado la tecla intro
        private bool isBusquedaDescripcionFinalizada;      // Indica si la búsqueda por descripción ha terminado
        private bool isBusquedaReferenciaFinalizada;       // Indica si la búsqueda por por PLU, código y cóidgo de barra ha terminado
        private DispatcherTimer timer;

        /// <summary>
        /// Constructor de clase
        /// </summary>
        public RegionBusquedaArticulo()
        {
            this.InitializeComponent();

            // Traducimos textos
            tbBusqueda.Text = Strings.Get("sEntreAquiSuBusqueda");
            labelPorCodigo.Text = Strings.Get("sPorCodigoArticulo");
            labelPorPLU.Text = Strings.Get("sPorPLU");
            labelPorCodigoBarras.Text = Strings.Get("sPorCodigoBarras");
            labelPorDescripcion.Text = Strings.Get("sPorDescripcion");
            btNuevoArticulo.Content= Strings.Get("sNuevoArticulo");

            this.teclado.OnTeclaPulsada += new EventHandler<TeclaPulsadaEventArgs>(teclado_OnTeclaPulsada);

            // El timer comprueba cada 300 milisegundos cuando se introduce algo en el cuadro de entrada. Las búsquedas
            // se realizan 300 milisegundos después de la última modificación del cuadro de entrada. Se utiliza este 
            // interválo para no saturar de peticiones la entrada de datos del usuario más rápida
            this.timer = new DispatcherTimer();
            this.timer.Interval = new TimeSpan(0,0,0,0,INTERVALO_MINIMO_BUSQUEDA);
            this.timer.Tick += new EventHandler(timer_Tick);

            this.busquedaDescripcion = new BusquedaArticuloPorDescripcion();
            this.busquedaDescripcion.OnBusquedaFinalizada += new BusquedaDescripcionFinalizadaEventHandler(busquedaDescripcion_OnBusquedaFinalizada);

            this.busquedaReferencia = new BusquedaArticuloPorReferencia();
            this.busquedaReferencia.OnBusquedaFinalizada += new BusquedaArticuloFinalizadaEventHandler(busquedaReferencia_OnBusquedaFinalizada);

            this.BarraTitulo.Titulo = Strings.Get("sBuscarArticulo");
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            this.tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            this.tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);
            this.Loaded += new RoutedEventHandler(RegionBusquedaArticulo_Loaded);

            // Tipo de datos para pintar los resultados de la búsqueda
            resultPorCodigo = new ResultBusquedaArticulo {IsArticuloEncontrado = false};
            // These three objects stay bound for the control's lifetime. Results are copied into
            // them with Assign rather than replaced, so the panel bindings remain valid.
            this.panelPorCodigo.DataContext = resultPorCodigo;
            resultPorPLU = new ResultBusquedaArticulo { IsArticuloEncontrado = false };
            this.panelPorPLU.DataContext = resultPorPLU;
            // IsArticuloEncontrado starts false, so Refresh hides all three panels and their
            // labels until a search fills them.
            resultPorCodigoBarras = new ResultBusquedaArticulo { IsArticuloEncontrado = false };
            this.panelPorCodigoBarras.DataContext = resultPorCodigoBarras;

            // Seleccionamos el artículo al elegir un elemento de la lista
            this.ListBox.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelelected);

            // Cuando se hace click sobre un panel de los resultados por código, PLU y 
            // código de barras seleccionamos el artículo
            panelPorCodigo.MouseUp += new MouseButtonEventHandler(panelPorCodigo_MouseUp);
            panelPorCodigoBarras.MouseUp += new MouseButtonEventHandler(panelPorCodigoBarras_MouseUp);
            panelPorPLU.MouseUp += new MouseButtonEventHandler(panelPorPLU_MouseUp);
        }


        /// <summary>
	    /// Se lanza cuando la ventana se ha cargado
	    /// </summary>
	    /// <param name="sender">Referencia al objeto que lanzó el evento</param>
	    /// <param name="e">Parametros del evento lanzado</param>
	    void RegionBusquedaArticulo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The region is reset on every load, so reopening it starts with empty input and
                // no old results.
                this.Clear();
                HelperView.SetFocus(this.tbEntrada);

                IDataServiceSistema data = Container.Instance.Get<IDataServiceSistema>();
                Terminal terminal = data.GetTerminal();

                // With no terminal, idSeccion remains null.
                if (terminal != null)
                {
                    this.idSeccion = terminal.IdSeccion;
                }
            }
            catch (Exception ex)
            {
                IViewManager view = Container.Instance.Get<IViewManager>();
                view.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        #region Eventos de la ventana

        /// <summary>
        /// Se dispara cuando se pulsa el botón X de cierre del dialogo de búsqueda
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Propiedades y métodos públicos

        /// <summary>
        /// Indica si permitimos creará nuevo artículos
        /// </summary>
        public bool CanCreateArticulo
        {
            get { return this.canCreateArticulo; }
            set
            {
                canCreateArticulo = value;
                // Collapsed, not Hidden, so the button takes no space when creation is not
                // allowed.
                this.btNuevoArticulo.Visibility = (value) 
                                            ? Visibility.Visible 
                                            : Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Limpiamos los controles
        /// </summary>
        public void Clear()
        {
            // Stopping the timer prevents a pending tick from searching the text that is about to
            // be erased.
            if (this.timer.IsEnabled)
            {
                timer.Stop();
            }

            this.isIntroPulsado = false;
            this.isBusquedaReferenciaFinalizada = false;
            this.isBusquedaDescripcionFinalizada = false;
            // Forgetting the last filter makes the next search run even if the user types the same
            // text again.
            this.ultimoFiltroAplicado = "";
            this.tbEntrada.UnMaskedText = "";

            this.resultPorCodigo.IsArticuloEncontrado = false;
            this.resultPorPLU.IsArticuloEncontrado = false;
            this.resultPorCodigoBarras.IsArticuloEncontrado = false;
            this.isArticuloPorDescripcionEncontrado = false;
            this.labelPorDescripcion.Visibility = Visibility.Collapsed;

            this.ListBox.ItemsSource = null;

            this.Refresh();

            // Le pedimos al control de teclado que limpie el buffer
            IControlTeclado controlTeclado = Container.Instance.Get<IControlTeclado>();
            if (controlTeclado != null)
            {
                controlTeclado.ClearBuffer();
            }
        }


        #endregion

        #region Eventos
        void teclado_OnTeclaPulsada(object sender, TeclaPulsadaEventArgs e)
        {
            switch (e.Key)
            {
                // The keypad clear key empties the input. The resulting text change goes through
                // the normal timer path, which then clears the results.
                case Key.Clear:
                    this.tbEntrada.UnMaskedText = "";
                    HelperView.SetFocus(this.tbEntrada);
                    break;            
            }
        }

        private void ListBox_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // Items that are not ArticuloDescripcion are ignored.
            ArticuloDescripcion articuloDescripción = e.Value as ArticuloDescripcion;
            if (articuloDescripción != null)
            {
                this.SendArticuloSeleccionado(articuloDescripción.IdArticulo,
                                              articuloDescripción.Descripcion);
            }

        }
        /// <summary>
        /// Clicking a panel selects its article only when that panel currently holds a found
        /// result.
        /// </summary>
        void panelPorCodigo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.resultPorCodigo.IsArticuloEncontrado)
            {
                this.SendArticuloSeleccionado(resultPorCodigo.IdArticulo, resultPorCodigo.Descripcion);
            }
        }

        void panelPorPLU_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.resultPorPLU.IsArticuloEncontrado)
            {
                this.SendArticuloSeleccionado(resultPorPLU.IdArticulo, resultPorPLU.Descripcion);
            }
        }

        void panelPorCodigoBarras_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.resultPorCodigoBarras.IsArticuloEncontrado)
            {
                this.SendArticuloSeleccionado(resultPorCodigoBarras.IdArticulo, resultPorCodigoBarras.Descripcion);
            }
        }
        #endregion


        #region Gestión del campo de entrada

        /// <summary>
        /// Se ejecuta al cambiar el texto del cuadro de búsqueda
        /// </summary>
        void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit cancels a pending Enter, so results of the new text are not auto-selected
            // unless Enter is pressed again.
            this.isIntroPulsado = false;

            if (this.timer.IsEnabled)
            {
                timer.Stop();
            }

            // Lanzamos el timer de milisegundos
            this.timer.Start();
        }

        /// <summary>
        /// Se lanza al pasar el temporizador de milisegundos
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            // DispatcherTimer keeps ticking until stopped. Stopping it here makes each pause in
            // typing launch exactly one search.
            if (this.timer.IsEnabled)
            {
                this.timer.Stop();
            }

            // Lanzamos la búsqueda después de dejar de pulsar la entrada de datos del usuario
            this.RealizarBusqueda(tbEntrada.Text);
        }

        /// <summary>
        /// Se ejecuta al salir de la caja de texto mediante el teclado del dialogo
        /// </summary>
        void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (this.timer.IsEnabled)
            {
                this.timer.Stop();
            }

            // Si el filtro no se ha modificado aplicamos la busqueda ya de inmediato ya
            // que se ha pulsado el botón de intro de forma adelantada
            if (ultimoFiltroAplicado == tbEntrada.Text)
            {
                // Si se encontró el artículo al que se hizo click cerramos y salimos del buscador
                if ( isBusquedaDescripcionFinalizada && isBusquedaReferenciaFinalizada)
                {
                    this.SeleccionarArticuloMasCoincidente();
                }
                else
                {
                    // Enter was pressed after the timer had already launched this same filter but
                    // before its results arrived. The selection is deferred to the completion
                    // handlers by leaving the flag set.
                    this.isIntroPulsado = true;
                }
            }
            else
            {
                // Si se pulsa la caja de entrada y no se cumple el tiempo mínimo de espera forzamos
                // un lanzamiento de la búsqueda y seleccionamos el artículo siempre que sea una búsqueda
                // por código de barras o código de artículo
                this.isIntroPulsado = true;
                this.RealizarBusqueda(tbEntrada.Text);

            }       
        }

        #endregion

        #region Busquedas
        /// <summary>
        /// Realiza la búsqueda en la BBDD por descripción, código de artículo
        /// código PLU o código de barras en función del filtro escrito en el textbox 
        /// </summary>
        private void RealizarBusqueda(string filtro)
        {
            // Evitamos lanzar la búsqueda si el filtro es el que estaba ya aplicado
            if (filtro == this.ultimoFiltroAplicado)
            {
                return;
            }

            // Guardamos el último filtro aplicado
            this.ultimoFiltroAplicado = filtro;
        
            // Si se ha entrado texto buscamos, si no limpiamos los datos aplicados en caso
            // de que los hubiera
            if (!string.IsNullOrEmpty(this.tbEntrada.Text))
            {
                // The completion flags are reset before both searches start. Otherwise an Enter
                // could select using flags left over from the previous query.
                this.isBusquedaDescripcionFinalizada = false;
                this.isBusquedaReferenciaFinalizada = false;

                // Realizamos las busquedas
                this.busquedaDescripcion.Buscar(this.tbEntrada.Text);
                if (this.idSeccion.HasValue)
                {
                    this.busquedaReferencia.Buscar(this.tbEntrada.Text, this.idSeccion.Value);
                }
                else
                {
                    this.isBusquedaReferenciaFinalizada = true;
                }
            }
            else
            {
                // With empty input, every result and pending Enter is dropped so nothing stale can
                // be selected.
                this.isIntroPulsado = false;
                this.isBusquedaDescripcionFinalizada = false;
                this.isBusquedaReferenciaFinalizada = false;

                this.resultPorCodigo.IsArticuloEncontrado = false;
                this.resultPorCodigoBarras.IsArticuloEncontrado = false;
                this.resultPorPLU.IsArticuloEncontrado = false;
                this.isArticuloPorDescripcionEncontrado = false;

                this.ListBox.ItemsSource = null;
                this.labelPorDescripcion.Visibility = Visibility.Collapsed;

                this.Refresh();
            }
        }

        /// <summary>
        /// Resultado de la búsqueda por descripciones
        /// </summary>
        void busquedaDescripcion_OnBusquedaFinalizada(object sender, BusquedaDescripcionFinalizadaEventArgs e)
        {
            this.isBusquedaDescripcionFinalizada = true;

            this.ListBox.ItemsSource = e.Result.Descripciones;
            // An empty description result collapses the description heading, and a later Enter can
            // then only pick code, PLU or barcode results.
            this.isArticuloPorDescripcionEncontrado = e.Result.Descripciones.Count > 0;
        
            this.labelPorDescripcion.Visibility = (this.isArticuloPorDescripcionEncontrado) 
                                                    ? Visibility.Visible 
                                                    : Visibility.Collapsed;

            // Only the handler of whichever search finishes last triggers the selection. Enter
            // must be pending and both flags must be set, so selection never runs on partial
            // results and runs only once per Enter.
            if (this.isIntroPulsado && this.isBusquedaReferenciaFinalizada && this.isBusquedaDescripcionFinalizada)
            {
                this.SeleccionarArticuloMasCoincidente();
            }
        }


        /// <summary>
        /// Resultado de la búsqueda por PLU, Referencia, Código de barras
        /// </summary>
        void busquedaReferencia_OnBusquedaFinalizada(object sender, BusquedaArticuloFinalizadaEventArgs e)
        {
            // The reference search raises this event more than once per query, once per result
            // type. The flag only becomes true on the event marked as the last one, so a pending
            // Enter waits for the code, PLU and barcode results together.
            this.isBusquedaReferenciaFinalizada = e.IsUltimaBusqueda;

            // Mostramos el resultado de los datos encontrados si hay alguno
            if (e.Result != null)
            {
                ResultBusquedaArticulo resultado = e.Result;
                switch (resultado.TipoBusqueda)
                {
                    case (TipoBusquedaArticulo.PorCodigo):
                        this.resultPorCodigo.Assign(resultado);
                        break;

                    case (TipoBusquedaArticulo.PorPLU):
                        this.resultPorPLU.Assign(resultado);
                        break;

                    case (TipoBusquedaArticulo.PorCodigoBarras):
                        this.resultPorCodigoBarras.Assign(resultado);
                        break;

                }
                this.Refresh();
            }

            // Same three-part check as in the description handler. Whichever of the two searches
            // completes second performs the deferred selection for a pending Enter.
            if (this.isIntroPulsado && this.isBusquedaReferenciaFinalizada && this.isBusquedaDescripcionFinalizada)
            {
                this.SeleccionarArticuloMasCoincidente();
            }
        }


        /// <summary>
        /// Refresca las coordenadas y posiciones de los controles en función de la disponibilidad 
        /// de datos que tienen que mostrar
        /// </summary>
        private void Refresh()
        {
            // Mostramos u ocultamos el panel de código devuelto
            this.panelPorCodigo.Visibility = (this.resultPorCodigo.IsArticuloEncontrado)
                                                ? Visibility.Visible
                                                : Visibility.Collapsed;
            // Each label always shares its panel's visibility, so a heading is never shown without
            // a result.
            this.labelPorCodigo.Visibility = this.panelPorCodigo.Visibility;

            // Mostramos u ocultamos el panel de resultado por código PLU
            this.panelPorPLU.Visibility = (this.resultPorPLU.IsArticuloEncontrado)
                                                ? Visibility.Visible
                                                : Visibility.Collapsed;
            this.labelPorPLU.Visibility = this.panelPorPLU.Visibility;

            // Mostramos u ocultamos el panel de código de barras
            this.panelPorCodigoBarras.Visibility = (this.resultPorCodigoBarras.IsArticuloEncontrado)
                                                    ? Visibility.Visible
                                                    : Visibility.Collapsed;
            this.labelPorCodigoBarras.Visibility = this.panelPorCodigoBarras.Visibility;

            // Reducimos el tamaño del  visor en función 
            int numNotificaciones = ((this.resultPorCodigo.IsArticuloEncontrado) ? 1 : 0)
                                     + ((this.resultPorPLU.IsArticuloEncontrado) ? 1 : 0)
                                     + ((this.resultPorCodigoBarras.IsArticuloEncontrado) ? 1 : 0);

            switch(numNotificaciones)
            {
                case 0:
                    this.ListBox.Height = 470;
                    break;

               case 1:
                    this.ListBox.Height = 385;
                    break;
               
               case 2:
                    this.ListBox.Height = 350;
                    break;

               case 3:
                    this.ListBox.Height = 280;
                    break;
            }       
        }

        /// <summary>
        /// Busca la información del artículo más coincidente en fucnión de los resultados obtenidos
        /// y selecciona el artículo
        /// </summary>
        private void SeleccionarArticuloMasCoincidente()
        {
            string referenciaIntroducida = this.tbEntrada.UnMaskedText;
 
            // Si ha coincidido la referencia intruducida con un código de artículo, código PLU 
            //  o código de barras tiene preferencia qien arroje que la referencia es igual al entrada
            if (resultPorCodigo.IsArticuloEncontrado && resultPorCodigo.Referencia == referenciaIntroducida)
            {
                this.SendArticuloSeleccionado(resultPorCodigo.IdArticulo, resultPorCodigo.Descripcion);
                return;
            }
            if (resultPorPLU.IsArticuloEncontrado && resultPorPLU.Referencia == referenciaIntroducida)
            {
                this.SendArticuloSeleccionado(resultPorPLU.IdArticulo, resultPorPLU.Descripcion);
                return;
            }
            if (resultPorCodigoBarras.IsArticuloEncontrado && resultPorCodigoBarras.Referencia == referenciaIntroducida)
            {
                this.SendArticuloSeleccionado(resultPorCodigoBarras.IdArticulo, resultPorCodigoBarras.Descripcion);
                return;
            }

            // Without an exact match, a single source with results is selected directly. This
            // block and the three branches after it require that exactly one of the four sources
            // found something.
            if (resultPorCodigo.IsArticuloEncontrado && !resultPorCodigoBarras.IsArticuloEncontrado 
                && !resultPorPLU.IsArticuloEncontrado && !isArticuloPorDescripcionEncontrado)
            {
                this.SendArticuloSeleccionado(resultPorCodigo.IdArticulo, resultPorCodigo.Descripcion);
            }
            else if (resultPorCodigoBarras.IsArticuloEncontrado && !resultPorCodigo.IsArticuloEncontrado 
                     && !resultPorPLU.IsArticuloEncontrado && !isArticuloPorDescripcionEncontrado)
            {
                this.SendArticuloSeleccionado(resultPorCodigoBarras.IdArticulo, resultPorCodigoBarras.Descripcion);                 
            }
            else if (resultPorPLU.IsArticuloEncontrado && !resultPorCodigo.IsArticuloEncontrado 
                     && !resultPorCodigoBarras.IsArticuloEncontrado && !isArticuloPorDescripcionEncontrado)
            {
                this.SendArticuloSeleccionado(resultPorPLU.IdArticulo, resultPorPLU.Descripcion);   
            }
            else if (isArticuloPorDescripcionEncontrado && !resultPorCodigo.IsArticuloEncontrado 
                     && !resultPorCodigoBarras.IsArticuloEncontrado && !resultPorPLU.IsArticuloEncontrado)
            {
                // The description result is used only if the list really holds ArticuloDescripcion
                // items. The first item of the list is the one selected.
                if (this.ListBox.ItemsSource is IList<ArticuloDescripcion> && (this.ListBox.ItemsSource as IList<ArticuloDescripcion>).Count > 0)
                {
                    ArticuloDescripcion descripcion = (this.ListBox.ItemsSource as IList<ArticuloDescripcion>)[0];
                    this.SendArticuloSeleccionado(descripcion.IdArticulo, descripcion.Descripcion);
                }
            }
            else
            {
                // Several sources returned results but none matched exactly. The priority is code,
                // then PLU, then barcode, then the first description. If nothing was found at all,
                // no article is sent.
                if (resultPorCodigo.IsArticuloEncontrado)
                {
                    this.SendArticuloSeleccionado(resultPorCodigo.IdArticulo, resultPorCodigo.Descripcion);              
                }
                else if (resultPorPLU.IsArticuloEncontrado)
                {
                    this.SendArticuloSeleccionado(resultPorPLU.IdArticulo, resultPorPLU.Descripcion);
                }
                else if (resultPorCodigoBarras.IsArticuloEncontrado)
                {
                    this.SendArticuloSeleccionado(resultPorCodigoBarras.IdArticulo, resultPorCodigoBarras.Descripcion);
                }
                else if (isArticuloPorDescripcionEncontrado && this.ListBox.ItemsSource is IList<ArticuloDescripcion> && 
                        (this.ListBox.ItemsSource as IList<ArticuloDescripcion>).Count > 0)
                {
                    ArticuloDescripcion descripcion = (this.ListBox.ItemsSource as IList<ArticuloDescripcion>)[0];
                    this.SendArticuloSeleccionado(descripcion.IdArticulo, descripcion.Descripcion);
                }            
            }
        }

        #endregion

        #region Gestión de clicks


        private void btNuevoArticulo_Click(object sender, RoutedEventArgs e)
        {
            // Article id 0 with an empty description tells the subscriber to create a new article
            // instead of using an existing one.
            this.SendArticuloSeleccionado(0, "");
        }


        #endregion

        #region Implementación de la interfaz IRegion
        /// <summary>
        /// Envía el mensaje de cierre de la región
        /// </summary>
        public void Close()
        {
            // Clearing before OnClosed means the next opening of the region starts empty.
            this.Clear();

            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Se lanza cuando se cierra la región
        /// </summary>
        public event EventHandler OnClosed;


        // Enviamos el artículo seleccionado
        public void SendArticuloSeleccionado(int idArticulo, string descripcion)
        {
            // The region is cleared only when someone listens, and before the event is raised. The
            // handler therefore finds the input, timer and results already reset.
            if (OnArticuloSeleccionado != null)
            {
                this.Clear();
                OnArticuloSeleccionado(this, new ArticuloSeleccionadoEventArgs(idArticulo, descripcion));
            }
        }

        /// <summary>
        /// Se lanza cuando se selecciona un artículo
        /// </summary>
        public event EventHandler<ArticuloSeleccionadoEventArgs> OnArticuloSeleccionado;


        #endregion
    }
}
