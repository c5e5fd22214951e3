/*
 * Builds a fixed command list of three commands (new, delete, save), each with a localized caption
 * and an image resource key. The constructor runs Initialize, and Initialize clears the list
 * before adding, so a later call rebuilds the same three entries instead of duplicating them.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public class ComandosFichaFamilia : ListaComandos
    {
        public const int CMD_NUEVA = 1;
        public const int CMD_BORRAR = 2;
        public const int CMD_GUARDAR = 3;
        // Names RegionFichaFamilia uses for the same commands.
        public const int NUEVA = CMD_NUEVA;
        public const int ELIMINAR = CMD_BORRAR;
        public const int GUARDAR = CMD_GUARDAR;

        public ComandosFichaFamilia()
        {
            Initialize();
        }

        /// <summary>
        /// Only the three CMD_ ids add an entry; any other id matches no case and adds nothing.
        /// </summary>
        private void AddComando(int id)
        {
            switch (id)
            {
                case CMD_NUEVA:
                    Add(new Comando(id, Strings.Get("sNueva"), "Img_BotNuevaFicha", false));
                    break;
                case CMD_BORRAR:
                    Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;
                case CMD_GUARDAR:
                    Add(new Comando(id, Strings.Get("sGuardar"), "Img_BotGuardarAzul", false));
                    break;
            }
        }

        public void Initialize()
        {
            Clear();

            AddComando(CMD_NUEVA);
            AddComando(CMD_BORRAR);
            AddComando(CMD_GUARDAR);
        }
    }
}
