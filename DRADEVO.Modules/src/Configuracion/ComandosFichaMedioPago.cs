/*
 * Builds the command list for the payment-method form. The constructor clears the inherited list
 * and adds a new command and a delete command, each with a localized label and an image key.
 */
namespace DRADEVO.Modules.Configuracion
{
    using DRADEVO.Base;
    using DRADEVO.Model;
    using DRADEVO.Recursos;

    public class ComandosFichaMedioPago : ListaComandos
    {
        public const int CMD_NUEVO = 1;
        public const int CMD_BORRAR = 2;

        #region INICIALIZAR COMANDOS
        public ComandosFichaMedioPago()
        {
            Initialize();
        }

        void AddComando(int id)
        {
            // An id without a case adds nothing, so only CMD_NUEVO and CMD_BORRAR produce a
            // command.
            switch (id)
            {
                case CMD_NUEVO: base.Add(new Comando(id, Strings.Get("sNuevo"), "Img_BotNuevaFicha", false)); break;
                case CMD_BORRAR: base.Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false)); break;
            }
        }

        void Initialize()
        {
            // Clearing first means a second call to Initialize rebuilds the list instead of
            // duplicating the entries.
            this.Clear();

            //mostrar todos los botones
            AddComando(CMD_NUEVO);
            AddComando(CMD_BORRAR);                
        }
        #endregion

    }
}
