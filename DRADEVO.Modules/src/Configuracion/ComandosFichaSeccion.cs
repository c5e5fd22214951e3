/*
 * Builds the command list for a section form: new, delete and save, each a Comando with its id, a
 * text looked up in Strings and an image name.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public class ComandosFichaSeccion : ListaComandos
    {
        public ComandosFichaSeccion()
        {
            Initialize();
        }

        public const int CMD_NUEVA = 1;
        public const int CMD_BORRAR = 2;
        public const int CMD_GUARDAR = 3;

        private void AddComando(int id)
        {
            // Ids without a case add nothing, so only the three constants produce entries.
            switch (id)
            {
                case CMD_NUEVA:
                    this.Add(new Comando(id, Strings.Get("sNueva"), "Img_BotNuevaFicha", false));
                    break;
                case CMD_BORRAR:
                    this.Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;
                case CMD_GUARDAR:
                    this.Add(new Comando(id, Strings.Get("sGuardar"), "Img_BotGuardarAzul", false));
                    break;
                default:
                    break;
            }
        }

        public void Initialize()
        {
            // Clearing first means a second call rebuilds the same three entries in the same order
            // instead of adding duplicates.
            this.Clear();
            AddComando(CMD_NUEVA);
            AddComando(CMD_BORRAR);
            AddComando(CMD_GUARDAR);
        }
    }
}
