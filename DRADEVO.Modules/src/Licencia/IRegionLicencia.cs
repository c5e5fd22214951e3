/*
 * License region that switches between connected and offline mode, enables its register and
 * request buttons, and raises OnClosed.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Licencia
{
    public interface IRegionLicencia : IRegion
    {
        void Inicializar();

        event EventHandler<ClosedEventArgs> OnClosed;

        void SetModoSinConexion(string mensajeErrorConexion);

        void SetModoConexion();

        void HabilitarBotonRegistro(bool habilitar);

        void HabilitarBotonCreacionPeticion(bool habilitar);
    }

}
