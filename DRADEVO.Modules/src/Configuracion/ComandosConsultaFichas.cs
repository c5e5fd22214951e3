/*
 * Builds the command list for the traceability card query screen. The constructor creates the
 * three commands once, and SetModo rebuilds the visible list from them for each screen mode.
 * SetComandoEnabled switches one command on or off by its ID.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public class ComandosConsultaFichas : ListaComandos
    {
        public const int CMD_CONFIGURACION = 10;
        public const int CMD_NUEVO = 20;
        public const int CMD_EDITAR = 30;

        #region COMANDOS

        private Comando cmdConfiguracion;
        private Comando cmdNuevo;
        private Comando cmdEditar;
        #endregion

        public ComandosConsultaFichas()
        {
            this.cmdConfiguracion = new Comando(CMD_CONFIGURACION, Strings.Get("sConfigurar"), "Img_BotUsuarioConfiguracion", false);
            this.cmdNuevo = new Comando(CMD_NUEVO, Strings.Get("sNuevaFicha"), "Img_BotNuevaFicha", false);
            this.cmdEditar = new Comando(CMD_EDITAR, Strings.Get("sEditarFicha"), "Img_BotEdit", false);
        }

        public void SetModo(FrameConsultaFichasTrazabilidad.Modo modo)
        {
            // Clearing first stops repeated calls from adding the same command twice. Because the
            // same instances are added again, an IsEnabled value set earlier carries over to the
            // new mode.
            this.Clear();

            // A mode with no case below leaves the list empty.
            switch (modo)
            {
                case FrameConsultaFichasTrazabilidad.Modo.Configuracion:
                    this.Add(this.cmdConfiguracion);
                    this.Add(this.cmdNuevo);
                    this.Add(this.cmdEditar);
                    break;

                case FrameConsultaFichasTrazabilidad.Modo.Venta:
                case FrameConsultaFichasTrazabilidad.Modo.Estadistica:
                    this.Add(this.cmdNuevo);
                    this.Add(this.cmdEditar);
                    break;
            }
        }

        public void SetComandoEnabled(int idComando, bool enabled)
        {
            Comando comando = base.GetComandoByID(idComando);

            // A null lookup result is ignored, so the call does nothing in that case.
            if (comando != null)
            {
                comando.IsEnabled = enabled;
            }
        }

    }
}
