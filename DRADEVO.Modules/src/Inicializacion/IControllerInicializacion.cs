/*
 * Describes the startup controller. It exposes its view and a system-test model and is started by
 * Execute.
 */
using System.ComponentModel;
using DRADEVO.Base;

namespace DRADEVO.Modules.Inicializacion
{
    public interface IControllerInicializacion : IController, INotifyPropertyChanged
    {
        IViewInicializacion ViewInicializacion { get; }
        IModelTestSistema ModelTestSistema { get; }

        void Execute();
    }
}
