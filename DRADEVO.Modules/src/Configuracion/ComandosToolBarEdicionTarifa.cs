/*
 * Builds the toolbar command list for tariff editing. The constructor clears the inherited list
 * and then adds the "new" and "delete" commands, each with a localized caption, an image key and a
 * false flag.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public class ComandosToolBarEdicionTarifa : ListaComandos
    {
        public const int CMD_NUEVA_TARIFA = 1;
        public const int CMD_BORRAR_TARIFA = 2;
        

        public ComandosToolBarEdicionTarifa()
            : base()
        {
            Initialize();
        }

        private void Initialize()
        {
            Clear();
            AddComando(CMD_NUEVA_TARIFA);
            AddComando(CMD_BORRAR_TARIFA);
        }

        private void AddComando(int id)
        {
            // Ids other than the two constants fall through the switch and add nothing to the
            // list.
            switch (id)
            {
                case CMD_NUEVA_TARIFA:
                    Add(new Comando(id, Strings.Get("sNueva"), "Img_BotNuevaFicha", false));
                    break;
                case CMD_BORRAR_TARIFA:
                    Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;
            }
        }
    }
}
