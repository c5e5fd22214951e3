/*
 * Builds the toolbar command list for the barcode settings form: a new, a delete and a save
 * command, each with a localized caption and an image key. The constructor calls Initialize, which
 * clears the list and adds the three commands in that order. The save command is created disabled,
 * and a reference to it is kept so callers can enable it later through ComandoGuardar.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public class ComandosFichaCodBarras : ListaComandos
    {
        #region Constantes
        public const int CMD_NUEVA = 1;
        public const int CMD_BORRAR = 2;
        public const int CMD_GUARDAR = 3;
        #endregion

        #region Variables de Miembro
        /// <summary>
        /// Points at the same save command that is in the list, and is replaced each time
        /// Initialize runs.
        /// </summary>
        private Comando cmdGuardar;
        #endregion

        #region Constructores
        public ComandosFichaCodBarras()
            : base()
        {
            Initialize();
        }
        #endregion

        #region Metodos

        /// <summary>
        /// An id other than the three constants adds nothing.
        /// </summary>
        private void AddComando(int id)
        {
            switch (id)
            {
                case CMD_NUEVA: //Nueva
                    this.Add(new Comando(id, Strings.Get("sNuevo"), "Img_BotNuevaFicha", false));
                    break;
                case CMD_BORRAR: //Borrar
                    this.Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;
                case CMD_GUARDAR: //Guardar
                	cmdGuardar = new Comando(id, Strings.Get("sGuardar"), "Img_BotGuardarAzul", false);
                	// Save starts disabled, and only callers holding ComandoGuardar can turn it
                	// on.
                	cmdGuardar.IsEnabled = false;
                    this.Add(cmdGuardar);
                    break;
            }
        }

        #endregion

        #region IComandos Members

        public void Initialize()
        {
            // Clearing first means that calling Initialize again rebuilds the three commands
            // instead of adding duplicates.
            this.Clear();
            
            AddComando(CMD_NUEVA);
            AddComando(CMD_BORRAR);
            AddComando(CMD_GUARDAR);
        }
        
        /// <summary>
        /// Returns the save command created by the most recent Initialize call, which the
        /// constructor has already made.
        /// </summary>
        public Comando ComandoGuardar
        {
        	get{
        		return cmdGuardar;
        	}
        }

        #endregion
    }
}
