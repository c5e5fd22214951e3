/*
 * Builds a fixed command list with a "new" command and a "delete" command, each with a localized
 * caption and an image key. The constructor calls Initialize, which clears the list and then adds
 * both commands in that order.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    public class ComandosEdicionPresentacion : ListaComandos
    {
        public const int CMD_NUEVO = 1;
        public const int CMD_BORRAR = 2;

        public ComandosEdicionPresentacion()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Any id other than CMD_NUEVO or CMD_BORRAR matches no case, so nothing is added.
        /// </summary>
        private void AddComando(int id)
        {
            switch (id)
            {
                case CMD_NUEVO:
                    {
                        Add(new Comando(id, Strings.Get("sNueva"), "Img_BotNuevaFicha", false));
                        break;
                    }
                case CMD_BORRAR:
                    {
                        Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                        break;
                    }
            }
        }

        private void Initialize()
        {
            Clear();
            AddComando(CMD_NUEVO);
            AddComando(CMD_BORRAR);
        }
    }
}
