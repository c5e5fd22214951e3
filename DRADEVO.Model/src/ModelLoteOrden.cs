/*
 * Tracks the current batch code and its order number for the UI, raises change notifications, and
 * keeps the order in step with the batch data service. Each service call takes an online flag.
 * When an online call fails with a connection error, the shared connection state is switched
 * offline and the same operation is repeated once in offline mode. Other errors are shown in a
 * message box.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ModelLoteOrden : NotifyPropertyClass, IModelLoteOrden
    {
        private string lote;
        private int orden;

        /// <summary>
        /// The setter is private, so the batch changes only through the methods below. It also
        /// raises LabelLoteOrden because that label is derived from both fields.
        /// </summary>
        public string Lote
        {
            get { return lote; }
            private set 
            { 
                lote = value;
                SendPropertyChanged("Lote");
                SendPropertyChanged("LabelLoteOrden");
            }
        }

        /// <summary>
        /// Like Lote, this raises LabelLoteOrden as well as its own name.
        /// </summary>
        public int Orden
        {
            get { return orden; }
            private set 
            { 
                orden = value;
                SendPropertyChanged("Orden");
                SendPropertyChanged("LabelLoteOrden");
            }
        }

        /// <summary>
        /// Formatea la propiedad para mostrar el lote y la orden (en caso de que tenga lote)
        /// </summary>
        public string LabelLoteOrden
        {
            get
            {
                // For example, batch "A12" with order 3 gives "A12 - 3"; without a batch the label
                // is empty whatever the order.
                if (!string.IsNullOrEmpty(lote))
                {
                    return string.Format("{0} - {1}", lote.ToString(), orden.ToString());
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Añade un lote y almacena su orden
        /// </summary>
        public void FijarLote(string lote, bool isOnLine)
        {
            var serviceLote = Container.Instance.Get<IDataServiceLote>();

            // The batch is set before asking the service, so it stays set even if the order lookup
            // fails.
            Lote = lote;
            try
            {
                Orden = serviceLote.GetNextOrden(lote, isOnLine);
            }
            catch (System.Exception ex)
            {
                // The retry passes false, so this branch cannot run a second time.
                if (isOnLine && SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    FijarLote(lote, false);
                }
                else
                {
                    var viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    // On any other error the order falls back to 1.
                    Orden = 1;
                }
            }
        }

        /// <summary>
        /// Añade un lote y fija su orden
        /// </summary>
        public void FijarOrden(int orden, bool isOnLine)
        {            
            var serviceLote = Container.Instance.Get<IDataServiceLote>();

            Orden = orden;
            try
            {
                // The saved value is one less than the order shown. IncrementarOrden uses the same
                // offset: with order 5 it saves 5 and then shows 6, which FijarOrden(6) would also
                // save as 5.
                serviceLote.SetOrden(Lote, Orden - 1, isOnLine);
            }
            catch (System.Exception ex)
            {
                if (isOnLine && SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    FijarOrden(orden, false);
                }
                else
                {
                    var viewManager = Container.Instance.Get<IViewManager>();
                    // The new order stays set even though saving it failed.
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// Elimina el lote y su orden
        /// </summary>
        public void QuitarLote()
        {
            // Clearing both fields also empties LabelLoteOrden.
            Lote = "";
            Orden = 0;
        }

        /// <summary>
        /// Guarda el lote y su orden, incrementándola        
        /// </summary>        
        public void IncrementarOrden(bool isOnLine)
        {
            var serviceLote = Container.Instance.Get<IDataServiceLote>();
            try
            {
                // Saving happens before the increment, so if SetOrden throws an error that is not
                // a connection error, the order is left unchanged.
                serviceLote.SetOrden(Lote, Orden, isOnLine);
                Orden = Orden + 1;       
            }
            catch (System.Exception ex)
            {
                if (isOnLine && SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    // The offline fallback retries the save offline, which then increments the order.
                    IncrementarOrden(false);
                }
                else
                {
                    var viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }
    }
}
