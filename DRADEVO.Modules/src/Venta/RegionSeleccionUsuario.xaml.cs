/*
 * Turns taps on a paged user list into OnVendedorSeleccionado events carrying the user, a menu
 * flag and the tap position. Nothing is raised while the region is disabled. Two layout presets
 * size the list, its items, its styles and the paginator for a start-up screen or the sale screen.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
	/// <summary>
	/// Event data for a user selection: the user, whether a menu was requested, and the position
	/// reported by the list.
	/// </summary>
	public class UsuarioSeleccionadoEventArgs : EventArgs
	{
		public UsuarioSeleccionadoEventArgs(Entities.Usuario usuario, bool showMenu, Point posicion)
		{
			this.Usuario = usuario;
			this.ShowMenu = showMenu;
			this.Posicion = posicion;
		}

		public Entities.Usuario Usuario { get; private set; }
		public bool ShowMenu { get; private set; }
		public Point Posicion { get; private set; }
	}

	/// <summary>
	/// Lógica de interacción para RegionSeleccionUsuario.xaml
	/// </summary>
	public partial class RegionSeleccionUsuario : UserControl, IRegionSeleccionUsuario
	{
		#region Private members

		/// <summary>
		/// These flags mirror what is shown. The setters touch Opacity or Visibility only when the
		/// value actually changes.
		/// </summary>
		private bool isRegionEnabled = true;
		private bool isRegionVisible = true;

		#endregion

		#region Constructor

		public RegionSeleccionUsuario()
		{
			InitializeComponent();

			this.listBoxUsuarios.ItemSelelected += new DRADEVO.Base.ItemSelectedEventHandler(listBoxUsuarios_ItemSelelected);
		}

		#endregion

		#region Properties

		public bool IsRegionEnabled
		{
			get { return this.isRegionEnabled; }
			set
			{
				if (this.isRegionEnabled != value)
				{
					this.isRegionEnabled = value;

					// A disabled region is only dimmed. Taps are ignored by the IsRegionEnabled
					// check in the selection handler.
					if (this.isRegionEnabled) this.Opacity = 1.0;
					else this.Opacity = 0.5;
				}
			}
		}

		public bool IsRegionVisible
		{
			get { return this.isRegionVisible; }
			set
			{
				if (this.isRegionVisible != value)
				{
					this.isRegionVisible = value;

					// Hidden keeps the region's layout space, unlike Collapsed.
					if (this.isRegionVisible) this.Visibility = Visibility.Visible;
					else this.Visibility = Visibility.Hidden;
				}
			}
		}

		#endregion

		#region Private methods

		private void listBoxUsuarios_ItemSelelected(object sender, DRADEVO.Base.ItemSelectedEventArgs e)
		{
			if (this.IsRegionEnabled && this.OnVendedorSeleccionado != null)
			{
				// A tap on the panel named "PanelText" requests a menu, and any other panel
				// selects without one. The value is cast with "as", so a non-Usuario item arrives
				// as a null user.
				if (e.NameSelectedPanel == "PanelText") this.SendVendedorSeleccionado(e.Value as Entities.Usuario, true, e.Position);
				else this.SendVendedorSeleccionado(e.Value as Entities.Usuario, false, e.Position);
			}
		}

		private void SendVendedorSeleccionado(Entities.Usuario usuario, bool showMenu, Point posicion)
		{
			if (this.OnVendedorSeleccionado != null) this.OnVendedorSeleccionado(this, new UsuarioSeleccionadoEventArgs(usuario, showMenu, posicion));
		}

		#endregion

		#region IRegionSeleccionUsuario

		public event EventHandler<UsuarioSeleccionadoEventArgs> OnVendedorSeleccionado;

		/// <summary>
		/// Large layout: a 900x444 list with 128x148 items, and a paginator of the same height
		/// offset 50.
		/// </summary>
		public void SetModoSeleccionAlInicio()
		{
			this.listBoxUsuarios.Width = 900.0;
			this.listBoxUsuarios.Height = 444.0;
			this.listBoxUsuarios.ItemSize = new System.Windows.Size(128.0, 148.0);
			this.listBoxUsuarios.ItemStyle = (Style)this.FindResource("StyleVendedorBig");
			this.listBoxUsuarios.ItemEmptyStyle = (Style)this.FindResource("StyleVendedorBigEmpty");
			this.paginador.Margin = new System.Windows.Thickness(50.0, 0.0, 0.0, 0.0);
			this.paginador.Height = 444.0;
		}

		/// <summary>
		/// Compact strip for the sale screen: 105 high with 76x105 items, and the paginator offset
		/// 20.
		/// </summary>
		public void SetModoSeleccionVenta()
		{
			this.listBoxUsuarios.Width = 800.0;
			this.listBoxUsuarios.Height = 105.0;
			this.listBoxUsuarios.ItemSize = new System.Windows.Size(76.0, 105.0);
			this.listBoxUsuarios.ItemStyle = (Style)this.FindResource("StyleVendedor");
			this.listBoxUsuarios.ItemEmptyStyle = (Style)this.FindResource("StyleVendedorEmpty");
			this.paginador.Margin = new System.Windows.Thickness(20.0, 0.0, 0.0, 0.0);
			this.paginador.Height = 105.0;
		}

		/// <summary>
		/// Changes only the list size; item size, styles and the paginator are left as the last
		/// preset set them.
		/// </summary>
		public void SetListBoxSize(double width, double height)
		{
			this.listBoxUsuarios.Width = width;
			this.listBoxUsuarios.Height = height;
		}

        #endregion
    }
}
