/*
 * Builds the fixed command list for the security record screen: new, delete and save, each with a
 * localized caption and an image key. The constructor calls Initialize, which empties the list and
 * adds the three commands in that order. Save is the only command kept in a field, so callers can
 * reach it through ComandoGuardar.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public class ComandosFichaSeguridad : ListaComandos
    {
        public const int CMD_NUEVA = 1;
        public const int CMD_BORRAR = 2;
        public const int CMD_GUARDAR = 3;

        private Comando cmdGuardar;

        public ComandosFichaSeguridad()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// An id matching none of the three constants falls through the switch and adds nothing.
        /// </summary>
        private void AddComando(int id)
        {
            switch (id) {
                case CMD_NUEVA:
                    Add(new Comando(id, DRADEVO.Recursos.Strings.Get("sNuevo"), "Img_BotNuevaFicha", false));
                    break;
                case CMD_BORRAR:
                    Add(new Comando(id, DRADEVO.Recursos.Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;
                case CMD_GUARDAR:
                    cmdGuardar = new Comando(id, DRADEVO.Recursos.Strings.Get("sGuardar"), "Img_BotGuardarAzul", false);
                    // Save starts disabled; only the instance returned by ComandoGuardar can be
                    // enabled later.
                    cmdGuardar.IsEnabled = false;
                    Add(cmdGuardar);
                    break;
            }
        }

        public void Initialize()
        {
            // Clearing first means repeated calls still leave three commands, and each call
            // replaces cmdGuardar with a new disabled instance.
            this.Clear();
            AddComando(CMD_NUEVA);
            AddComando(CMD_BORRAR);
            AddComando(CMD_GUARDAR);
        }

        public Comando ComandoGuardar
        {
            get { return cmdGuardar; }
        }
    }
}
