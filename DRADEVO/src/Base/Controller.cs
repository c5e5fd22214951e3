using DRADEVO.Base;
using System.ServiceModel;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase base para un controlador.
    /// </summary>
    public class Controller : NotifyPropertyClass
    {
        /// <summary>
        /// Obtiene el ViewManager.
        /// </summary>
        public IViewManager ViewManager
        {
            get
            {
                // The view manager is resolved from the container on each access, not cached.
                return Container.Instance.Get<IViewManager>();
            }
        }

        /// <summary>
        /// Cierra un AppController.
        /// </summary>
        /// <param name="args">argumentos personalizados.</param>
        public virtual void Close(object args)
        {
            // Closing only raises OnClosed with the given args. Subclasses that override Close
            // should call the base to keep the notification.
            SendClosed(args);
        }

        private void SendClosed(object args)
        {
            if (OnClosed != null)
            {
                OnClosed(this, new ClosedEventArgs(args));
            }
        }

        /// <summary>
        /// Evento cerrar aplicacion.
        /// </summary>
        public event ClosedEventHandler OnClosed;
    }
}
