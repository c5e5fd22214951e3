/*
 * Builds a fixed command list with two entries, a new command and a delete command, each carrying
 * a localized label and an image key; the constructor clears the list and then adds them in that
 * order.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules
{
	public class ComandosFichaUsuario : ListaComandos
	{
		public const int CMD_NUEVO = 1;
		public const int CMD_BORRAR = 2;

		public ComandosFichaUsuario()
		{
			this.Initialize();
		}

		#region Métodos privados

		private void AddComando(int id)
		{
			// An id that matches neither constant adds nothing.
			switch (id)
			{
				case CMD_NUEVO: this.Add(new Comando(id, Recursos.Strings.Get("sNuevo"), "Img_BotNuevaFicha", false)); break;
				case CMD_BORRAR: this.Add(new Comando(id, Recursos.Strings.Get("sBorrar"), "Img_BotBorrarRojo", false)); break;
			}
		}

		private void Initialize()
		{
			this.Clear();

			this.AddComando(CMD_NUEVO);
			this.AddComando(CMD_BORRAR);
		}

		#endregion
	}
}
