/*
 * Swaps the content of Host between a user-search frame and a per-seller statistics frame.
 * Initialize shows the search frame with user creation turned off. Picking a user replaces it with
 * a statistics frame loaded for that user's IdUsuario. Closing the statistics frame brings back a
 * new search frame, while closing the search frame empties Host and raises OnClosed. On each swap
 * the handlers are removed from the outgoing frame and its property is set to null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Estadistica
{
	/// <summary>
	/// Interaction logic for RegionEstadisticaVendedor.xaml
	/// </summary>
	public partial class RegionEstadisticaVendedor : UserControl, IRegionEstadistica
	{
		public RegionEstadisticaVendedor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Yields null when DataContext is not an IControllerEstadistica.
		/// </summary>
		public IControllerEstadistica Controller
		{
			get
			{
				return this.DataContext as IControllerEstadistica;
			}
		}

		public IRegionBusquedaUsuario FrameBusquedaVendedor { get; private set; }
		public IFrameEstadisticaVendedor FrameEstadisticaVendedor { get; private set; }

		/// <summary>
		/// Until this runs, Host is empty and both frame properties are null.
		/// </summary>
		public void Initialize()
		{
			this.FrameBusquedaVendedor = new RegionBusquedaUsuario();
			this.FrameBusquedaVendedor.OnClosed += FrameBusquedaVendedor_OnClosed;
			this.FrameBusquedaVendedor.OnUsuarioSeleccionado += FrameBusquedaVendedor_OnUsuarioSeleccionado;
			this.FrameBusquedaVendedor.CanCreateUsuario = false;
			Host.Content = FrameBusquedaVendedor;
		}

		void FrameBusquedaVendedor_OnUsuarioSeleccionado(object sender, UsuarioSeleccionadoEventArgs e)
		{
			// Handlers come off before the reference is dropped, so the discarded search frame can
			// no longer call back into this control.
			this.FrameBusquedaVendedor.OnClosed -= FrameBusquedaVendedor_OnClosed;
			this.FrameBusquedaVendedor.OnUsuarioSeleccionado -= FrameBusquedaVendedor_OnUsuarioSeleccionado;
			this.FrameBusquedaVendedor = null;
			this.FrameEstadisticaVendedor = new FrameEstadisticaVendedor();
			this.FrameEstadisticaVendedor.OnClosed += FrameEstadisticaVendedor_OnClosed;
			// The frame is placed in Host before Initialize runs with the selected user's id.
			Host.Content = FrameEstadisticaVendedor;
			this.FrameEstadisticaVendedor.Initialize(e.Usuario.IdUsuario);
		}

		void FrameEstadisticaVendedor_OnClosed(object sender, EventArgs e)
		{
			this.FrameEstadisticaVendedor.OnClosed -= FrameEstadisticaVendedor_OnClosed;
			this.FrameEstadisticaVendedor = null;
			// A new search frame is built with the same setup as Initialize rather than reusing
			// the old one.
			this.FrameBusquedaVendedor = new RegionBusquedaUsuario();
			this.FrameBusquedaVendedor.CanCreateUsuario = false;
			this.FrameBusquedaVendedor.OnClosed += FrameBusquedaVendedor_OnClosed;
			this.FrameBusquedaVendedor.OnUsuarioSeleccionado += FrameBusquedaVendedor_OnUsuarioSeleccionado;
			Host.Content = FrameBusquedaVendedor;
		}

		void FrameBusquedaVendedor_OnClosed(object sender, System.EventArgs e)
		{
			this.FrameBusquedaVendedor.OnClosed -= FrameBusquedaVendedor_OnClosed;
			this.FrameBusquedaVendedor.OnUsuarioSeleccionado -= FrameBusquedaVendedor_OnUsuarioSeleccionado;
			this.FrameBusquedaVendedor = null;
			Host.Content = null;
			// Raised only after Host has been cleared.
			this.SendOnClosed();
		}



		public event EventHandler OnClosed;

		private void SendOnClosed()
		{
			// The null check skips raising the event when nobody has subscribed.
			if (OnClosed != null)
				OnClosed(this, new EventArgs());
		}
	}
}
