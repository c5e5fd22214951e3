/*
 * Builds the document-type command list. It holds four selectable commands: ticket, invoice,
 * packaging and self-service. Each has an empty caption, so only its image key tells them apart on
 * screen.
 */
using DRADEVO.Base;


namespace DRADEVO.Modules.ConsultaVentas
{

    public class ComandosTipoDocumento : ListaComandos
    {
        #region Constantes

        /// <summary>
        /// The ids run from 50 to 53, apart from the 1 and 2 used by the other command lists shown.
        /// </summary>
        public const int CMD_Tiquet = 50;
        public const int CMD_Factura = 51;
        public const int CMD_Envasado = 52;
        public const int CMD_AutoServicio = 53;

        #endregion Constantes

        #region Atributos

        private Comando cmdTiquet;
        private Comando cmdFactura;
        private Comando cmdEnvasado;
        private Comando cmdAutoServicio;

        #endregion Atributos

        #region Constructores

        public ComandosTipoDocumento() : base()
        {
            //Comandos tiposdocumento

            cmdTiquet = new Comando(CMD_Tiquet, "", "Img_BotTipoDocTiquet");
            // Each command gets its own group number, from 1 to 4, so no two commands share a
            // selection group.
            cmdTiquet.SelectionGroup = 1;
            cmdTiquet.CanSelectItem = true;

            cmdFactura = new Comando(CMD_Factura, "", "Img_BotTipoDocVenta");
            cmdFactura.SelectionGroup = 2;
            cmdFactura.CanSelectItem = true;

            cmdEnvasado = new Comando(CMD_Envasado, "", "Img_BotTipoDocEnvasado");
            cmdEnvasado.SelectionGroup = 3;
            cmdEnvasado.CanSelectItem = true;

            cmdAutoServicio = new Comando(CMD_AutoServicio, "", "Img_BotTipoDocAuto");
            cmdAutoServicio.SelectionGroup = 4;
            cmdAutoServicio.CanSelectItem = true;

            // The order of these calls sets the list order: ticket, invoice, packaging,
            // self-service.
            this.Add(cmdTiquet);
            this.Add(cmdFactura);
            this.Add(cmdEnvasado);
            this.Add(cmdAutoServicio);
        }

        #endregion Constructores

    }

}
