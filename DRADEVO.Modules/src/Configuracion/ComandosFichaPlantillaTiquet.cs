/*
 * Builds the fixed command list for a ticket-template form: New, Delete and Save, each with a
 * localized caption and an image key. Save is kept in a field and exposed through ComandoGuardar,
 * so callers can reach it after it has been created disabled.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public class ComandosFichaPlantillaTiquet : ListaComandos
    {

        public const int CMD_NUEVA = 1;
        public const int CMD_BORRAR = 2;
        public const int CMD_GUARDAR = 3;

        private Comando cmdGuardar;

        public ComandosFichaPlantillaTiquet()
        {
            Initialize();
        }

        private void AddComando(int id)
        {
            switch (id)
            {
                case CMD_NUEVA:
                    this.Add(new Comando(id, Strings.Get("sNuevo"), "Img_BotNuevaFicha", false));
                    break;

                case CMD_BORRAR:
                    this.Add(new Comando(id, Strings.Get("sBorrar"), "Img_BotBorrarRojo", false));
                    break;

                case CMD_GUARDAR:
                    // Save starts disabled. Initialize replaces this field with a fresh disabled
                    // instance, so a reference taken from ComandoGuardar before a
                    // re-initialization no longer belongs to the list.
                    cmdGuardar = new Comando(id, Strings.Get("sGuardar"), "Img_BotGuardarAzul", false);
                    cmdGuardar.IsEnabled = false;
                    this.Add(cmdGuardar);
                    break;
            }
        }

        public void Initialize()
        {
            this.Clear();

            AddComando(CMD_NUEVA);
            AddComando(CMD_BORRAR);
            AddComando(CMD_GUARDAR);
        }

        public Comando ComandoGuardar
        {
            get { return cmdGuardar; }
        }
    }
}
