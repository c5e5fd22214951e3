/*
 * Describes a system-date frame that is set up from a date model and can be shown, hidden and
 * disposed.
 */
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameConfiguracionFechaSistema
    {
        void Inicializar(IModelFechaSistema model);
        void Show();
        void Hide();

        void Dispose();
    }
}
