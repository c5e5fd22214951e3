/*
 * Contract that raises INotifyPropertyChanged and has settable TipoConexion, TreeSourceBalanzas,
 * NumeroBalanza and NumeroBalanzaServidor.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public interface IModelConfiguracionRed : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Inicializa las propiedades del modelo
        /// </summary>
        void Inicializar();

        /// <summary>
        /// Held as a short code rather than an enum.
        /// </summary>
        short TipoConexion { get; set; }
        TreeSourceBalanzas TreeSourceBalanzas { get; set; }
        int NumeroBalanza { get; set; }
        int NumeroBalanzaServidor { get; set; }
    }
}
