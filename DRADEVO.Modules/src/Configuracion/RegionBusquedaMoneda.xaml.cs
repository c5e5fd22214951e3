/*
 * A currency search panel. Text typed into tbEntrada is passed to BusquedaMoneda.Buscar, and when
 * the search reports completion the results are filtered to Moneda items and loaded into the
 * virtual source behind ListBoxMonedas. A currency can be chosen in three ways: by clicking a list
 * item, by leaving the input with the keyboard (which takes the first result), or with the
 * new-currency button (which sends a fresh Moneda flagged IsNew). All three paths go through
 * SendOnMonedaSeleccionada, where the monedaYaSeleccionada flag lets only one selection be raised
 * until Loaded resets it. Loaded also empties the input and runs an empty search to fill the list.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for RegionBusquedaMoneda.xaml
    /// </summary>
    public partial class RegionBusquedaMoneda : UserControl, IRegionBusquedaMoneda
    {
        #region Propiedades y Atributos

        private bool canCreateMoneda = true;
        private GenericVirtualSource<Moneda> virtualSourceMoneda;
        /// <summary>
        /// Set to true once a selection event has been raised, and blocks any further one. Only the
        /// Loaded handler sets it back to false.
        /// </summary>
        private bool monedaYaSeleccionada;

        public IBusquedaMoneda BusquedaMoneda { get; private set; }

        public bool CanCreateMoneda
        {
            get
            {
                return canCreateMoneda;
            }
            set
            {
                canCreateMoneda = value;
                // Collapsed rather than Hidden, so the button also gives up its layout space.
                btNuevaMoneda.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Constructor

        public RegionBusquedaMoneda()
        {
            InitializeComponent();

            BusquedaMoneda = new BusquedaMoneda();
            // Results are not returned by Buscar; they come back through this event, whose handler
            // refills the list.
            BusquedaMoneda.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaMoneda_OnBusquedaFinalizada);

            virtualSourceMoneda = new GenericVirtualSource<Moneda>();
            ListBoxMonedas.ItemsSource = virtualSourceMoneda;
            ListBoxMonedas.ItemSelelected += new ItemSelectedEventHandler(ListBoxMonedas_ItemSelelected);

            BarraTitulo.Titulo = Strings.Get("sBuscarMoneda");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);

            Loaded += new RoutedEventHandler(RegionBusquedaMoneda_Loaded);

            tbTitulo.Text = Strings.Get("sEntreAquiSuBusqueda");
            btNuevaMoneda.Content = Strings.Get("sNuevaMoneda");
        }

        /// <summary>
        /// The chained parameterless constructor runs first, so btNuevaMoneda already exists when
        /// the setter changes its visibility.
        /// </summary>
        public RegionBusquedaMoneda(bool canCreateMoneda) : this()
        {
            this.CanCreateMoneda = canCreateMoneda;
        }

        #endregion

        #region Control de Eventos

        private void RegionBusquedaMoneda_Loaded(object sender, RoutedEventArgs e)
        {
            Clear();
            this.monedaYaSeleccionada = false;
            HelperView.SetFocus(tbEntrada);

            // Rellenamos el listbox con todos los valores       
            this.BusquedaMoneda.Buscar("");
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnClosed();
        }

        private void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // The first result is only taken when the current results hold at least one record.
            // For example, after typing a filter, leaving by keyboard picks the first match shown.
            if (virtualSourceMoneda.NumeroTotalRegistros > 0)
            {
                Moneda Moneda = virtualSourceMoneda.GetFirst();
                this.SendOnMonedaSeleccionada(Moneda);
            }
        }

        private void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.BusquedaMoneda.Buscar(tbEntrada.Text);
        }


        private void BusquedaMoneda_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            List<Moneda> lista = null;
            if (e.Result != null)
            {
                // OfType keeps only Moneda instances and drops null entries. When Result is null,
                // lista stays null and SetValues receives null.
                lista = e.Result.OfType<Moneda>().ToList();
            }
            virtualSourceMoneda.SetValues(lista);
        }


        private void ListBoxMonedas_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // If the selected value is not a Moneda, the cast yields null, and that null is passed
            // on as the selection.
            SendOnMonedaSeleccionada(e.Value as Moneda);
        }

        private void btNuevaMoneda_Click(object sender, RoutedEventArgs e)
        {
            // Creamos un nuevo objeto
            Moneda Moneda = new Moneda();
            // The new instance goes out through the same selection event as a found currency; only
            // IsNew sets it apart.
            Moneda.IsNew = true;

            SendOnMonedaSeleccionada(Moneda);
        }

        #endregion

        #region IRegionBusquedaMoneda

        public event EventHandler OnClosed;
        public event EventHandler<MonedaSeleccionadaEventArgs> OnMonedaSeleccionada;

        public void Clear()
        {
            tbEntrada.UnMaskedText = "";
            virtualSourceMoneda.Clear();
        }
        #endregion

        #region Métodos Privados

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Every selection path ends here. If nothing is subscribed, neither the flag nor the list
        /// is touched, so a later selection can still go through.
        /// </summary>
        private void SendOnMonedaSeleccionada(Moneda Moneda)
        {
            // Evitamos entrar más de 1 vez
            if (this.monedaYaSeleccionada)
            {
                return;
            }

            if (OnMonedaSeleccionada != null)
            {
                this.monedaYaSeleccionada = true;
                // The results are emptied before subscribers are notified, so the list no longer
                // shows stale entries after the choice.
                virtualSourceMoneda.Clear();
                OnMonedaSeleccionada(this, new MonedaSeleccionadaEventArgs(Moneda));
            }
        }

        #endregion
    }
}
