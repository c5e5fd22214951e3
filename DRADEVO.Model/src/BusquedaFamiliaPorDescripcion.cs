/*
 * Runs a family search by description on a thread-pool thread and raises OnBusquedaFinalizada on
 * the dispatcher of the thread that built the object. Buscar stamps each request with a new Guid
 * and first cancels any request still in flight. Cancelar only records the current Guid in
 * busquedasCanceladas, and ExecuteBusqueda checks that list before and after the data-service
 * call. Results and completion both go back through the Dispatcher, where isSearching is cleared
 * only if the finished Guid is still current, and the Guid is then dropped from the cancelled
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Threading;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public class BusquedaFamiliaPorDescripcion : IBusquedaFamiliaPorDescripcion  	
	{
        /// <summary>
        /// Bundles the request Guid and text into the single state object that
        /// ThreadPool.QueueUserWorkItem accepts.
        /// </summary>
        private class InputBusqueda
        {
            public Guid IdBusqueda { get; set; }
            public String TextoABuscar { get; set; }
        }

        /// <summary>
        /// Guid of the latest request; SetBusquedaFinalizada compares against it so a
        /// late-finishing older request does not clear isSearching for a newer one.
        /// </summary>
        private Guid currentIdBusqueda;
        private bool isSearching;
        /// <summary>
        /// Guids of cancelled requests; each entry is removed when that request's completion runs
        /// on the dispatcher.
        /// </summary>
        private List<Guid> busquedasCanceladas;

        public Dispatcher Dispatcher { get; private set; }

        public BusquedaFamiliaPorDescripcion()
        {
            // Captures the constructing thread's dispatcher; the event and the state resets run
            // there, so build the object on the thread whose handlers must receive results.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            this.busquedasCanceladas = new List<Guid>();
        }

        public void Buscar(string texto)
        {
            if (this.isSearching)
            {
                // Marks the running request as cancelled before its Guid is replaced, so its
                // results are discarded even if its query has already started.
                this.Cancelar();
            }

            this.currentIdBusqueda = Guid.NewGuid();
            this.isSearching = true;
            InputBusqueda input = new InputBusqueda()
            {
                IdBusqueda = this.currentIdBusqueda,
                TextoABuscar = texto,
            };

            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ExecuteBusqueda), input);
        }

        public void Cancelar()
        {
            // Does not stop the worker thread; it only makes the worker's next cancellation check
            // fail.
            this.busquedasCanceladas.Add(this.currentIdBusqueda);
        }

        private bool IsBusquedaCancelada(Guid idBusqueda)
        {
            return this.busquedasCanceladas.Contains(idBusqueda);
        }

        protected void ExecuteBusqueda(object state)
        {
            InputBusqueda input = state as InputBusqueda;

            IDataServiceArticulo serviceArticulo = Container.Instance.Get<IDataServiceArticulo>();
            try
            {
                if (!this.IsBusquedaCancelada(input.IdBusqueda))
                {
                    IList<Familia> familias = serviceArticulo.GetFamiliasPorDescripcion(input.TextoABuscar);
                    // Second check: a request cancelled while the query ran publishes nothing, and
                    // neither does a null result.
                    if (familias != null && !this.IsBusquedaCancelada(input.IdBusqueda))
                    {
                        this.SendBusquedaFinalizada(familias);
                    }
                }
            }
            catch (Exception)
            {
                // A failed query publishes no results; the search is still marked finished below.
            }

            // Runs whether the query succeeded, was cancelled or threw, so the finished request is
            // released.
            this.SetBusquedaFinalizada(input.IdBusqueda);
        }

        private void SetBusquedaFinalizada(Guid idBusqueda)
        {
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new ThreadStart(() =>
                {
                    if (idBusqueda == this.currentIdBusqueda)
                    {
                        this.isSearching = false;
                    }
                    if (this.busquedasCanceladas.Contains(idBusqueda))
                    {
                        this.busquedasCanceladas.Remove(idBusqueda);
                    }
                }));
        }

        private void SendBusquedaFinalizada(IList<Familia> familias)
        {
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new ThreadStart(() =>
                {
                    // Gives handlers their own list, built on the dispatcher thread.
                    IList<Familia> familiasFiltradas = new List<Familia>(familias);
                    if (this.OnBusquedaFinalizada != null)
                    {
                        this.OnBusquedaFinalizada(this, new BusquedaFamiliaFinalizadaEventArgs(familiasFiltradas));
                    }
                }));
        }

        public event EventHandler<BusquedaFamiliaFinalizadaEventArgs> OnBusquedaFinalizada;

    }
}
