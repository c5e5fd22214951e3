/*
 * Forms the shared base of the initialization models: the view manager, a WPF Dispatcher, the data
 * manager and two data services. OnProgress reports progress and OnInicializacionCompleted reports
 * the end.
 */
using System;
using DRADEVO.Base;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public interface IModelInicializacionBase
    {
        IViewManager ViewManager { get; }
        Dispatcher Dispatcher { get; }

        IGestorData GestorData { get; }

        IDataServiceInicializacion ServiceInicializacion { get; }
        IDataServiceSistema ServiceSistema { get; }

        event EventHandler<InicializacionCompletedEventArgs> OnInicializacionCompleted;

        event System.EventHandler<ProgressEventArgs> OnProgress;

    }
}
