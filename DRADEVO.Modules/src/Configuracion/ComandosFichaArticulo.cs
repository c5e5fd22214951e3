/*
 * Builds the item-form command list with a "new" command and a "delete" command. Initialize is
 * public and clears the list before adding both, so calling it again rebuilds the list instead of
 * duplicating entries. SetComandosModoFichaExtendida then shows or hides both commands together.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;


namespace DRADEVO.Modules.Configuracion
{
    public class ComandosFichaArticulo : ListaComandos
    {
        public const int CMD_NUEVO = 1;
        public const int CMD_BORRAR = 2;

        public ComandosFichaArticulo()
            : base()
        {
            Initialize();
        }

        private void AddComando(int id)
        {
            switch (id)
            {
                case CMD_NUEVO:
                    {
                        Add(new Comando(id, Strings.Get("sNuevo"), "Img_BotNuevaFicha", false));
                        break;
                    }
                case CMD_BORRAR:
                    {
                        Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                        break;
                    }
            }
        }

        public void Initialize()
        {
            Clear();
            AddComando(CMD_NUEVO);
            AddComando(CMD_BORRAR);
        }

        public void SetComandosModoFichaExtendida(bool modoFichaExtendida)
        {
            // Both commands are visible only when extended mode is on, and both are hidden when it
            // is off.
            GetComandoByID(CMD_NUEVO).IsVisible = modoFichaExtendida;
            GetComandoByID(CMD_BORRAR).IsVisible = modoFichaExtendida;
        }
    }
}
