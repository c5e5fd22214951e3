/*
 * Builds the command list for the sale-editing toolbar. Initialize clears the list and adds
 * commands according to subtotal permissions, and SetComandoEnabled then toggles commands by id.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    public class ComandosToolBarEdicionVenta : ListaComandos
    {
        /// <summary>
        /// Command ids; AddComando recognizes only these four, and any other id adds nothing.
        /// </summary>
        public const int CMD_DESCUENTOTOTAL = 10;
        public const int CMD_CLIENTE = 20;
        public const int CMD_QUITAR_CLIENTE = 21;
        public const int CMD_TARIFA = 30;

        void AddComando(int id)
        {
            switch (id)
            {
                case CMD_DESCUENTOTOTAL:
                    Comando cmdDescuento = new Comando(id, Strings.Get("sAplicarDescuentoTotal"), "Img_BotDescuento", false);
                    // Only the total-discount command gets CanSelectItem set to true.
                    cmdDescuento.CanSelectItem = true;
                    Add(cmdDescuento);
                    break;
                case CMD_TARIFA:
                    Comando cmdTarifa = new Comando(id, Strings.Get("sCambiarDeTarifa"), "Img_BotTarifas", false);
                    cmdTarifa.CanSelectItem = false;
                    Add(cmdTarifa);
                    break;
                case CMD_CLIENTE:
                    Comando cmdCliente = new Comando(id, Strings.Get("sAsignarUnCliente"), "Img_BotClientes", false);
                    cmdCliente.CanSelectItem = false;
                    Add(cmdCliente);
                    break;
                case CMD_QUITAR_CLIENTE:
                    Comando cmdQuitarCliente = new Comando(id, Strings.Get("sQuitarCliente"), "Img_BotQuitarCliente", false);
                    cmdQuitarCliente.CanSelectItem = false;
                    Add(cmdQuitarCliente);
                    break;
                default:
                    break;

            }
        }

        public void Initialize(DRADEVO.Model.ModelPermisosSubTotal permisos)
        {
            // Clears first, so repeated calls rebuild the list instead of appending duplicates.
            Clear();
            if (permisos.GetPermiso(DRADEVO.Model.ModelPermisosSubTotal.AplicarDescuentoTotal))
            {
                AddComando(CMD_DESCUENTOTOTAL);
            }
            if (permisos.GetPermiso(DRADEVO.Model.ModelPermisosSubTotal.CambiarTarifa))
            {
                AddComando(CMD_TARIFA);
            }
            // The client commands are added regardless of permissions. With neither permission
            // granted, the list holds just assign-client and remove-client, in that order.
            AddComando(CMD_CLIENTE);
            AddComando(CMD_QUITAR_CLIENTE);

        }

        public void SetComandoEnabled(int idComando, bool enable)
        {
            // Updates every command with that id; an unknown id changes nothing.
            foreach (Comando cmd in this)
            {
                if (cmd.Id == idComando)
                {
                    cmd.IsEnabled = enable;
                }
            }
        }
    }
}
