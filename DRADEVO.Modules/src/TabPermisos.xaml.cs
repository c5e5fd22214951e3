/*
 * Permissions tab that sets its two captions and binds the subtotal and sale permission lists for
 * editing; saving is left to the list objects.
 */
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules
{
	/// <summary>
	/// Interaction logic for TabPermisos.xaml
	/// </summary>
	public partial class TabPermisos : UserControl
	{
		public TabPermisos()
		{
			this.InitializeComponent();
			tbAccionesSubTotal.Text = Strings.Get("sAccionesPermitidasSubTotal");
			tbAccionesVenta.Text = Strings.Get("sAccionesPermitidasVenta");
		}

		public void Initialize(PermisosSubtotal permisosSubTotal, PermisosVenta permisosVenta)
		{
			// The lists are bound directly, so checking an item changes the command objects that
			// GuardarCambios later reads.
			ListBoxPermisosSubTotal.ItemsSource = permisosSubTotal;
			ListBoxPermisosVenta.ItemsSource = permisosVenta;
		}
	}
}
