/*
 * Describes the sales query controller, which raises property-change notifications, exposes its
 * model and is started by Execute.
 */
using System.ComponentModel;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.ConsultaVentas
{
    public interface IControllerConsultaVentas : IController, INotifyPropertyChanged
    {
        void Execute();
        IModelConsultaVentas Model { get; }
    }
}
