/*
 * Builds the command list for the sales query view. It holds three commands (abonar, modificar and
 * reimprimir), added in that order, each with its id constant, a localised caption and an image
 * name. One setter per command lets the caller switch each one on or off on its own.
 */
using DRADEVO.Utils;
using System;

namespace DRADEVO.Modules.ConsultaVentas
{
    public class ComandosConsultaVentas : DRADEVO.Base.ListaComandos
    {
        #region Constantes e Instancias

        /// <summary>
        /// These are the ids given to each Comando, so code that receives a command can compare its
        /// id with them.
        /// </summary>
        public const int CMD_ABONAR = 10;
        public const int CMD_MODIFICAR = 20;
        public const int CMD_REIMPRIMIR = 30;

        /// <summary>
        /// The commands are kept as fields so the Enable methods can still reach them after they
        /// have been added to the list.
        /// </summary>
        private DRADEVO.Base.Comando cmdAbonar;
        private DRADEVO.Base.Comando cmdModificar;
        private DRADEVO.Base.Comando cmReimprimir;

        #endregion

        #region Constructor

        public ComandosConsultaVentas()
        {
            cmdAbonar = new DRADEVO.Base.Comando(CMD_ABONAR, DRADEVO.Recursos.Strings.Get("sAbonar"), "Img_MainCargar", false );
            this.Add(cmdAbonar);

            cmdModificar = new DRADEVO.Base.Comando(CMD_MODIFICAR, DRADEVO.Recursos.Strings.Get("sModificar"), "Img_MainEditar" , false);
            this.Add(cmdModificar);

            cmReimprimir = new DRADEVO.Base.Comando(CMD_REIMPRIMIR, DRADEVO.Recursos.Strings.Get("sImprimir"), "Img_MainImprimir" , false);
            this.Add(cmReimprimir);
        }

        #endregion

        #region Operaciones
       
        /// <summary>
        /// This only flips IsEnabled on the command kept in the field, and the other commands are
        /// left as they were.
        /// </summary>
        public void EnableAbonar(Boolean value)
        {
            cmdAbonar.IsEnabled = value;
        }

        public void EnableModificar(Boolean value)
        {
            cmdModificar.IsEnabled = value;
        }

        public void EnableReimprimir(Boolean value)
        {
            cmReimprimir.IsEnabled = value;
        }
        #endregion
    }
}
