/*
 * Section search panel. Each change to the text box runs a search by description. Results come
 * back through OnBusquedaFinalizada, are filtered to Seccion entities and are loaded into a
 * virtual list. A section is reported through OnSeccionSeleccionada either by clicking it or, on
 * keyboard exit from the text box, by taking the first result. After the first report a flag
 * blocks any further reports until Inicializar runs again on Loaded.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Opción de seleccionar una Sección.
    /// </summary>
    public class SeccionSeleccionadaEventArgs : EventArgs
    {
        /// <summary>
        /// This carries the section the user chose. The value cannot be changed after construction.
        /// </summary>
        public SeccionSeleccionadaEventArgs(DRADEVO.Entities.Seccion seccion)
        {
            Seccion = seccion;
        }

        public DRADEVO.Entities.Seccion Seccion { get; private set; }
    }

    public partial class RegionBusquedaSeccion : System.Windows.Controls.UserControl, IRegionBusquedaSeccion
    {
        private DRADEVO.Model.BusquedaSeccionPorDescripcion busqueda;
        private DRADEVO.Base.GenericVirtualSource<DRADEVO.Entities.Seccion> virtualSourceSecciones;
        /// <summary>
        /// Set to true only after a non-null section has been sent to at least one subscriber.
        /// Inicializar resets it to false.
        /// </summary>
        private Boolean seccionYaSeleccionada;

        public RegionBusquedaSeccion()
        {
            InitializeComponent();

            BarraTitulo.OnClose += BarraTitulo_OnClose;

            busqueda = new DRADEVO.Model.BusquedaSeccionPorDescripcion();
            // The handler is attached here, before Inicializar issues the first search, so that
            // first result is not missed.
            busqueda.OnBusquedaFinalizada += busqueda_OnBusquedaFinalizada;

            virtualSourceSecciones = new DRADEVO.Base.GenericVirtualSource<DRADEVO.Entities.Seccion>();

            // The list is bound once to the virtual source. Later results replace the source's
            // values through SetValues, and the list is never rebound.
            ListBoxSecciones.ItemsSource = virtualSourceSecciones;
            ListBoxSecciones.ItemSelelected += ListBoxSecciones_ItemSelelected;

            tbEntrada.TextChanged += tbEntrada_TextChanged;
            tbEntrada.OnExitPorTeclado += tbEntrada_OnExitPorTeclado;

            this.Loaded += RegionBusquedaSeccion_Loaded;

            tbTitulo.Text = DRADEVO.Recursos.Strings.Get("sEntreAquiSuBusqueda");
            BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sBuscarMostrador");
        }

        void RegionBusquedaSeccion_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Inicializar();
        }

        public void Inicializar()
        {
            Clear();
            this.seccionYaSeleccionada = false;

            // Se establece el foco al textbox para que pueda escribir (Escritorio)
            HelperView.SetFocus(tbEntrada);
            // This starts a search straight away, before anything is typed. Its result arrives
            // through busqueda_OnBusquedaFinalizada.
            busqueda.Buscar("");
        }

        /// <summary>
        /// This has no body. Inicializar and Close call it.
        /// </summary>
        private void Clear()
        {
        }

        /// <summary>
        /// For example, with three results, pressing the exit key sends the first one. With zero
        /// results nothing is sent.
        /// </summary>
        private void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // Si no hay ninguna sección, no hay nada que seleccionar
            if (virtualSourceSecciones.NumeroTotalRegistros > 0)
            {
                DRADEVO.Entities.Seccion e1 = virtualSourceSecciones.GetFirst();
                SendSeccionSeleccionada(e1);
            }
        }

        /// <summary>
        /// Each text change runs a new search with the full current text of the box.
        /// </summary>
        private void tbEntrada_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            busqueda.Buscar(tbEntrada.Text);
        }

        /// <summary>
        /// If the item is not a Seccion, the cast gives null and SendSeccionSeleccionada ignores
        /// it.
        /// </summary>
        private void ListBoxSecciones_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            SendSeccionSeleccionada(e.Value as DRADEVO.Entities.Seccion);
        }

        /// <summary>
        /// A null Result passes null to SetValues. Otherwise OfType keeps only Seccion items, so 5
        /// results of which 4 are Seccion load 4 rows.
        /// </summary>
        private void busqueda_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            IList<DRADEVO.Entities.Seccion> secciones = null;

            if (e.Result != null)
            {
                secciones = e.Result.OfType<DRADEVO.Entities.Seccion>().ToList();
            }

            virtualSourceSecciones.SetValues(secciones);
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clear and the OnClosed notification run only when OnClosed has at least one subscriber.
        /// </summary>
        public void Close()
        {
            if (OnClosed != null)
            {
                // Antes de avisar que se cierra, se limpia
                // De este modo se quitan los bindings y evitamos que todavía reciba algun evento del modelo.
                Clear();

                OnClosed(this, new EventArgs());
            }
        }

        #region OnClosed

        public event EventHandler OnClosed;

        #endregion OnClosed

        #region OnSeccionSeleccionada

        public event EventHandler<SeccionSeleccionadaEventArgs> OnSeccionSeleccionada;

        /// <summary>
        /// The flag is set and the list cleared before the event is raised, so a second call, even
        /// one made from inside a handler, returns at the first check. If there is no subscriber or
        /// the section is null, the flag stays false and a later call can still go through.
        /// </summary>
        public void SendSeccionSeleccionada(DRADEVO.Entities.Seccion seccion)
        {
            if (seccionYaSeleccionada)
                return;

            if (OnSeccionSeleccionada != null && seccion != null)
            {
                this.seccionYaSeleccionada = true;
                virtualSourceSecciones.Clear();
                OnSeccionSeleccionada(this, new SeccionSeleccionadaEventArgs(seccion));
            }
        }

        #endregion OnSeccionSeleccionada
    }
}
