/*
 * Builds the fixed set of commands for the label editor. The constructor calls Initialize, which
 * empties the list and adds one Comando per id constant, each with a localized caption and an
 * image resource name.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Etiquetas {
    public class ComandosEdicionEtiquetas : ListaComandos {
        /// <summary>
        /// Ids 0 to 5 identify the commands. Adding a command needs a constant here, a case in
        /// AddComando's switch and a call in Initialize.
        /// </summary>
        public const int CMD_NUEVO = 0;
        public const int CMD_GUARDAR = 1;
        public const int CMD_BORRAR = 2;
        public const int CMD_EXPORTAR = 3;
        public const int CMD_VISTA_PREVIA = 4;
        public const int CMD_PANTALLA_COMPLETA = 5;

        public ComandosEdicionEtiquetas () {
            Initialize ();
        }


        /// <summary>
        /// Ids outside the constants are ignored, so no command is added for them.
        /// </summary>
        private void AddComando (int id) {
            // For example, id 3 yields a Comando with the caption from sExportar and the image
            // Img_BotExportar.
            switch (id) {
                default:
                    break;
                case CMD_NUEVO:
                    this.Add (new Comando (id, Strings.Get ("sNuevaEtiqueta"), "Img_BotNuevaFicha", false));
                    break;
                case CMD_GUARDAR:
                    this.Add (new Comando (id, Strings.Get ("sGuardar"), "Img_BotGuardarAzul", false));
                    break;
                case CMD_BORRAR:
                    this.Add (new Comando (id, Strings.Get ("sBorrarEtiqueta"), "Img_BotBorrarRojo", false));
                    break;
                case CMD_EXPORTAR:
                    this.Add (new Comando (id, Strings.Get ("sExportar"), "Img_BotExportar", false));
                    break;
                case CMD_VISTA_PREVIA:
                    this.Add (new Comando (id, Strings.Get ("sVistaPrevia"), "Img_BotVistaPrevia", false));
                    break;
                case CMD_PANTALLA_COMPLETA:
                    this.Add (new Comando (id, Strings.Get ("sPantallaCompleta"), "Img_BotPantallaCompleta", false));
                    break;
            }
        }

        /// <summary>
        /// Clears first, so calling it again rebuilds the same commands with no duplicates.
        /// </summary>
        public void Initialize () {
            this.Clear ();
            // Commands are added in ascending id order, from CMD_NUEVO to CMD_PANTALLA_COMPLETA.
            AddComando (CMD_NUEVO);
            AddComando (CMD_GUARDAR);
            AddComando (CMD_BORRAR);
            AddComando (CMD_EXPORTAR);
            AddComando (CMD_VISTA_PREVIA);
            AddComando (CMD_PANTALLA_COMPLETA);
        }
    }
}
