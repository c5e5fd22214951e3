/*
 * Lets the user search trazabilidad ficha types and pick one, or ask for a new one, then reports
 * the choice through OnTipoFichaSeleccionada. Each text change in tbEntrada runs Busqueda.Buscar,
 * and its OnBusquedaFinalizada event refills VirtualSource, which feeds ListBox. A pick comes from
 * a list click, from leaving the box by keyboard (first result), or from the new button (an empty
 * instance marked IsNew). All three paths go through SendFamiliaSeleccionada. On Loaded the box
 * takes focus and an empty search fills the list. Close clears the text and raises OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
//Strings
using DRADEVO.Recursos;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for FrameBusquedaTipoFichaTrazabilidad.xaml
    /// </summary>
    public partial class FrameBusquedaTipoFichaTrazabilidad : UserControl, IFrameBusquedaTipoFichaTrazabilidad
    {

        /// <summary>
        /// Search engine for this frame; the constructor subscribes to its completion event so
        /// results reach the list.
        /// </summary>
        public BusquedaTipoFichaTrazabilidad Busqueda { get; private set; }
        /// <summary>
        /// Backing store bound to ListBox; it is refilled wholesale on every completed search.
        /// </summary>
        public GenericVirtualSource<TipoFichaTrazabilidad> VirtualSource { get; private set; }
        /// <summary>
        /// Starts false, so the button keeps its XAML visibility until the property is first set to
        /// a different value.
        /// </summary>
        private bool canCreateTipoFicha;

        public FrameBusquedaTipoFichaTrazabilidad()
        {
            // Must run first: the named controls used below only exist after InitializeComponent.
            InitializeComponent();

            Busqueda = new BusquedaTipoFichaTrazabilidad();
            Busqueda.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(busqueda_OnBusquedaFinalizada);
            VirtualSource = new GenericVirtualSource<TipoFichaTrazabilidad>();
            ListBox.ItemsSource = VirtualSource;
            ListBox.ItemSelelected += new ItemSelectedEventHandler(ListBox_ItemSelelected);            

            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);
            Loaded += new RoutedEventHandler(FrameBusquedaTipoFichaTrazabilidad_Loaded);
            //traducción:
            tbTitulo.Text = Strings.Get( "sEntreAquiSuBusqueda" );
            btNuevoTipoFicha.Content = Strings.Get("sNuevoTipoFicha");
            BarraTitulo.Titulo = Strings.Get("sFichasTrazabilidad");
        }

        /// <summary>
        /// Runs the initial empty search, so the list is already filled before the user types
        /// anything.
        /// </summary>
        private void FrameBusquedaTipoFichaTrazabilidad_Loaded(object sender, RoutedEventArgs arg) {
            HelperView.SetFocus(tbEntrada);
            Busqueda.Buscar("");
        }

        #region IFrameFiltroEntidad Members

        /// <summary>
        /// Shows or collapses btNuevoTipoFicha; the setter only touches the button when the value
        /// actually changes, so assigning false while the field is still false leaves the XAML
        /// visibility as it is.
        /// </summary>
        public bool CanCreateTipoFicha { 
            get { 
                return canCreateTipoFicha; 
            } 
            set
            {
                if (canCreateTipoFicha != value) {
                    canCreateTipoFicha = value;
                    btNuevoTipoFicha.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Every keystroke starts a new search with the current text; results come back through
        /// busqueda_OnBusquedaFinalizada.
        /// </summary>
        void tbEntrada_TextChanged(object sender, TextChangedEventArgs e) {
            Busqueda.Buscar(tbEntrada.Text);
        }

        /// <summary>
        /// Expects a non-null result whose items are all TipoFichaTrazabilidad, because Cast throws
        /// on a null source or on any other item type.
        /// </summary>
        void busqueda_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e) {
            IList<TipoFichaTrazabilidad> result = e.Result.Cast<TipoFichaTrazabilidad>().ToList();            
            VirtualSource.SetValues(result);
        }

        /// <summary>
        /// Leaving the box by keyboard picks the first result, if there is at least one; with an
        /// empty list nothing is sent.
        /// </summary>
        void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e) {
            if (VirtualSource.NumeroTotalRegistros > 0) {
                TipoFichaTrazabilidad tipoFicha = VirtualSource.GetFirst();
                SendFamiliaSeleccionada(tipoFicha);
            }
        }

        /// <summary>
        /// The as cast yields null for any value that is not a TipoFichaTrazabilidad, and that null
        /// is passed on to subscribers.
        /// </summary>
        void ListBox_ItemSelelected(object sender, ItemSelectedEventArgs e) {
            SendFamiliaSeleccionada(e.Value as TipoFichaTrazabilidad);
        }

        /// <summary>
        /// A new, unsaved type is sent through the same event as a real pick, and subscribers tell
        /// the two apart by IsNew being true.
        /// </summary>
        private void btNuevoTipoFicha_Click(object sender, RoutedEventArgs e) {
            TipoFichaTrazabilidad tipoFicha = new TipoFichaTrazabilidad() { IsNew = true };
            SendFamiliaSeleccionada(tipoFicha);
        }

        /// <summary>
        /// Raises OnTipoFichaSeleccionada only when someone is subscribed; otherwise the pick is
        /// dropped.
        /// </summary>
        public void SendFamiliaSeleccionada(TipoFichaTrazabilidad tipoFicha) {
            if (OnTipoFichaSeleccionada != null) {
                OnTipoFichaSeleccionada(this, new TipoFichaTrazabilidadSeleccionadaEventArgs(tipoFicha));
            }
        }

        public event EventHandler<TipoFichaTrazabilidadSeleccionadaEventArgs> OnTipoFichaSeleccionada;

        void BarraTitulo_OnClose(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Clears the search text before OnClosed is raised, so the box is empty when the frame is
        /// shown again.
        /// </summary>
        public void Close() {
            tbEntrada.UnMaskedText = "";
            if (OnClosed != null) {
                OnClosed(this, new EventArgs());
            }
        }
        public event EventHandler OnClosed;

        #endregion
    }

    /// <summary>
    /// Carries the chosen type, or a new one with IsNew set, from the search frame to its
    /// listeners.
    /// </summary>
    public class TipoFichaTrazabilidadSeleccionadaEventArgs : EventArgs
    {
        public TipoFichaTrazabilidad TipoFicha { get; private set; }
        #region Constructors

        public TipoFichaTrazabilidadSeleccionadaEventArgs( TipoFichaTrazabilidad tipoFicha ) {
            TipoFicha = tipoFicha;
        }
        #endregion

    }
}
