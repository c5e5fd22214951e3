/*
 * Runs article lookups for a typed reference on thread-pool threads. Each result is reported
 * through OnBusquedaFinalizada on the dispatcher of the thread that built the object. Each call to
 * Buscar, BuscarPLU or BuscarCodigo marks every search still tracked in busquedas as cancelled,
 * registers a new id as active and queues a worker with the text and section. The worker calls
 * IsBusquedaCancelada before each data-service call and before each send, so a newer call stops an
 * older worker at its next check. Results and the removal of the id are both queued to the
 * dispatcher, in that order.
 */
namespace DRADEVO.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;

    /// <summary>
    /// <para>Clase que implementa <see cref="IBusquedaArticuloPorReferencia" /></para>
    /// </summary>
    public class BusquedaArticuloPorReferencia : IBusquedaArticuloPorReferencia
    {
        /// <summary>
        /// Id given to the latest search started by any of the three search methods. It is copied
        /// into that search's input, so the worker checks its own id and not this field.
        /// </summary>
        private Guid currentIdBusqueda;
        
        /// <summary>
        /// Maps each search id to its active flag: true while the search is the latest, false once
        /// a newer one has started. An entry is removed only when its worker finishes. Example:
        /// Buscar("A") adds id1=true, then Buscar("B") sets id1=false and adds id2=true, so the
        /// worker for id1 skips its remaining steps.
        /// </summary>
        Dictionary<Guid, bool> busquedas;
        
        /// <summary>
        /// <para>Método para inicializar la clase.</para>
        /// </summary>
        public BusquedaArticuloPorReferencia()
        {
            // Captured from the constructing thread. Every event and every removal from busquedas
            // is queued to it, so that thread must run a dispatcher loop for results to arrive.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            this.busquedas = new Dictionary<Guid, bool>();
        }

        /// <summary>
        /// <para>Obtiene el Dispatcher del Thread en el cual se encuentra el Model.</para>
        /// </summary>
        public Dispatcher Dispatcher
        {
            get;
            private set;
        }

        /// <summary>
        /// <para>Parámetro de entrada para la búsqueda de artículos</para>
        /// </summary>
        private class InputBusqueda
        {
            public Guid IdBusqueda { get; set; }

            public string TextoABuscar { get; set; }

            public int IdSeccion { get; set; }
        }

        /// <summary>
        /// Runs code, PLU and description lookups in order on a pool thread; each result is sent as
        /// it arrives and only the description result, sent even when there is none, is marked as
        /// the last.
        /// </summary>
        public void Buscar(string texto, int idSeccion)
        {
            lock (this.busquedas)
            {
                // Keys are copied to a list first, so the loop does not enumerate the dictionary
                // while writing to it.
                var keys = this.busquedas.Keys.ToList();
                foreach (Guid key in keys)
                {
                    if (this.busquedas.ContainsKey(key))
                    {
                        this.busquedas[key] = false;
                    }
                }

                // Added after the loop, so the new id is the only entry marked true.
                this.currentIdBusqueda = Guid.NewGuid();
                this.busquedas.Add(this.currentIdBusqueda, true);
            }

            InputBusqueda pars = new InputBusqueda
            {
                IdBusqueda = this.currentIdBusqueda,
                TextoABuscar = texto,
                IdSeccion = idSeccion,
            };

            // Returns at once; results arrive later as events on the dispatcher thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ExecuteBusqueda), pars);
        }

        protected void ExecuteBusqueda(object state)
        {
            InputBusqueda pars = state as InputBusqueda;
            // The data service is resolved from the container on each worker run, on the pool
            // thread.
            DRADEVO.Base.IDataServiceArticulo ds = Base.Container.Instance.Get<Base.IDataServiceArticulo>();
            
            try
            {
                // Checked before each lookup and again after it, because a newer search can start
                // while the data-service call runs.
                if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                {
                    DRADEVO.Entities.ResultBusquedaArticulo result = ds.BuscarArticulo(Entities.TipoBusquedaArticulo.POR_CODIGO, pars.TextoABuscar, pars.IdSeccion);
                    if (result != null && !this.IsBusquedaCancelada(pars.IdBusqueda))
                    {
                        // The false flag tells subscribers that more results of this search may
                        // follow.
                        this.SendBusquedaArticuloFinalizada(result, false);
                    }
                }

                if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                {
                    DRADEVO.Entities.ResultBusquedaArticulo result = ds.BuscarArticulo(Entities.TipoBusquedaArticulo.POR_PLU, pars.TextoABuscar, pars.IdSeccion);
                    if (result != null && !this.IsBusquedaCancelada(pars.IdBusqueda))
                    {
                        this.SendBusquedaArticuloFinalizada(result, false);
                    }
                }

                if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                {
                    DRADEVO.Entities.ResultBusquedaArticulo result = ds.BuscarArticulo(Entities.TipoBusquedaArticulo.POR_DESCRIPCION, pars.TextoABuscar, pars.IdSeccion);
                    if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                    {
                        this.SendBusquedaArticuloFinalizada(result, true);
                    }
                }

                // Inside the try, so this runs only when all three steps finish without an
                // exception. It still runs when the search was cancelled partway.
                this.SetBusquedaFinalizada(pars.IdBusqueda);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Same cancellation and queuing as Buscar, but the worker runs only the PLU lookup.
        /// </summary>
        public void BuscarPLU(string texto, int idSeccion)
        {
            lock (this.busquedas)
            {
                var keys = this.busquedas.Keys.ToList();
                foreach (Guid key in keys)
                {
                    if (this.busquedas.ContainsKey(key))
                    {
                        this.busquedas[key] = false;
                    }
                }

                this.currentIdBusqueda = Guid.NewGuid();
                this.busquedas.Add(this.currentIdBusqueda, true);
            }

            InputBusqueda pars = new InputBusqueda
            {
                IdBusqueda = this.currentIdBusqueda,
                TextoABuscar = texto,
                IdSeccion = idSeccion,
            };

            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ExecuteBusquedaPLU), pars);
        }

        protected void ExecuteBusquedaPLU(object state)
        {
            InputBusqueda pars = state as InputBusqueda;
            DRADEVO.Base.IDataServiceArticulo ds = Base.Container.Instance.Get<Base.IDataServiceArticulo>();
            
            
            try
            {
                if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                {
                    DRADEVO.Entities.ResultBusquedaArticulo result = ds.BuscarArticulo(Entities.TipoBusquedaArticulo.POR_PLU, pars.TextoABuscar, pars.IdSeccion);
                    if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                    {
                        // The single PLU result is sent as the last one, even when it is null.
                        this.SendBusquedaArticuloFinalizada(result, true);
                    }
                }
            }
            catch
            {
            }

            // Outside the try, so the id is removed even when the lookup throws.
            this.SetBusquedaFinalizada(pars.IdBusqueda);
        }

        /// <summary>
        /// Takes no section: IdSeccion keeps its default of 0, and the worker passes 0 to the data
        /// service anyway.
        /// </summary>
        public void BuscarCodigo(string texto)
        {
            lock (this.busquedas)
            {
                var keys = this.busquedas.Keys.ToList();
                foreach (Guid key in keys)
                {
                    if (this.busquedas.ContainsKey(key))
                    {
                        this.busquedas[key] = false;
                    }
                }

                this.currentIdBusqueda = Guid.NewGuid();
                this.busquedas.Add(this.currentIdBusqueda, true);
            }

            InputBusqueda pars = new InputBusqueda
            {
                IdBusqueda = this.currentIdBusqueda,
                TextoABuscar = texto,
            };

            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ExecuteBusquedaCodigo), pars);
        }

        protected void ExecuteBusquedaCodigo(object state)
        {
            InputBusqueda pars = state as InputBusqueda;
            DRADEVO.Base.IDataServiceArticulo ds = Base.Container.Instance.Get<Base.IDataServiceArticulo>();

            try
            {
                if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                {
                    DRADEVO.Entities.ResultBusquedaArticulo result = ds.BuscarArticulo(Entities.TipoBusquedaArticulo.POR_CODIGO, pars.TextoABuscar, 0);
                    if (!this.IsBusquedaCancelada(pars.IdBusqueda))
                    {
                        // A code search sends a single result, so it is marked as the last.
                        this.SendBusquedaArticuloFinalizada(result, true);
                    }
                }
            }
            catch
            {
            }

            this.SetBusquedaFinalizada(pars.IdBusqueda);
        }

        private void SetBusquedaFinalizada(Guid idBusqueda)
        {
            // Queued at the same priority and after any result from the same worker, so the id is
            // removed only once the dispatcher has raised those events.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                lock (this.busquedas)
                {
                    // Once the id is removed, IsBusquedaCancelada reports it as cancelled.
                    this.busquedas.Remove(idBusqueda);
                }
            }));
        }

        private bool IsBusquedaCancelada(Guid idBusqueda)
        {
            lock (this.busquedas)
            {
                // A search counts as cancelled when its id is missing (finished and removed) or
                // marked false (superseded by a newer call).
                return !this.busquedas.ContainsKey(idBusqueda) || !this.busquedas[idBusqueda];
            }
        }

        public void Cancelar()
        {
        }

        /// <summary>
        /// Backing delegate for OnBusquedaFinalizada; it is read only inside the dispatcher
        /// callback.
        /// </summary>
        private event BusquedaArticuloFinalizadaEventHandler busquedaFinalizada;

        /// <summary>
        /// <para>Se ejecuta cuando se ha finalizado una búsqueda de artículos.</para>
        /// </summary>
        public event BusquedaArticuloFinalizadaEventHandler OnBusquedaFinalizada
        {
            add
            {
                busquedaFinalizada += value;
            }
            remove
            {
                busquedaFinalizada -= value;
            }
        }

        /// <summary>
        /// <para>Método para notificar a todos los subscriptors de OnBusquedaFinalizada que ha finalizado la búsqueda.</para>
        /// </summary>
        /// <param name="result">Resultado de la búsqueda.</param>
        private void SendBusquedaArticuloFinalizada(DRADEVO.Entities.ResultBusquedaArticulo result, bool isUltima)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                // Checked when the queued callback runs, not when the worker queued it, so
                // handlers added or removed in between are taken into account.
                if (busquedaFinalizada != null)
                {
                    // isUltima tells subscribers whether more results for this search may still
                    // follow.
                    this.busquedaFinalizada(this, new BusquedaArticuloFinalizadaEventArgs(result, isUltima));
                }
            }));
        }
    }
}
