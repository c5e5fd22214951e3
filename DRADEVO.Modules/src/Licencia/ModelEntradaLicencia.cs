using DRADEVO.Base;

namespace DRADEVO.Modules.Licencia
{
    /// <summary>
    /// Modelo de datos para la entrada de licencias
    /// </summary>
    public class ModelEntradaLicencia : NotifyPropertyClass
    {
        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public ModelEntradaLicencia()
        {
            // Starts with an empty terminal record so bindings never see a null Terminal. The
            // setter lets the record be replaced.
            this.Terminal = new DRADEVO.Utils.RegistroTerminal();
        }

        /// <summary>
        /// Datos de la terminal 
        /// </summary>
        public DRADEVO.Utils.RegistroTerminal Terminal
        {
            get;
            set;
        }
    }
}
