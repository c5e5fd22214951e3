/*
 * Builds the command list for a record form: New, Delete and Save, each with a localized caption
 * and an image key, added in that order. The Save command is also kept in a field so its enabled
 * state can be changed later; it starts disabled.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
	public class ComandosFicha : ListaComandos
	{
        public const int CMD_NUEVO = 1;
        public const int CMD_BORRAR = 2;
        public const int CMD_GUARDAR = 3;
        public const int CMD_SALIR = 10;

        /// <summary>
        /// Set only when the Save case of AddComando runs; EnableGuardar dereferences it, so
        /// Initialize must have run first.
        /// </summary>
        Comando cmdGuardar = null;
        
		public ComandosFicha()
		{
            Initialize();
		}

        /// <summary>
        /// An id that matches none of the cases adds nothing to the list.
        /// </summary>
        void AddComando(int id)
        {
            switch (id)
            {
                case CMD_NUEVO:
                    this.Add(new Comando(id,
                        Strings.Get("sNuevo"),
                        "Img_BotNuevaFicha", false));
                    break;
                case CMD_BORRAR:
                    this.Add(new Comando(id,
                        Strings.Get("sBorrar"),
                        "Img_BotBorrarRojo", false));
                    break;
                case CMD_GUARDAR:
                    cmdGuardar = new Comando(id,
                        Strings.Get("sGuardar"),
                        "Img_BotGuardarAzul", false);
                    cmdGuardar.IsEnabled = false;
                    this.Add(cmdGuardar);
                    break;
            }
        }

        public void Initialize()
        {
            // Clearing first lets Initialize run again without duplicate entries; each call also
            // creates a new Save command and replaces cmdGuardar.
            this.Clear();
            AddComando(CMD_NUEVO);
            AddComando(CMD_BORRAR);
            AddComando(CMD_GUARDAR);
        }

        /// <summary>
        /// Acts on the Save command from the most recent Initialize call.
        /// </summary>
        public void EnableGuardar(bool value)
        {
            cmdGuardar.IsEnabled = value;
        }

	}
}
