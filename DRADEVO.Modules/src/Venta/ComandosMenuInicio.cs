/*
 * Builds the start-menu command list. Each known identifier maps to one command with a localized
 * label and an image resource key. Initialize rebuilds the list in a fixed order and adds the
 * entry and exit registration commands only when presence control is on.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Colección de comandos del menú principal.
    /// </summary>
    public class ComandosMenuInicio : ListaComandos
    {
        /// <summary>
        /// Identifiers identify the chosen command; their numeric order does not set the menu
        /// order, which Initialize fixes.
        /// </summary>
        public const int CMD_REGISTROENTRADA = 10;
        public const int CMD_REGISTROSALIDA = 20;
        public const int CMD_CONSULTAVENTAS = 25;
        public const int CMD_CONFIGURACION = 30;
        public const int CMD_SALIR = 35;

        private void AddComando(int id)
        {
            // An identifier outside these five constants matches no case and adds nothing.
            switch ( id)
            {
                case CMD_REGISTROENTRADA:
                    Add(new Comando(id, Strings.Get("sRegistrarEntrada"), "Img_BEntradaVendedor"));
                    break;

                case CMD_REGISTROSALIDA:
                    Add(new Comando(id, Strings.Get("sRegistrarSalida"), "Img_BSalidaVendedor"));
                    break;

                case CMD_CONSULTAVENTAS:
                    Add(new Comando(id, Strings.Get("sConsultaVentas"), "Img_BConsultaVentas"));
                    break;

                case CMD_CONFIGURACION:
                    Add(new Comando(id, Strings.Get("sConfiguracion"), "Img_BConfig"));
                    break;

                case CMD_SALIR:
                    Add(new Comando(id, Strings.Get("sSalirPrograma"), "Img_BSalirPrograma"));
                    break;
            }
        }

        public void Initialize(bool usarControlPresencia)
        {
            // The list is cleared first, so repeated calls rebuild it instead of appending
            // duplicates.
            Clear();
            if (usarControlPresencia)
            {
                AddComando(ComandosMenuInicio.CMD_REGISTROENTRADA);
                AddComando(ComandosMenuInicio.CMD_REGISTROSALIDA);
            }
            // Configuration is added before sales query even though its identifier is larger,
            // giving the order entry, exit, configuration, sales query, quit (or the last three
            // alone without presence control).
            AddComando(ComandosMenuInicio.CMD_CONFIGURACION);
            AddComando(ComandosMenuInicio.CMD_CONSULTAVENTAS);
            AddComando(ComandosMenuInicio.CMD_SALIR);
        }
    }
}
