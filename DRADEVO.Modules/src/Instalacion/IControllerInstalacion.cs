/*
 * Installation controller contract that owns the installation view and raises property changes; it
 * runs the wizard through Execute, step navigation with untyped arguments, Restart and
 * CloseInstallation.
 */
using System.ComponentModel;
using DRADEVO.Base;

namespace DRADEVO.Modules.Instalacion
{
    public interface IControllerInstalacion : IController, INotifyPropertyChanged
    {
        IViewInstalacion ViewInstalacion { get; }

        void Execute();
        void Restart();
        void NextStep(params object[] parametros);
        void PreviousStep(params object[] parametros);
        void CloseInstallation();
    }
}
