/*
 * Wraps the stored sales permissions as a list of selectable commands. The constructor loads the
 * model and adds six commands whose Ids, 0 to 5, double as permission indexes, each preselected
 * from model.GetPermiso. GuardarCambios writes every command's selection back by Id and then
 * persists the model.
 */
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;

//PROPOSITO: Propiedades de los permisos de venta.


namespace DRADEVO.Modules.Configuracion
{
    public class PermisosVenta : ListaComandos
    {
        #region
        private ModelPermisosVenta model;
        #endregion

        #region
        public PermisosVenta()
        {
            model = new ModelPermisosVenta();
            model.Load();

            Comando comando = new Comando(0, Strings.Get("sVenderArticulosPesComoNoPesad"));
            comando.IsSelected = model.GetPermiso(0);
            this.Add(comando);

            comando = new Comando(1, Strings.Get("sVenderArticulosNoPesComoPes"));
            comando.IsSelected = model.GetPermiso(1);
            this.Add(comando);

            comando = new Comando(2, Strings.Get("sVenderArticulosVarios"));
            comando.IsSelected = model.GetPermiso(2);
            this.Add(comando);

            comando = new Comando(3, Strings.Get("sCambiarPrecioArticulosExist"));
            comando.IsSelected = model.GetPermiso(3);
            this.Add(comando);

            comando = new Comando(4, Strings.Get("sEntrarPLULocalizarArtic"));
            comando.IsSelected = model.GetPermiso(4);
            this.Add(comando);

            comando = new Comando(5, Strings.Get("sEntrarCodLocalizarArtic"));
            comando.IsSelected = model.GetPermiso(5);
            this.Add(comando);
        }

        public void GuardarCambios()
        {
            // Writing back by comando.Id keeps each selection paired with the index it was read
            // from, whatever the list order; persisting is left to the single model.GuardarCambios
            // call after the loop.
            foreach (Comando comando in this)
                model.SetPermiso(comando.Id, comando.IsSelected);

            model.GuardarCambios();
        }
        #endregion
    }
}
