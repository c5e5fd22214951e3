/*
 * Builds the fixed command list for the client record. Construction empties the list and adds two
 * commands in a set order: new, then delete. Each command has an id, a text from Strings.Get and
 * an image key.
 */
#region Using

using DRADEVO.Base;
using DRADEVO.Recursos;

#endregion

namespace DRADEVO.Modules.Configuracion
{
    #region ComandosFichaCliente
    public class ComandosFichaCliente : ListaComandos
    {
        #region Constantes

        /// <summary>
        /// Command ids. AddComando switches on these values, so a new id also needs its own case
        /// there.
        /// </summary>
        public const int CMD_NUEVO = 1;
        public const int CMD_BORRAR = 2;

        #endregion

        #region Constructor

        public ComandosFichaCliente()
        {
            Initialize();
        }

        #endregion

        #region Inicializar

        private void AddComando(int id)
        {
            // An id with no matching case falls through and adds nothing to the list.
            switch (id)
            {
                case CMD_NUEVO:
                    Add(new Comando(id, Strings.Get("sNuevo"), "Img_BotNuevaFicha", false));
                    break;
                case CMD_BORRAR:
                    Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;
            }
        }

        private void Initialize()
        {
            // Clearing first means the list holds exactly these two commands, in this order, even
            // if Initialize runs on a list that already has entries.
            this.Clear();
            AddComando(CMD_NUEVO);
            AddComando(CMD_BORRAR);
        }

        #endregion
    }

    #endregion
}
