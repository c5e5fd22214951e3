/*
 * Carries three flags that report how a configuration session ended.
 */
namespace DRADEVO.Modules.Configuracion
{
    public class ResultConfiguracion
    {
        public bool CopiaSeguridadRestaurada { get; set; }
        public bool ConfiguracionCancelada { get; set; }
        public bool IdiomaAplicacionCambiado { get; set; }
    }
}
