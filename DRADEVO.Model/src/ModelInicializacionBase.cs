using System;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Base de los pasos de inicializacion: servicios, progreso y fin, devueltos al hilo que crea
    /// el modelo a traves de su Dispatcher, o al que se le asigne si se crea fuera de la interfaz.
    /// </summary>
    public abstract class ModelInicializacionBase : IModelInicializacionBase
    {
        protected ModelInicializacionBase()
        {
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            this.GestorData = new GestorData();
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public Dispatcher Dispatcher { get; set; }

        public IGestorData GestorData { get; protected set; }

        public IDataServiceInicializacion ServiceInicializacion
        {
            get { return Container.Instance.Get<IDataServiceInicializacion>(); }
        }

        public IDataServiceSistema ServiceSistema
        {
            get { return Container.Instance.Get<IDataServiceSistema>(); }
        }

        public event EventHandler<InicializacionCompletedEventArgs> OnInicializacionCompleted;

        public event EventHandler<ProgressEventArgs> OnProgress;

        protected void SendOnProgress(int currentStep, int maxStep)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (OnProgress != null)
                    OnProgress(this, new ProgressEventArgs(currentStep, maxStep));
            }));
        }

        protected void SendOnInicializacionCompleted(bool ok)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (OnInicializacionCompleted != null)
                    OnInicializacionCompleted(this, new InicializacionCompletedEventArgs(ok));
            }));
        }

        protected void ShowMessageError(Exception ex)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }));
        }
    }
}
