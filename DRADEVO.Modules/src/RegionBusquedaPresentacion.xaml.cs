/*
 * Search panel for presentations: every text change in the entry box starts a search through
 * Busqueda, and when that search finishes its results are loaded into the virtual source behind
 * the list. A choice can come from clicking an item, leaving the entry by keyboard (first result)
 * or the new-presentation button, and all three go through SendOnPresentacionSeleccionada, which
 * raises the event at most once until the control is loaded again. Loading clears the entry,
 * resets that one-shot flag, focuses the entry and starts a search with empty text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Buscador de presentaciones
    /// </summary>
    public partial class RegionBusquedaPresentacion : UserControl, IRegionBusquedaPresentacion
    {
        private GenericVirtualSource<Presentacion> virtualSourcePresentacion;
        /// <summary>
        /// One-shot guard: set when OnPresentacionSeleccionada is raised, and cleared only by
        /// Loaded and Clear.
        /// </summary>
        private bool presentacionYaSeleccionada;
        private bool canCreatePresentacion;

        public RegionBusquedaPresentacion()
        {
            InitializeComponent();

            Busqueda = new BusquedaPresentacion();
            Busqueda.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaPresentacion_OnBusquedaFinalizada);

            virtualSourcePresentacion = new GenericVirtualSource<Presentacion>();
            this.ListBoxPresentacion.ItemsSource = virtualSourcePresentacion;

            this.ListBoxPresentacion.ItemSelelected += new ItemSelectedEventHandler(ListBoxPresentacion_ItemSelelected);

            this.BarraTitulo.Titulo = Recursos.Strings.Get("sBuscarPresentacion");
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            this.tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            this.tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);

            this.Loaded += new RoutedEventHandler(RegionBusquedaPresentacion_Loaded);

            this.tbTitulo.Text = Recursos.Strings.Get("sEntreAquiSuBusqueda");
            this.btNuevaPresentacion.Content = Recursos.Strings.Get("sNuevaPresentacion");
        }

        /// <summary>
        /// Clase que gestiona la busqueda
        /// </summary>
        public IBusquedaPresentacion Busqueda
        {
            get;
            private set;
        }

        /// <summary>
        /// Permitir o no crear nueva presentacion
        /// </summary>
        public bool CanCreatePresentacion
        {
            get
            {
                return this.canCreatePresentacion;
            }
            set
            {
                this.canCreatePresentacion = value;
                // Setting this property is also what shows or hides the new-presentation button.
                this.btNuevaPresentacion.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region Eventos

        /// <summary>
        /// Lanzado al inicializar la región de búsqueda
        /// </summary>
        private void RegionBusquedaPresentacion_Loaded(object sender, RoutedEventArgs e)
        {
            Clear();
            this.presentacionYaSeleccionada = false;
            HelperView.SetFocus(tbEntrada);
            // A search with empty text is started so the list is refreshed before the user types
            // anything.
            this.Busqueda.Buscar("");
        }

        /// <summary>
        /// Lanzado al cerrar la region de búsqueda
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            this.SendOnClosed();
        }

        /// <summary>
        /// Lanzado cuando finaliza la búsqueda
        /// </summary>
        private void BusquedaPresentacion_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            // A null result passes null to SetValues; items that are not Presentacion are dropped
            // by OfType.
            List<Presentacion> lst = null;
            if (e.Result != null)
                lst = e.Result.OfType<Presentacion>().ToList();
            this.virtualSourcePresentacion.SetValues(lst);
        }

        /// <summary>
        /// Si hemos pulsado una tecla y tenemos un resultado se selecciona el primero de la lista
        /// </summary>
        private void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // Does nothing when the list is empty, so leaving the entry with no results selects
            // nothing.
            if (this.virtualSourcePresentacion.NumeroTotalRegistros > 0)
            {
                Presentacion prz = this.virtualSourcePresentacion.GetFirst();
                this.SendOnPresentacionSeleccionada(prz);
            }
        }

        /// <summary>
        /// Lanzar busqueda cuando cambia el texto
        /// </summary>
        private void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change starts a new search with the full current text.
            this.Busqueda.Buscar(tbEntrada.Text);
        }

        /// <summary>
        /// Lanzado al seleccionar un item de la lista
        /// </summary>
        private void ListBoxPresentacion_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // A value that is not a Presentacion becomes null and is then ignored by
            // SendOnPresentacionSeleccionada without using up the one-shot guard.
            Presentacion presentacion = e.Value as Presentacion;
            this.SendOnPresentacionSeleccionada(presentacion);
        }

        /// <summary>
        /// Borrar 
        /// </summary>
        private void Clear()
        {
            this.tbEntrada.UnMaskedText = "";
            this.presentacionYaSeleccionada = false;
            this.virtualSourcePresentacion.Clear();
        }
        #endregion

        private void btNuevaPresentacion_Click(object sender, RoutedEventArgs e)
        {
            // A new Presentacion takes the same one-shot path, so the button has no effect once a
            // selection has been sent.
            this.SendOnPresentacionSeleccionada(new Presentacion(true));
        }

        #region Eventos

        public event EventHandler OnClosed;
        public event EventHandler<PresentacionSeleccionadaEventArgs> OnPresentacionSeleccionada;

        /// <summary>
        /// Lanzar evento OnClose
        /// </summary>
        private void SendOnClosed()
        {
            // Raised with empty EventArgs; nothing happens when no handler is attached.
            if (this.OnClosed != null)
                this.OnClosed(this, new EventArgs());
        }

        /// <summary>
        /// Lanzar evento OnPresentacionSeleccionada
        /// </summary>
        private void SendOnPresentacionSeleccionada(Presentacion presentacion)
        {
            // After the first selection every later one is dropped until Loaded or Clear resets
            // the flag.
            if (this.presentacionYaSeleccionada)
                return;

            // The flag is set only when the event is actually raised, so a null presentation or
            // having no subscribers leaves later selections possible.
            if (this.OnPresentacionSeleccionada != null && presentacion != null)
            {
                this.presentacionYaSeleccionada = true;
                this.OnPresentacionSeleccionada(this, new PresentacionSeleccionadaEventArgs(presentacion));
            }
        }

        #endregion
    }
}
