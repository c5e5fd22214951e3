/*
 * Builds the list of sale-line commands that the given permissions allow. Initialize clears the
 * list, then checks permission slots 0 to 5 in order. For each one granted it adds the matching
 * command with its localized label and image key, so the list follows the order of the constants.
 * The result tells whether any command was added.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    public class ComandosMenuLinea : ListaComandos
    {

        /// <summary>
        /// Command ids 50 to 55, paired in order with permission slots 0 to 5; the id is stored in
        /// the Comando that is built.
        /// </summary>
        public const int CMD_DescuentoLinea = 50;
        public const int CMD_InvitarLinea = 51;
        public const int CMD_CambiarPrecioLinea = 52;
        public const int CMD_CambiarUdsLinea = 53;
        public const int CMD_BorrarLinea = 54;
        public const int CMD_AbonarLinea = 55;

        /// <summary>
        /// Adds one Comando for a known id; an id outside 50 to 55 adds nothing.
        /// </summary>
        void AddComando(int id)
        {
            switch (id)
            {
                case (CMD_DescuentoLinea):
                    {
                        Add(new Comando(id, Recursos.Strings.Get("sDescuento"), "Img_BotDescuento"));
                    }
                    break;

                case (CMD_InvitarLinea):
                    {
                        Add(new Comando(id, Recursos.Strings.Get("sInvitar"), "Img_BotInvitar"));
                    }
                    break;

                case (CMD_CambiarPrecioLinea):
                    {
                        Add(new Comando(id, Recursos.Strings.Get("sCambiarPrecio"), "Img_BotCambioPrecio"));
                    }
                    break;

                case (CMD_CambiarUdsLinea):
                    {
                        Add(new Comando(id, Recursos.Strings.Get("sCambiarUnidades"), "Img_BotUnidades"));
                    }
                    break;

                case (CMD_BorrarLinea):
                    {
                        Add(new Comando(id, Recursos.Strings.Get("sBorrar"), "Img_BotBorrarRojo"));
                    }
                    break;

                case (CMD_AbonarLinea):
                    {
                        Add(new Comando(id, Recursos.Strings.Get("sAbonar"), "Img_BotAbonarRojo"));
                    }
                    break;
            }
        }


        
        public bool Initialize(ModelPermisosSubTotal permisos)
        {

            // Clearing first makes each call rebuild the list rather than append to it, so
            // repeated calls leave no duplicates.
            Clear();
           
            if (permisos.GetPermiso(0))
            {
                AddComando(CMD_DescuentoLinea);
            }
            if (permisos.GetPermiso(1))
            {
                AddComando(CMD_InvitarLinea);
            }
            if (permisos.GetPermiso(2))
            {
                AddComando(CMD_CambiarPrecioLinea);
            }
            if (permisos.GetPermiso(3))
            {
                AddComando(CMD_CambiarUdsLinea);
            }
            if (permisos.GetPermiso(4))
            {
                AddComando(CMD_BorrarLinea);
            }
            if (permisos.GetPermiso(5))
            {
                AddComando(CMD_AbonarLinea);
            }

            // False when no command is allowed, for example when all six permissions are denied.
            return Count > 0;
        }
    }
}
