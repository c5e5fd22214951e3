/*
 * Holds the eight subtotal-screen actions as selectable commands whose checked state mirrors
 * permissions loaded from ModelPermisosSubTotal. The constructor loads the model first and then
 * reads each permission by command id; GuardarCambios writes every command's state back under the
 * same id and then persists the model in one call.
 */
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
	public class PermisosSubtotal : ListaComandos
	{
		private ModelPermisosSubTotal model;

		public PermisosSubtotal()
		{
			model = new ModelPermisosSubTotal();
			model.Load();

			// Each Comando id, 0 to 7, is the key passed to GetPermiso and SetPermiso, so
			// renumbering an entry changes which stored permission it reads and writes.
			Comando permiso = new Comando(0, Strings.Get("sAplicarDtoLinea"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);

			permiso = new Comando(1, Strings.Get("sDejarPrecioACero"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);

			permiso = new Comando(2, Strings.Get("sCambiarPrecioLinea"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);

			permiso = new Comando(3, Strings.Get("sCambiarUnidadesLinea"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);

			permiso = new Comando(4, Strings.Get("sBorrarLinea"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);

			permiso = new Comando(5, Strings.Get("sAbonarLinea"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);

			permiso = new Comando(6, Strings.Get("sCambiarDeTarifa"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);

			permiso = new Comando(7, Strings.Get("sAplicarDescuentoTotal"));
			permiso.IsSelected = model.GetPermiso(permiso.Id);
			Add(permiso);
		}

		public void GuardarCambios()
		{
			// All commands are written back, changed or not, before the single save.
			foreach (Comando c in this)
			{
				model.SetPermiso(c.Id, c.IsSelected);
			}

			model.GuardarCambios();
		}
	}
}
