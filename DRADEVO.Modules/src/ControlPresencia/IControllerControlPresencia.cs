/*
 * Describes the attendance controller, which is started by Execute with an untyped argument.
 */
using System.ComponentModel;
using DRADEVO.Base;

namespace DRADEVO.Modules.ControlPresencia
{
    public interface IControllerControlPresencia : IController, INotifyPropertyChanged
    {
        void Execute(object args);
    }
}
