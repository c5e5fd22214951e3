namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Mirrors XmlConfigTefComercio property by property, with each value wrapped in a TefParam.
    /// </summary>
    public class TefParamInfoComercio
    {

        /// <summary>
        /// Each property gets its own TefParam, so none is null after construction and no two
        /// properties share an object.
        /// </summary>
        public TefParamInfoComercio()
        {
            IdComercio = new TefParam();
            IdUsuario = new TefParam();
            IdTerminal = new TefParam();
            Password = new TefParam();
            URLServer = new TefParam();
            URLServer2 = new TefParam();
            DirFicheros = new TefParam();
        }
        /// <summary>
        /// Identificador de comercio
        /// </summary>
        public TefParam IdComercio { get; set; }

        /// <summary>
        /// Identificador de usuario
        /// </summary>
        public TefParam IdUsuario { get; set; }

        /// <summary>
        /// Identificador de terminal
        /// </summary>
        public TefParam IdTerminal { get; set; }
       
        /// <summary>
        /// Password
        /// </summary>
        public TefParam Password { get; set; }

        /// <summary>
        /// URL principal del protocolo TEF
        /// </summary>
        public TefParam URLServer { get; set; }
        
        /// <summary>
        /// URL secundaria del protocolo TEF
        /// </summary>
        public TefParam URLServer2 { get; set; }

        /// <summary>
        /// Directorio de ficheros
        /// </summary>
        public TefParam DirFicheros { get; set; }
    }
}
