/*
 * Runs text searches on a thread-pool thread and reports the results on the dispatcher of the
 * thread that built the object. Each call to Buscar gets a new Guid. Starting a new search while
 * one runs adds the previous Guid to the cancelled list, and the worker checks that list before
 * and after calling the subclass's GetValues so that stale results are dropped. Completion events,
 * error messages and the clearing of search state are all posted back to the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace DRADEVO.Base
{
    public abstract class GenericBusquedaDescripcion<TEntidad> where TEntidad : IEntidad, new()
    {
        Guid currentIdBusqueda;
        bool isSearching;
        Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        List<Guid> busquedasCanceladas;

        public GenericBusquedaDescripcion()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            busquedasCanceladas = new List<Guid>();
        }

        public Dispatcher Dispatcher
        {
            get;
            private set;
        }

        public void Buscar(string texto)
        {
            // Only the previous search's Guid is marked as cancelled; its worker keeps running
            // until its next check.
            if (isSearching)
            {
                Cancelar();
            }

            currentIdBusqueda = Guid.NewGuid();
            isSearching = true;
            InputBusqueda inputBusqueda = new InputBusqueda()
            {
                IdBusqueda = currentIdBusqueda,
                TextoABuscar = texto
            };

            ThreadPool.QueueUserWorkItem(ExecuteBusqueda, inputBusqueda);
        }

        public void Cancelar()
        {
            busquedasCanceladas.Add(currentIdBusqueda);
        }

        public event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;

        void ExecuteBusqueda(object state)
        {
            InputBusqueda inputBusqueda = state as InputBusqueda;

            IList<TEntidad> result = null;
            // Checking before GetValues skips the query when a newer search has already started.
            if (!IsBusquedaCancelada(inputBusqueda.IdBusqueda))
            {
                result = GetValues(inputBusqueda.TextoABuscar);
            }

            // A null result from GetValues raises no event.
            if (result != null && !IsBusquedaCancelada(inputBusqueda.IdBusqueda))
            {
                SendBusquedaFinalizada(result);
            }

            // Cleanup runs even for a cancelled search, so its Guid is removed from the cancelled
            // list afterwards.
            ClearBusqueda(inputBusqueda.IdBusqueda);
        }

        void ClearBusqueda(Guid idBusqueda)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                // Only the latest search clears the flag, so an older worker that finishes late
                // does not mark a newer search as done.
                if (idBusqueda == currentIdBusqueda)
                {
                    isSearching = false;
                }

                if (busquedasCanceladas.Contains(idBusqueda))
                {
                    busquedasCanceladas.Remove(idBusqueda);
                }
            }
                ));
        }

        void SendBusquedaFinalizada(IList<TEntidad> values)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                // The typed list is copied into a list of IEntidad because the event args hold
                // that interface type.
                IList<IEntidad> result = values.Cast<IEntidad>().ToList();

                if (OnBusquedaFinalizada != null)
                {
                    OnBusquedaFinalizada(this, new BusquedaEntidadFinalizadaEventArgs(result));
                }
            }
                ));


        }

        bool IsBusquedaCancelada(Guid idBusqueda)
        {
            return busquedasCanceladas.Contains(idBusqueda);
        }

        /// <summary>
        /// Called on a thread-pool thread, so implementations go through ShowMessageError or the
        /// Dispatcher for anything on the UI.
        /// </summary>
        protected abstract IList<TEntidad> GetValues(string textoABuscar);

        protected void ShowMessageError(Exception ex)
        {
            if (ex == null)
                return;

            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                var manager = Container.Instance.Get<IViewManager>();
                manager.ShowMessageBox(MessageType.Alerta, ex.Message);
            }
               ));
        }

        class InputBusqueda
        {
            public Guid IdBusqueda { get; set; }
            public String TextoABuscar { get; set; }
        }
    }
}
