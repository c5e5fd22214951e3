/*
 * Runs label template searches by description on the thread pool and delivers results on the
 * dispatcher thread that created the object. Each Buscar gets a new Guid; starting a search while
 * one runs marks the previous id as cancelled, so the worker skips the query or drops its results.
 * Workers check cancellation before and after the data service call, then post a completion step
 * to the dispatcher that clears isSearching only for the current id and removes the id from the
 * cancelled list. Example: Buscar("a") gets id A, then Buscar("ab") cancels A and gets B; when A's
 * worker finishes it publishes nothing and leaves isSearching true, since B is current.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using System.Threading;

namespace DRADEVO.Modules.Etiquetas
{
    public class BusquedaEtiquetaFinalizadaEventArgs : EventArgs
    {
        public BusquedaEtiquetaFinalizadaEventArgs(IList<PlantillaEtiqueta> result)
        {
            Result = result;
        }
        public IList<PlantillaEtiqueta> Result { get; private set; }
    }
    

    public class BusquedaEtiquetaPorDescripcion
    {
        private class InputBusqueda
        {
            public Guid IdBusqueda { get; set; }
            public string TextoABuscar { get; set; }
        }

        /// <summary>
        /// Id of the latest search; compared against finishing workers so only the newest one ends
        /// the searching state.
        /// </summary>
        private Guid currentIdBusqueda;
        private bool isSearching;
        /// <summary>
        /// Ids whose results must be discarded; an entry is removed when its worker reports
        /// completion.
        /// </summary>
        List<Guid> busquedasCanceladas;
        

        public BusquedaEtiquetaPorDescripcion()
        {
            // Captures the dispatcher of the constructing thread, normally the UI thread, and uses
            // it for every result and completion callback.
            Dispatcher = Dispatcher.CurrentDispatcher;
            busquedasCanceladas = new List<Guid>();
        }

        public Dispatcher Dispatcher { get; private set; }

        public void Buscar(string texto)
        {
            if (isSearching) {
                Cancelar();
            }
            currentIdBusqueda = Guid.NewGuid();
            isSearching = true;
            InputBusqueda inputBusqueda = new InputBusqueda() { IdBusqueda = currentIdBusqueda, TextoABuscar = texto };
            ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteBusqueda), inputBusqueda);
        }
        /// <summary>
        /// Cancels whatever id is current; calling it with no search running still adds that id to
        /// the list.
        /// </summary>
        public void Cancelar()
        {
            busquedasCanceladas.Add(currentIdBusqueda);
        }
        private bool IsBusquedaCancelada(Guid idBusqueda)
        {
            return busquedasCanceladas.Contains(idBusqueda);
        }
        /// <summary>
        /// Runs on a thread-pool thread; the online state decides how the data service answers the
        /// query.
        /// </summary>
        protected void ExecuteBusqueda(object state)
        {
            InputBusqueda input = state as InputBusqueda;
            IDataServiceEtiqueta ds = Container.Instance.Get<IDataServiceEtiqueta>();
            try {
                if (!IsBusquedaCancelada(input.IdBusqueda)) {
                    IList<PlantillaEtiqueta> plantillas = ds.GetPlantillasPorDescripcion(input.TextoABuscar, ControlConexion.Instance.IsOnLine);
                    // Checked again after the query because a newer Buscar may have cancelled this
                    // id while it ran.
                    if (plantillas != null && !IsBusquedaCancelada(input.IdBusqueda)) {
                        SendBusquedaFinalizada(plantillas);
                    }
                }
            }
            catch (Exception) {
                // A failed query publishes no results; the search is still marked finished below.
            }
            // Reached on success, cancellation or exception, so every started search posts a
            // completion.
            SetBusquedaFinalizada(input.IdBusqueda);
        }

        private void SetBusquedaFinalizada(Guid idBusqueda)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
            {
                if (idBusqueda == currentIdBusqueda) {
                    isSearching = false;
                }
                if (busquedasCanceladas.Contains(idBusqueda)) {
                    busquedasCanceladas.Remove(idBusqueda);
                }
            }));
        }
        private void SendBusquedaFinalizada(IList<PlantillaEtiqueta> plantillas)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
            {
                // Copies the list on the dispatcher thread so subscribers get their own list
                // rather than the service's.
                IList<PlantillaEtiqueta> listaPlantillas = new List<PlantillaEtiqueta>(plantillas);
                if (OnBusquedaFinalizada != null) {
                    OnBusquedaFinalizada(this, new BusquedaEtiquetaFinalizadaEventArgs(listaPlantillas));
                }
            }));
        }

        public event EventHandler<BusquedaEtiquetaFinalizadaEventArgs> OnBusquedaFinalizada;
    }
}
