/*
 * License controller contract with property-change notification, started by Execute with an
 * untyped argument.
 */
using System.ComponentModel;
using DRADEVO.Base;
using DRADEVO.Modules.Inicializacion;

namespace DRADEVO.Modules.Licencia
{
    public interface IControllerLicencia : IController, INotifyPropertyChanged
    {
        void Execute(object args);
    }
}
