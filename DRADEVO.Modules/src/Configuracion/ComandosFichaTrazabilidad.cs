/*
 * Builds the command list for the traceability sheet: a New command and a Delete command, each
 * with a localized caption and an image key, added by Initialize when the object is constructed.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
   public class ComandosFichaTrazabilidad: ListaComandos
   {
	   #region Constantes

      public const int CMD_NUEVO = 1;
      public const int CMD_BORRAR = 2;
      #endregion

      #region Constructors

      public ComandosFichaTrazabilidad()
      {
         this.Initialize();
      }
      
      #endregion
      
      #region Metodos

      private void AddComando(int id)
      {
			switch(id)
			{
				case CMD_NUEVO:
					this.Add(new Comando(id, Strings.Get("sNueva"), "Img_BotNuevaFicha", false));
					break;
				case CMD_BORRAR:
					this.Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
					break;
				default:
					break;
			}
      }

      /// <summary>
      /// Public, so a caller can rebuild the list. The Clear at the start keeps a second call from
      /// leaving four commands instead of two.
      /// </summary>
      public void Initialize()
      {
         this.Clear();
         this.AddComando(CMD_NUEVO);
         this.AddComando(CMD_BORRAR);
      }

      #endregion

   }
}
