/*
 * Builds the command list for the currency sheet. The constructor clears the inherited list and
 * then adds a New command and a Delete command, in that order, each with a localized caption and
 * an image key.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
   public class ComandosFichaMoneda: ListaComandos
   {
      #region Constantes

      public const int CMD_NUEVO = 1;      
      public const int CMD_BORRAR = 2;      
      #endregion

      #region Constructors

      public ComandosFichaMoneda()
      {
         this.Initialize();
      }
            
      #endregion
 
      #region Metodos

      /// <summary>
      /// Ids without a matching case fall to default and add nothing, so the list can only hold New
      /// and Delete.
      /// </summary>
      private void AddComando(int id)
      {
			switch(id)
			{
				case CMD_NUEVO:
					this.Add(new Comando(id, Strings.Get("sNuevo"), "Img_BotNuevaFicha", false));
					break;                
				case CMD_BORRAR:
					this.Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
					break;                
				default:
					break;
			}
      }
            
      private void Initialize()
      {
         // Clearing first means the list always holds exactly the two commands after construction.
         this.Clear();
         this.AddComando(CMD_NUEVO);         
         this.AddComando(CMD_BORRAR);
      }
            
      #endregion
   }
}
