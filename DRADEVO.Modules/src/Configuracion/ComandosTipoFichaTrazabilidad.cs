/*
 * Builds a command list holding a single delete command. Initialize is public and clears the list
 * before adding, so calling it again rebuilds the list rather than adding a second entry.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
	public class ComandosTipoFichaTrazabilidad : ListaComandos
	{
		public const int CMD_BORRAR = 1;

		public ComandosTipoFichaTrazabilidad()
		{
			this.Initialize();
		}

		#region Métodos privados

		private void AddComando(int id)
		{
			switch (id)
			{
				case CMD_BORRAR: this.Add(new Comando(id, Recursos.Strings.Get("sBorrar"), "Img_BotBorrarRojo", false)); break;
			}
		}

		public void Initialize()
		{
			this.Clear();

			this.AddComando(CMD_BORRAR);
		}

		#endregion
	}
}
