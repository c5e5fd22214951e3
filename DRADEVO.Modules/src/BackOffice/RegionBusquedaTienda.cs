/*
 * Lets the user pick a store: typing in the entry box runs a search, the results fill a
 * virtualized list, and the choice is reported through OnTiendaSeleccionada. The constructor wires
 * the title bar, search model, list and text box events. On load, the control sets its localized
 * texts, clears itself and runs a search with an empty string. A choice is reported in four ways:
 * clicking a list item, leaving the entry by keyboard (takes the first result), pressing the
 * new-store button (a fresh Tienda marked IsNew), or closing the title bar (Ok false, no store).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.BackOffice
{

    /// <summary>
    /// Carries the outcome of the picker. When the picker is closed without a choice, Ok is false
    /// and Tienda is null.
    /// </summary>
    public class TiendaSeleccionadaEventArgs: EventArgs {
        public TiendaSeleccionadaEventArgs (bool ok, Tienda tienda) {
            Ok = ok;
            Tienda = tienda;
        }

        public bool Ok {
            get;
            private set;
        }

        public Tienda Tienda {
            get;
            private set;
        }
    }



    public partial class RegionBusquedaTienda : System.Windows.Controls.UserControl, IRegionBusquedaTienda
    {
        /// <summary>
        /// Holds the result set shown by ListBoxTiendas. It is replaced after each finished search
        /// and emptied by Clear.
        /// </summary>
        GenericVirtualSource<Tienda> virtualSourceTienda;
        public RegionBusquedaTienda()
        {
            InitializeComponent();
            BarraTitulo.OnClose += BarraTitulo_OnClose;
            BusquedaTienda = new Model.BusquedaTienda();
            BusquedaTienda.OnBusquedaFinalizada += BusquedaTienda_OnBusquedaFinalizada;
            virtualSourceTienda = new GenericVirtualSource<Tienda>();
            ListBoxTiendas.ItemsSource = virtualSourceTienda;
            ListBoxTiendas.ItemSelelected += ListBoxTiendas_ItemSelelected;
            tbEntrada.TextChanged += tbEntrada_TextChanged;
            tbEntrada.OnExitPorTeclado += tbEntrada_OnExitPorTeclado;
            this.Loaded += RegionBusquedaTienda_Loaded;
        }

        private void RegionBusquedaTienda_Loaded (object sender, RoutedEventArgs e) {
            BarraTitulo.Titulo = Strings.Get ("sBuscarTienda");
            tbTitulo.Text = Strings.Get ("sEntreAquiSuBusqueda");
            btNuevaTienda.Content = Strings.Get ("sNuevaTienda");
            Clear ();
            HelperView.SetFocus (tbEntrada);
            BusquedaTienda.Clear ();
            BusquedaTienda.Buscar ("");
        }

        public IBusquedaTienda BusquedaTienda { get; private set; }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnTiendaSeleccionada (false, null);
        }

        private void btNuevaTienda_Click(object sender, RoutedEventArgs e)
        {
            Tienda tienda = new Tienda () { IsNew = true };
            SendOnTiendaSeleccionada (true, tienda);
        }

        void BusquedaTienda_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            List<Tienda> tiendas = null;
            // A null result leaves tiendas null. Any items that are not Tienda are dropped by
            // OfType before the list is refreshed.
            if (e.Result != null) {
                tiendas = e.Result.OfType<Tienda>().ToList();
            }
            virtualSourceTienda.SetValues (tiendas);
        }

        private void tbEntrada_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Every text change starts a new search with the full text. The results arrive later
            // through BusquedaTienda_OnBusquedaFinalizada.
            BusquedaTienda.Buscar (tbEntrada.Text);
        }

        private void tbEntrada_OnExitPorTeclado(object sender, DRADEVO.Controls.TeclaPulsadaEventArgs e)
        {
            // When results are present, leaving the entry by keyboard picks the first one. When
            // there are none, nothing is reported.
            if (virtualSourceTienda.NumeroTotalRegistros > 0) {
                Tienda tienda = virtualSourceTienda.GetFirst ();
                if (tienda != null) {
                    SendOnTiendaSeleccionada (true, tienda);
                }
            }
        }


        void ListBoxTiendas_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            Tienda tienda =  e.Value as Tienda;
            if (tienda != null) {
                SendOnTiendaSeleccionada (true, tienda);
            }
        }

        public void Clear()
        {
            tbEntrada.UnMaskedText = "";
            virtualSourceTienda.Clear ();
        }

        public event EventHandler<TiendaSeleccionadaEventArgs> OnTiendaSeleccionada;
        private void SendOnTiendaSeleccionada (bool ok, Tienda tienda) {
            // Checking for subscribers avoids invoking a null delegate when nobody listens.
            if (OnTiendaSeleccionada != null) {
                OnTiendaSeleccionada (this, new TiendaSeleccionadaEventArgs(ok, tienda));
            }
        }

    }

}
