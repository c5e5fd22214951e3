/*
 * Runs a client search panel with two views, unfiltered and filtered. On the first load it runs an
 * initial search with an empty filter and loads the results into a virtual list. Each non-empty
 * text change starts four searches, by NIF, name, phone and code, and one shared handler stores
 * each result list, toggles its panel and resizes the name list. Those four result fields are the
 * shared state: Clear, an empty text or an empty result sets them to null, and the keyboard-exit
 * pick, the name-list sizing and RefreshCliente read them. Selections from the lists, the keyboard
 * exit and the new-client button all raise OnClienteSeleccionado.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionBusquedaCliente : IRegionBusquedaCliente
    {
        #region Lógica BusquedaCliente

        /// <summary>
        /// These are five search objects, and the constructor routes each one's
        /// OnBusquedaFinalizada to a handler below. The 12 and 100 here are the same numbers used
        /// in RefreshListBoxPorNombre and in BusquedaClientesIniciales_OnBusquedaFinalizada.
        /// </summary>
        private BusquedaClientePorNombre busquedaClientePorNombre = new BusquedaClientePorNombre(12);
        private BusquedaClientePorNIF busquedaClientePorNIF = new BusquedaClientePorNIF(1);
        private BusquedaClientePorTelefono busquedaClientePorTelefono = new BusquedaClientePorTelefono(1);
        private BusquedaClientePorCodigo busquedaClientePorCodigo = new BusquedaClientePorCodigo(1);
        private BusquedaClientePorNombre busquedaClientesIniciales = new BusquedaClientePorNombre(100);

        /// <summary>
        /// SetEdicionClienteEnabled copies this value into each loaded client's IsEditable.
        /// Changing it later only changes the grid width and leaves clients already loaded as they
        /// were.
        /// </summary>
        private bool isOpcionEditarClienteEnabled = false;

        /// <summary>
        /// Each field holds the latest hits for one criterion. It is null when that search found
        /// nothing, the text was emptied or Clear ran, and every reader treats null as zero hits.
        /// </summary>
        private List<Cliente> resultPorNombre;
        private List<Cliente> resultPorNIF;
        private List<Cliente> resultPorTelefono;
        private List<Cliente> resultPorCodigo;

        /// <summary>
        /// This source feeds ListBoxClientes, the list shown while the text box is empty. Only the
        /// initial search fills it.
        /// </summary>
        private GenericVirtualSource<Cliente> virtualSourceClientes;

        public bool CanCreateCliente
        {
            get { return canCreateCliente; }
            set
            {
                // The button's visibility changes only when the value actually changes, so
                // assigning the same value again does nothing.
                if (canCreateCliente != value)
                {
                    canCreateCliente = value;
                    btNuevoCliente.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// The field starts true, so the first assignment of false is what collapses the button.
        /// </summary>
        private bool canCreateCliente = true;

        public bool IsOpcionEditarClienteEnabled   
        {
            get { return this.isOpcionEditarClienteEnabled; }
            set
            {
                if (isOpcionEditarClienteEnabled != value)
                {
                    isOpcionEditarClienteEnabled = value;
                    // Turning the edit option on widens the virtual list from 640 to 680.
                    GridVirtualViewerClientes.Width = value ? 680 : 640;
                }
            }
        }

        /// <summary>
        /// These getters return the same instances the private fields hold, so the constructor's
        /// subscriptions and the Buscar calls act on one object per criterion.
        /// </summary>
        public DRADEVO.Model.BusquedaClientePorNombre BusquedaClientePorNombre
        {
            get { return this.busquedaClientePorNombre; }
        }

        public DRADEVO.Model.BusquedaClientePorNIF BusquedaClientePorNIF
        {
            get { return this.busquedaClientePorNIF; }
        }

        public DRADEVO.Model.BusquedaClientePorTelefono BusquedaClientePorTelefono
        {
            get { return this.busquedaClientePorTelefono; }
        }

        public DRADEVO.Model.BusquedaClientePorCodigo BusquedaClientePorCodigo
        {
            get { return this.busquedaClientePorCodigo; }

        }

        public DRADEVO.Model.BusquedaClientePorNombre BusquedaClientesIniciales
        {
            get { return this.busquedaClientesIniciales; }
        }

        #endregion

        #region Constructor

        public RegionBusquedaCliente()
        {
            InitializeComponent();
            btNuevoCliente.Click += new RoutedEventHandler(btNuevoCliente_Click);
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.Loaded += new RoutedEventHandler(RegionBusquedaCliente_Loaded);

            // The virtual source is created and bound here because
            // BusquedaClientesIniciales_OnBusquedaFinalizada writes into it as soon as the first
            // Loaded event starts the initial search.
            virtualSourceClientes = new GenericVirtualSource<Cliente>();
            ListBoxClientes.ItemsSource = this.virtualSourceClientes;
            ListBoxClientes.ItemSelelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
            this.tbEntrada.TextChanged += new System.Windows.Controls.TextChangedEventHandler(tbEntrada_TextChanged);
            this.tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);
                        
            // The four filtered searches share one handler, which tells them apart by sender. The
            // initial search has a handler of its own.
            BusquedaClientePorNIF.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaCliente_OnBusquedaFinalizada);
            BusquedaClientePorNombre.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaCliente_OnBusquedaFinalizada);
            BusquedaClientePorTelefono.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaCliente_OnBusquedaFinalizada);
            BusquedaClientePorCodigo.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaCliente_OnBusquedaFinalizada);
            BusquedaClientesIniciales.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaClientesIniciales_OnBusquedaFinalizada);

            // All five lists, ListBoxClientes included, report selections to ListBox_ItemSelected.
            ListBoxPorNombre.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
            ListBoxPorTelefono.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
            ListBoxPorNIF.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
            ListBoxPorCodigo.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);            
            BarraTitulo.Titulo = Strings.Get("sBuscarCliente");
            tbBusqueda.Text = Strings.Get("sEntreAquiSuBusqueda"); 
            labelPorNIF.Text = Strings.Get("sPorNIF");
            labelPorNombre.Text = Strings.Get("sPorNombre");
            labelPorNombre2.Text = Strings.Get("sPorNombre");
            labelPorTelefono.Text = Strings.Get("sPorTelefono");
            labelPorCodigo.Text = Strings.Get("sPorCodigo");        
            btNuevoCliente.Content = Strings.Get("sNuevoCliente");
        }

        #endregion

        #region Eventos RegionBusqueda

        private bool isRegionLoaded;

        private void RegionBusquedaCliente_Loaded(object sender, RoutedEventArgs e)
        {
            // The initial search runs only on the first Loaded event. Later loads keep the current
            // results and only move focus to the input, and Reinicializar is the way to reload.
            if (!this.isRegionLoaded)
            {
                this.isRegionLoaded = true;
                this.Clear();
                this.busquedaClientesIniciales.Buscar("");
            }

            HelperView.SetFocus(tbEntrada);
        }

        #endregion
        
        #region BarraTitulo

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Clearing before OnClosed is raised means the panel comes back empty if it is shown
            // again.
            this.Clear();
            SendOnClosed();
        }

        #endregion

        #region Eventos Campo Busqueda

        private void tbEntrada_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Every non-empty change sends the same text to all four searches. The result fields
            // change only when BusquedaCliente_OnBusquedaFinalizada runs for each search.
            if (!string.IsNullOrEmpty(this.tbEntrada.Text))
            {
                this.busquedaClientePorNIF.Buscar(this.tbEntrada.Text);
                this.busquedaClientePorNombre.Buscar(this.tbEntrada.Text);
                this.busquedaClientePorTelefono.Buscar(this.tbEntrada.Text);
                this.busquedaClientePorCodigo.Buscar(this.tbEntrada.Text);
                this.PanelResultadosFiltro.Visibility = Visibility.Visible;
                this.PanelResultadosSinFiltro.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Empty text switches back to the unfiltered list and drops all four result lists,
                // so later lookups start from no hits.
                this.PanelResultadosFiltro.Visibility = Visibility.Collapsed;
                this.PanelResultadosSinFiltro.Visibility = Visibility.Visible;
                this.PanelNombre.Visibility = Visibility.Collapsed;
                this.PanelNIF.Visibility = Visibility.Collapsed;
                this.PanelTelefono.Visibility = Visibility.Collapsed;
                this.PanelCodigo.Visibility = Visibility.Collapsed;

                this.resultPorNIF = null;
                this.resultPorNombre = null;
                this.resultPorTelefono = null;
                this.resultPorCodigo = null;
            }
        }

        private void tbEntrada_OnExitPorTeclado(object sender, DRADEVO.Controls.TeclaPulsadaEventArgs e)
        {
            // The pick uses UnMaskedText, while the searches were started with Text. An empty
            // filter raises nothing.
            string filtro = this.tbEntrada.UnMaskedText;
            if (!string.IsNullOrEmpty(filtro))
            {
                // The pick has three steps. A sole hit across all lists wins; otherwise an exact
                // case-insensitive match by NIF, phone, code, then name; otherwise the first hit
                // in that same order. With no hits at all, no event is raised.
                Cliente cliente = GetUnicoCliente();
                if (cliente == null)
                {
                    cliente = GetClienteExacto(filtro);
                    if (cliente == null)
                    {
                        cliente = GetClienteAproximaFiltro();
                    }
                }

                if (cliente != null)
                {
                    // A keyboard pick always raises the selection without the edit option.
                    SendOnClienteSeleccionado(cliente, false);
                }
            }
        }

        private Cliente GetUnicoCliente()
        {
            Cliente unicoCliente = null;

            // The counts are summed across lists, so one client found by both NIF and name counts
            // twice and is not unique. For example, NIF 0, name 1, phone 0 and code 0 give a total
            // of 1 and return resultPorNombre[0]. NIF 1 and name 1 give a total of 2 and return
            // null.
            int numClientesPorNIF = this.resultPorNIF != null ? this.resultPorNIF.Count : 0;
            int numClientesPorNombre = this.resultPorNombre != null ? this.resultPorNombre.Count : 0;
            int numClientesPorTelefono = this.resultPorTelefono != null ? this.resultPorTelefono.Count : 0;
            int numClientesPorCodigo = this.resultPorCodigo != null ? this.resultPorCodigo.Count : 0;
            int numClientesTotales = numClientesPorNIF + numClientesPorNombre + numClientesPorTelefono + numClientesPorCodigo;

            if (numClientesTotales == 1)
            {
                if (numClientesPorNIF == 1)
                {
                    unicoCliente = this.resultPorNIF[0];
                }
                else if (numClientesPorNombre == 1)
                {
                    unicoCliente = this.resultPorNombre[0];
                }
                else if (numClientesPorTelefono == 1)
                {
                    unicoCliente = this.resultPorTelefono[0];
                }
                else if (numClientesPorCodigo == 1)
                {
                    unicoCliente = this.resultPorCodigo[0];
                }
            }
            return unicoCliente;
        }

        private Cliente GetClienteExacto(string filtro)
        {
            //se busca primero la coincidencia exacta por NIF por ser el criterio más específico
            //si no se encuentra cliente exacto por NIF se coge el Telefono
            //Después código
            //ultimo caso de aproximación se considera el nombre
            if ((this.resultPorNIF != null) && (this.resultPorNIF.Count > 0))
            {
                foreach (Cliente cliente in this.resultPorNIF)
                {
                    // Both sides are lowercased with the current culture before comparing. A
                    // client whose NIF is null is skipped instead of causing an exception.
                    if ((cliente.NIF != null) && (cliente.NIF.ToLower().Equals(filtro.ToLower())))
                    {
                        return cliente;
                    }
                }
            }

            if ((this.resultPorTelefono != null) && (this.resultPorTelefono.Count > 0))
            {
                foreach (Cliente cliente in this.resultPorTelefono)
                {
                    if ((cliente.Telefono != null) && (cliente.Telefono.ToLower().Equals(filtro.ToLower())))
                    {
                        return cliente;
                    }
                }
            }
             
            if ((this.resultPorCodigo != null) && (this.resultPorCodigo.Count > 0))
            {
                foreach (Cliente cliente in this.resultPorCodigo)
                {
                    if ((cliente.Codigo != null) && (cliente.Codigo.ToLower().Equals(filtro.ToLower())))
                    {
                        return cliente;
                    }
                }
            }

            // Name is checked last, so if the text equals one client's phone and another client's
            // name, the phone match is returned.
            if ((this.resultPorNombre != null) && (this.resultPorNombre.Count > 0))
            {
                foreach (Cliente cliente in this.resultPorNombre)
                {
                    if ((cliente.Nombre != null) && (cliente.Nombre.ToLower().Equals(filtro.ToLower())))
                    {
                        return cliente;
                    }
                }
            }
            return null;
        }

        private Cliente GetClienteAproximaFiltro()
        {
            Cliente cliente = null;
            // This takes the first element of the first non-empty list in NIF, phone, code, name
            // order. Within a list, the order is whatever the search returned.
            if ((this.resultPorNIF != null) && (this.resultPorNIF.Count > 0))
            {
                cliente = this.resultPorNIF[0];
            }
            else if ((this.resultPorTelefono != null) && (this.resultPorTelefono.Count > 0))
            {
                cliente = this.resultPorTelefono[0];
            }
            else if ((this.resultPorCodigo != null) && (this.resultPorCodigo.Count > 0))
            {
                cliente = this.resultPorCodigo[0];
            }
            else if ((this.resultPorNombre != null) && (this.resultPorNombre.Count > 0))
            {
                cliente = this.resultPorNombre[0];
            }
            return cliente;
        }

        #endregion

        #region Eventos Resultados Busqueda

        void BusquedaCliente_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            // Editability is applied to every non-empty result, whichever of the four searches
            // sent it, before the branches below store it.
            if ((e.Result != null) && (e.Result.Count > 0))
            {
                SetEdicionClienteEnabled(e.Result.OfType<Cliente>().ToList());
            }                

            #region Paneles por NIF

            if (sender == this.busquedaClientePorNIF)
            {
                if ((e.Result != null) && (e.Result.Count > 0))
                {
                    this.PanelNIF.Visibility = Visibility.Visible;
                    this.resultPorNIF = e.Result.OfType<Cliente>().ToList();
                    // Only the first NIF hit is shown. The full list is kept for the keyboard pick
                    // and for the count used in RefreshListBoxPorNombre.
                    this.ListBoxPorNIF.ItemsSource = this.resultPorNIF.Take(1);
                }
                else
                {
                    this.PanelNIF.Visibility = Visibility.Collapsed;
                    this.resultPorNIF = null;                    
                    this.ListBoxPorNIF.ItemsSource = null;
                }
                // Every criterion's completion re-runs RefreshListBoxPorNombre, because the name
                // list's size depends on the counts of the other three.
                RefreshListBoxPorNombre();
            }

            #endregion

            #region Paneles por Nombre

            if (sender == this.busquedaClientePorNombre)
            {
                if ((e.Result != null) && (e.Result.Count > 0))
                {
                    this.PanelNombre.Visibility = Visibility.Visible;
                    // Unlike the other criteria, the name list's ItemsSource is not set here;
                    // RefreshListBoxPorNombre sets it just below.
                    this.resultPorNombre = e.Result.OfType<Cliente>().ToList();
                }
                else
                {
                    this.PanelNombre.Visibility = Visibility.Collapsed;
                    this.resultPorNombre = null;
                    this.ListBoxPorNombre.ItemsSource = null;
                }
                RefreshListBoxPorNombre();
            }

            #endregion

            #region Paneles por Telefono

            if (sender == this.busquedaClientePorTelefono)
            {
                if ((e.Result != null) && (e.Result.Count > 0))
                {
                    this.PanelTelefono.Visibility = Visibility.Visible;
                    this.resultPorTelefono = e.Result.OfType<Cliente>().ToList();
                    this.ListBoxPorTelefono.ItemsSource = this.resultPorTelefono.Take(1);
                }
                else
                {
                    this.PanelTelefono.Visibility = Visibility.Collapsed;
                    this.resultPorTelefono = null;
                    this.ListBoxPorTelefono.ItemsSource = null;
                }
                RefreshListBoxPorNombre();
            }
                 
            #endregion 

            #region Paneles por Codigo

            if (sender == this.busquedaClientePorCodigo)
            {
                if ((e.Result != null) && (e.Result.Count > 0))
                {
                    this.PanelCodigo.Visibility = Visibility.Visible;                    
                    this.resultPorCodigo = e.Result.OfType<Cliente>().ToList();
                    this.ListBoxPorCodigo.ItemsSource = this.resultPorCodigo.Take(1);
                }
                else
                {
                    this.PanelCodigo.Visibility = Visibility.Collapsed;
                    this.resultPorCodigo = null;
                    this.ListBoxPorCodigo.ItemsSource = null;
                }
                RefreshListBoxPorNombre();
            }
                        
            #endregion
        }

        private void BusquedaClientesIniciales_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            List<Cliente> resultados = e.Result.OfType<Cliente>().ToList();

            // With 100 or more initial results, the unfiltered label gets a note formatted with
            // 100. With fewer, the label keeps its current text.
            if (resultados.Count >= 100)
            {
                string strPrimerosNClientes = string.Format(Strings.Get("sPrimerosNClientes").ToLower(), 100);
                this.labelPorNombre2.Text = string.Format("{0} ({1})", Strings.Get("sPorNombre"), strPrimerosNClientes);
            }

            SetEdicionClienteEnabled(resultados);
            // Editability is set before the values reach the virtual source, so ListBoxClientes
            // receives clients whose flag is already applied.
            this.virtualSourceClientes.SetValues(resultados);

        }

        private void SetEdicionClienteEnabled(List<Cliente> clientes)
        {
            // The flag is set in place on each given client, and an empty list does nothing.
            foreach (Cliente cliente in clientes)
            {
                cliente.IsEditable = this.IsOpcionEditarClienteEnabled;
            }
        }

        private void RefreshListBoxPorNombre()
        {

            // The name list gets whatever is left of 12 rows after the full NIF, phone and code
            // counts, never below zero and never above the name hits, at 35 per row. For example,
            // NIF 1, phone 2, code 0 and name 20 give max(0, 12-3) = 9 and min(9, 20) = 9 rows, so
            // the height is 315. With 12 or more other hits the list gets 0 rows.
            if ((resultPorNombre != null) && (resultPorNombre.Count > 0))
            {
                int numClientesPorNIF = this.resultPorNIF != null ? this.resultPorNIF.Count : 0;
                int numClientesPorNombre = this.resultPorNombre != null ? this.resultPorNombre.Count : 0;
                int numClientesPorTelefono = this.resultPorTelefono != null ? this.resultPorTelefono.Count : 0;
                int numClientesPorCodigo = this.resultPorCodigo != null ? this.resultPorCodigo.Count : 0;
                int maximoClientes = 12;

                int numMaximoResultados = Math.Max(0, maximoClientes - (numClientesPorNIF + numClientesPorTelefono + numClientesPorCodigo));
                numMaximoResultados = Math.Min(numMaximoResultados, numClientesPorNombre);

                this.ListBoxPorNombre.ItemsSource = resultPorNombre.Take(numMaximoResultados);
                this.ListBoxPorNombre.Height = 35 * numMaximoResultados;                
            }
            else
            {
                this.ListBoxPorNombre.ItemsSource = null;
                this.ListBoxPorNombre.Height = 0;
            }
        }


        #endregion
        
        #region Eventos Listas

        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {            
            // Any value that is not a Cliente is ignored.
            Cliente cliente = e.Value as Cliente;
            if (cliente == null)
                return;

            // A click on the part named btEditar or PanelEditarCliente inside an item selects with
            // the edit option. A click on any other part selects without it.
            switch (e.NameSelectedPanel)
            {
                case "btEditar":
                case "PanelEditarCliente":
                    SendOnClienteSeleccionado(cliente, true);
                    break;
                default:
                    SendOnClienteSeleccionado(cliente, false);
                    break;
            }                                           
        }
        #endregion

        #region Métodos Públicos

        public void Clear()
        {
            // Clear resets the input text, the four filtered lists, the result fields and their
            // panels. It does not touch the virtual list or the PanelResultadosFiltro and
            // PanelResultadosSinFiltro toggles.
            tbEntrada.UnMaskedText = "";
            this.ListBoxPorNombre.ItemsSource = null;
            this.ListBoxPorTelefono.ItemsSource = null;
            this.ListBoxPorNIF.ItemsSource = null;
            this.ListBoxPorCodigo.ItemsSource = null;
            resultPorTelefono = null;
            resultPorNIF = null;
            resultPorNombre = null;
            resultPorCodigo = null;
            PanelNIF.Visibility = Visibility.Collapsed;
            PanelNombre.Visibility = Visibility.Collapsed;
            PanelCodigo.Visibility = Visibility.Collapsed;
            PanelTelefono.Visibility = Visibility.Collapsed;
        }

        public void Reinicializar()
        {
            // Reinicializar performs the same Clear-then-initial-search steps as the first Loaded
            // event, but it runs them every time it is called.
            this.Clear();
            this.busquedaClientesIniciales.Buscar("");
        }

        private void btNuevoCliente_Click(object sender, RoutedEventArgs e)
        {
            this.Clear();

            // A fresh Cliente marked IsNew is raised as the selection, so subscribers receive an
            // unsaved client rather than a search result.
            Cliente cliente = new Cliente();
            cliente.IsNew = true;
            SendOnClienteSeleccionado(cliente, false);
        }

        public void RefreshCliente(Cliente cliente)
        {
            if (cliente == null)
                return;
                       
            // The client is matched by IdCliente, and the first match in each of the four lists
            // gets the edited fields. That way every displayed instance shows the same name, NIF,
            // phone and code.
            if (this.resultPorCodigo != null)
            {
                foreach (Cliente clienteBase in this.resultPorCodigo)
                {
                    if (clienteBase.IdCliente == cliente.IdCliente)
                    {
                        AssignPropiedadesCliente(clienteBase, cliente);
                        break;
                    }
                }
            }

            if (this.resultPorNombre != null)
            {
                foreach (Cliente clienteBase in this.resultPorNombre)
                {
                    if (clienteBase.IdCliente == cliente.IdCliente)
                    {
                        AssignPropiedadesCliente(clienteBase, cliente);
                        break;
                    }
                }
            }

            if (this.resultPorNIF != null)
            {
                foreach (Cliente clienteBase in this.resultPorNIF)
                {
                    if (clienteBase.IdCliente == cliente.IdCliente)
                    {
                        AssignPropiedadesCliente(clienteBase, cliente);
                        break;
                    }
                }
            }

            if (this.resultPorTelefono != null)
            {
                foreach (Cliente clienteBase in this.resultPorTelefono)
                {
                    if (clienteBase.IdCliente == cliente.IdCliente)
                    {
                        AssignPropiedadesCliente(clienteBase, cliente);
                        break;
                    }
                }
            }
            
            // The scan walks the virtual source by index, skips null entries, and stops at the
            // first client with the same IdCliente.
            for (int i = 0; i < this.virtualSourceClientes.NumeroTotalRegistros; ++i)
            {
                Cliente clienteBase = this.virtualSourceClientes.GetElementAt(i);
                if ((clienteBase != null) && clienteBase.IdCliente == cliente.IdCliente)
                {                        
                    AssignPropiedadesCliente(clienteBase, cliente);
                    return;
                }
            }

        }

        /// <summary>
        /// Only these four fields are copied from cliente2 onto cliente1. Other properties,
        /// IsEditable included, keep their values.
        /// </summary>
        private void AssignPropiedadesCliente(Cliente cliente1, Cliente cliente2)
        {            
            cliente1.Nombre = cliente2.Nombre;
            cliente1.NIF = cliente2.NIF;
            cliente1.Telefono = cliente2.Telefono;
            cliente1.Codigo = cliente2.Codigo;                        
        }
        
        #endregion

        #region Evento OnClosed
        public event EventHandler OnClosed;

        private void SendOnClosed()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            EventHandler handler = OnClosed;
            if (handler != null)
                handler(this, new EventArgs());
        }  
        #endregion

        #region Evento OnClienteSeleccionado
        public event EventHandler<ClienteSeleccionadoEventArgs> OnClienteSeleccionado;       

        private void SendOnClienteSeleccionado(Cliente cliente, bool isOpcionEdicionSeleccionada)
        {
            // The flag tells subscribers whether the edit option was chosen. It is true only from
            // ListBox_ItemSelected.
            EventHandler<ClienteSeleccionadoEventArgs> handler = OnClienteSeleccionado;
            if (handler != null)
                handler(this, new ClienteSeleccionadoEventArgs(cliente, isOpcionEdicionSeleccionada));
        }
        #endregion
    }
}
