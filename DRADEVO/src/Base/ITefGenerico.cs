using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Base
{
    /// <summary>
    /// Interface para controlar un Driver que se comunique con un Dll externo.
    /// </summary>
	public interface ITefGenerico
	{
        /// <summary>
        /// Estructura que guarda los valores no constantes de los parámetros a enviar.
        /// </summary>
        TefParams ParametersDll { get; set; }
	}
}
