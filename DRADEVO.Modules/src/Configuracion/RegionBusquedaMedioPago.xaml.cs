/*
 * Lets the user search payment methods and pick one, then raises a single selection event for the
 * host. Each text change calls BusquedaMedioPago.Buscar with the current text, and the finished
 * search refills the virtual source shown by the list box. A choice can come from clicking a list
 * item, from leaving the entry box by keyboard (which takes the first result), or from the new
 * button, which sends a blank MedioPago marked IsNew. Every path goes through
 * SendOnMedioPagoSeleccionado, whose flag lets only one selection out until Clear resets it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
	/// <summary>
	/// Interaction logic for RegionBusquedaMedioPago.xaml
	/// </summary>
	public partial class RegionBusquedaMedioPago : UserControl, IRegionBusquedaMedioPago
	{
        /// <summary>
        /// Holds only the latest search results: each finished search replaces them and Clear
        /// empties them.
        /// </summary>
        GenericVirtualSource<MedioPago> virtualSourceMedioPago;

        /// <summary>
        /// It is set only when the event is actually raised, so a selection made with no
        /// subscriber, or with a null payment method, still allows a later one.
        /// </summary>
        bool medioPagoYaSeleccionado = false;       // lo ponemos a true cuando haya uno seleccionado

		public RegionBusquedaMedioPago()
		{
			this.InitializeComponent();
			
            // Results do not come back from Buscar. They arrive later in
            // BusquedaMedioPago_OnBusquedaFinalizada, which is why that handler is attached here.
            this.BusquedaMedioPago = new BusquedaMedioPago();
            this.BusquedaMedioPago.OnBusquedaFinalizada += BusquedaMedioPago_OnBusquedaFinalizada;

            virtualSourceMedioPago = new GenericVirtualSource<MedioPago>();
            this.ListBoxMediosPago.ItemsSource = virtualSourceMedioPago;
            this.ListBoxMediosPago.ItemSelelected += ListBoxMediosPago_ItemSelelected;

            BarraTitulo.Titulo = Strings.Get("sBuscarMedioPago");
 
            BarraTitulo.OnClose += BarraTitulo_OnClose;
            tbEntrada.TextChanged += tbEntrada_TextChanged;
            this.tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);
            this.Loaded += new RoutedEventHandler(RegionBusquedaMedioPago_Loaded);

            // textos de inicio
            this.tbTitulo.Text = Strings.Get("sEntreAquiSuBusqueda");
            this.btNuevoMedioPago.Content = Strings.Get("sNuevoMedioPago");
		}

        #region --[ Interface IRegionBusquedaMedioPago ]--

        public IBusquedaMedioPago BusquedaMedioPago { get; private set; }

        #endregion

        #region -- [ Limpiar el estado de esta región para que en siguientes apariciones no queden residuos de buscar medios de pago ] --

        /// <summary>
        /// Runs on every load, so a reopened region starts with an empty entry, an empty list and
        /// no selection sent.
        /// </summary>
        void RegionBusquedaMedioPago_Loaded(object sender, RoutedEventArgs e)
        {
            Clear();
            medioPagoYaSeleccionado = false;
            HelperView.SetFocus(tbEntrada);
            BusquedaMedioPago.Buscar("");       // para traer todos los medios de pago creados
        }

        /// <summary>
        /// GetFirst is cast with as, so a first item that is not a MedioPago becomes null, and
        /// SendOnMedioPagoSeleccionado then raises nothing.
        /// </summary>
        void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // si hay algun medio de pago en la lista seleccionamos el primero
            if (this.virtualSourceMedioPago.NumeroTotalRegistros > 0)
            {
                MedioPago medioPago = this.virtualSourceMedioPago.GetFirst() as MedioPago;
                this.SendOnMedioPagoSeleccionado(medioPago);
            }
        }

        void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Buscamos el medio de pago a medida que escribimos
            BusquedaMedioPago.Buscar(this.tbEntrada.Text);
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnClosed();
        }

        void ListBoxMediosPago_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            MedioPago medioPago = e.Value as MedioPago;
            if (medioPago != null)
            {
                this.SendOnMedioPagoSeleccionado(medioPago);
            }
        }

        void BusquedaMedioPago_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            // A null Result is passed on as a null list, not an empty one. OfType drops items of
            // other types, so three results with one non-MedioPago become two.
            List<MedioPago> result = null;
            if (e.Result != null)
            {
                result = e.Result.OfType<MedioPago>().ToList();
            }

            this.virtualSourceMedioPago.SetValues(result);
        }

        /// <summary>
        /// Resetting the flag here is what lets another selection event through afterwards.
        /// </summary>
        public void Clear()
        {
            this.tbEntrada.UnMaskedText = "";
            medioPagoYaSeleccionado = false;
            this.virtualSourceMedioPago.Clear();
        }

        private void btNuevoMedioPago_Click(object sender, RoutedEventArgs e)
        {
            MedioPago medioPago = new MedioPago();
            medioPago.IsNew = true;

            SendOnMedioPagoSeleccionado(medioPago);        // saltamos a la ventana de medios de pago en modo edición
        }

        #endregion

        #region --[ Eventos]--

        public event EventHandler OnClosed;

        public event EventHandler<MedioPagoSeleccionadoEventArgs> OnMedioPagoSeleccionado;

        #endregion

        #region --[ Metodos privados ]--

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// The flag is checked first and set before the event fires, so any second selection, even
        /// one raised from inside a handler, is ignored.
        /// </summary>
        private void SendOnMedioPagoSeleccionado(MedioPago medioPago)
        {
            // no podemos estar enviando varios eventos de mediodepago seleccionado
            if (medioPagoYaSeleccionado)
                return;
            
            if (OnMedioPagoSeleccionado != null)
            {
                if (medioPago != null)
                {
                    medioPagoYaSeleccionado = true;
                    OnMedioPagoSeleccionado(this, new MedioPagoSeleccionadoEventArgs(medioPago));
                }
            }
        }

        #endregion
	}
}
