/*
 * Builds the command list for a template form, holding one delete command with its text from
 * Strings and an image name.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Etiquetas
{
    public class ComandosFichaPlantilla : ListaComandos
    {
        public ComandosFichaPlantilla()
        {
            Initialize();
        }

        public const int CMD_BORRAR = 1;

        private void AddComando(int id)
        {
            // Any other id adds nothing.
            switch (id)
            {
                case CMD_BORRAR:
                    this.Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;
                default:
                    break;
            }
        }

        public void Initialize()
        {
            // Clearing first keeps repeated calls at one entry.
            this.Clear();
            AddComando(CMD_BORRAR);

        }

    }
}
