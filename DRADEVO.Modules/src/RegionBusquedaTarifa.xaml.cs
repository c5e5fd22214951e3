/*
 * Lets the user search tarifas and pick one, or create a new one, and then reports the choice
 * through OnTarifaSeleccionada. Text changes run a BusquedaTarifa search, whose completion event
 * refills the virtual source behind ListBoxTarifas. The tarifaYaSeleccionada flag allows only one
 * pick per showing: the first pick sets it and empties the list, and it is reset only on Loaded.
 * Close and Loaded both call Clear, so each showing starts with an empty box and list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Model;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules
{
    public partial class RegionBusquedaTarifa : UserControl, IRegionBusquedaTarifa {
        public RegionBusquedaTarifa() {
            InitializeComponent();
            // The setter always updates the button, so this hides btNuevaTarifa until a caller
            // enables it.
            CanCreateTarifa = false;
            busqueda = new BusquedaTarifa();
            busqueda.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(busqueda_OnBusquedaFinalizada);
            virtualSourceTarifas = new GenericVirtualSource<Tarifa>();
            ListBoxTarifas.ItemsSource = virtualSourceTarifas;
            ListBoxTarifas.ItemSelelected += new ItemSelectedEventHandler(ListBoxTarifas_ItemSelected);
            BarraTitulo.Titulo = Strings.Get("sBuscarTarifa");
            BarraTitulo.OnClose += new EventHandler( BarraTitulo_OnClose );
            tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);
            this.Loaded += new RoutedEventHandler(RegionBusquedaTarifa_Loaded);
            //traducción:
            tbTitulo.Text = Strings.Get("sEntreAquiSuBusqueda");
            btNuevaTarifa.Content = Strings.Get("sNuevaTarifa");
        }

        /// <summary>
        /// Resets state for a new showing: empties box and list, allows a pick again, focuses the
        /// box and loads all tarifas with an empty search.
        /// </summary>
        void RegionBusquedaTarifa_Loaded(object sender, RoutedEventArgs e) {
            Clear(); 
            tarifaYaSeleccionada = false;
            HelperView.SetFocus(tbEntrada);
            busqueda.Buscar("");
        }

        /// <summary>
        /// Keyboard exit picks the first listed tarifa, but only when the list is not empty.
        /// </summary>
        void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e) {
            if (virtualSourceTarifas.NumeroTotalRegistros > 0) {
                Tarifa tarifa = virtualSourceTarifas.GetFirst();
                SendTarifaSeleccionada(tarifa);
            }
        }

        private BusquedaTarifa busqueda;
        private GenericVirtualSource<Tarifa> virtualSourceTarifas;
        /// <summary>
        /// One-shot guard set by SendTarifaSeleccionada and cleared only in the Loaded handler.
        /// </summary>
        private bool tarifaYaSeleccionada;
        private bool canCreateTarifa;

        public bool CanCreateTarifa {
            get {
                return canCreateTarifa;
            }
            set {
                canCreateTarifa = value;
                btNuevaTarifa.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void BarraTitulo_OnClose(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Clearing and raising both depend on OnClosed having a subscriber; with none, nothing
        /// happens.
        /// </summary>
        public void Close() {
            if (OnClosed != null) {
                Clear();
                OnClosed(this, new EventArgs());
            }
        }

        public void Clear() {
            tbEntrada.UnMaskedText = "";
            virtualSourceTarifas.Clear();
        }

        public event EventHandler OnClosed;

        void tbEntrada_TextChanged(object sender, TextChangedEventArgs e) {
            busqueda.Buscar(tbEntrada.Text);
        }

        /// <summary>
        /// A null result is passed to SetValues as null, and OfType skips any item that is not a
        /// Tarifa.
        /// </summary>
        void busqueda_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e) {
            List<Tarifa> result = null;
            if (e.Result != null) {
                result = e.Result.OfType<Tarifa>().ToList();
            }
            virtualSourceTarifas.SetValues(result);
        }

        /// <summary>
        /// Non-Tarifa or null values are ignored, so only real tarifas reach the selection path.
        /// </summary>
        void ListBoxTarifas_ItemSelected(object sender, ItemSelectedEventArgs e) {
            Tarifa tarifa = e.Value as Tarifa;
            if (tarifa != null) {
                SendTarifaSeleccionada(tarifa);
            }
        }

        /// <summary>
        /// For example, pressing Enter sends the first tarifa and sets the flag; a click on the
        /// list just after that returns here without raising the event again. With no subscriber or
        /// a null tarifa the flag stays unset, so a later pick can still be sent.
        /// </summary>
        public void SendTarifaSeleccionada(Tarifa tarifa) {
            if (tarifaYaSeleccionada)
                return;

            if (OnTarifaSeleccionada != null && tarifa != null)
            {
                tarifaYaSeleccionada = true;
                virtualSourceTarifas.Clear();
                OnTarifaSeleccionada(this, new TarifaSeleccionadaEventArgs(tarifa));
            }
        }

        public event EventHandler<TarifaSeleccionadaEventArgs> OnTarifaSeleccionada;

        /// <summary>
        /// A new tarifa from the edit model is passed on like a picked one, so the one-shot guard
        /// applies to it too; when NewTarifa returns null nothing is sent.
        /// </summary>
        private void btNuevaTarifa_Click(object sender, RoutedEventArgs e) {
            ModelEdicionTarifa model = new ModelEdicionTarifa();
            Tarifa tarifa = model.NewTarifa( false );

            if (tarifa != null)
            {
                SendTarifaSeleccionada( tarifa );
            }
        }
    }
}
