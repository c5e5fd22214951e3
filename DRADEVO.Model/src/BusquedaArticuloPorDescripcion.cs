/*
 * Runs article searches by description on thread-pool threads so that only the most recent request
 * reports a result. Buscar marks every pending search in the busquedas dictionary as cancelled
 * (false), registers a fresh Guid as live (true) and queues ExecuteBusqueda with that Guid and the
 * text. The worker checks the flag before querying the data service and again before publishing,
 * so a search overtaken by a newer call is dropped silently. Results, errors and the removal of
 * finished entries are posted back through the Dispatcher captured when the object was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class BusquedaArticuloPorDescripcion : IBusquedaArticuloPorDescripcion
    {
        public BusquedaArticuloPorDescripcion()
        {
            // Captures the dispatcher of the constructing thread, so OnBusquedaFinalizada handlers
            // and error boxes run on that thread and not on the pool thread.
            this.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Maps each search id to whether it is still live; entries are added in Buscar and
            // leave when the search finishes or fails, and every access happens under a lock on
            // this dictionary.
            this.busquedas = new Dictionary<Guid, bool>();
        }

        public Dispatcher Dispatcher
        {
            get;
            private set;
        }

        private Guid currentIdBusqueda;        
        private Dictionary<Guid, bool> busquedas;                

        /// <summary>
        /// Metodo que realiza la busqueda de articulos a atraves de texto
        /// </summary>
        /// <param name="texto"></param>
        public void Buscar(string texto)
        {
            // Flagging old searches and adding the new one happen under one lock, so a worker
            // checking IsBusquedaCancelada never sees the set half updated.
            lock (this.busquedas)
            {
                // Primero ponemos a false todas las busquedas que se estuviesen ejecutando
                List<Guid> keys = this.busquedas.Keys.ToList();
                // The loop walks a copied key list because writing through the indexer while
                // enumerating Keys itself would invalidate the enumerator.
                foreach (Guid key in keys)
                {
                    if (busquedas.ContainsKey(key))
                    {
                        busquedas[key] = false;
                    }
                }
                // Example: with searches A and B pending, a call for C leaves {A:false, B:false,
                // C:true}, so only C can still publish a result.
                currentIdBusqueda = Guid.NewGuid();
                busquedas.Add(currentIdBusqueda, true);
            }

            InputBusqueda input = new InputBusqueda();
            input.IdBusqueda = this.currentIdBusqueda;
            input.TextoABuscar = texto;            

            // Returns at once; the result arrives later through OnBusquedaFinalizada.
            ThreadPool.QueueUserWorkItem(this.ExecuteBusqueda, input);
        }

        private bool IsBusquedaCancelada(Guid idBusqueda)
        {            
            lock (this.busquedas)
            {
                // A search counts as cancelled both when it is flagged false and when its id is no
                // longer present.
                return (!busquedas.ContainsKey(idBusqueda)) || (!busquedas[idBusqueda]);
            }
        }

        protected void ExecuteBusqueda(object state)
        {
            InputBusqueda input = state as InputBusqueda;
            if (input != null)
            {
                // This first check skips the data service call for a search overtaken before its
                // worker started.
                if (!IsBusquedaCancelada(input.IdBusqueda))
                {
                    try
                    {
                        IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();                        
                        int primerosPor = 13;
                        ResultBusquedaDescripcionArticulo resultado = dataServiceArticulo.BuscarArticuloPorDescripcion(input.TextoABuscar, primerosPor);
                        if (resultado != null)
                        {                            
                            // The second check drops a result whose search was superseded while
                            // the query ran.
                            if (!this.IsBusquedaCancelada(input.IdBusqueda))
                            {
                                SendBusquedaArticuloFinalizada(resultado, true);
                            }
                        }                      
                        // Removal is posted after the result post at the same priority, so it runs
                        // after it; the entry is removed whether or not a result was sent.
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
                        {
                            lock (this.busquedas)
                            {
                                busquedas.Remove(input.IdBusqueda);
                            }
                        });           
                    }
                    catch (Exception ex)
                    {                        
                        lock (this.busquedas)
                        {
                            if (busquedas.ContainsKey(input.IdBusqueda))
                            {
                                // An error is shown only if the failed search was still live; a
                                // cancelled one fails silently. Either way its entry is removed
                                // here directly under the lock.
                                if (busquedas[input.IdBusqueda])
                                {
                                    ShowError(ex);
                                }
                                busquedas.Remove(input.IdBusqueda);
                            }
                        }
                    }
                }
            }
        }

        private void ShowError(Exception ex)
        {
            // The message box shows the exception message followed by its stack trace.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.error, ex.Message + Environment.NewLine + ex.StackTrace);                            
            });
        }
        
        private void SendBusquedaArticuloFinalizada(ResultBusquedaDescripcionArticulo result, bool isUltima)
        {  
             Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate()
             {                     
                 // The subscriber check runs on the dispatcher thread; with no subscriber the
                 // result is simply dropped.
                 if (this.OnBusquedaFinalizada != null)
                 {
                     this.OnBusquedaFinalizada(this, new BusquedaDescripcionFinalizadaEventArgs(result));    
                 }                               
             });            
        }

        public event BusquedaDescripcionFinalizadaEventHandler OnBusquedaFinalizada;
     
        /// <summary>
        /// Bundles the search id and text into the single state object that
        /// ThreadPool.QueueUserWorkItem passes to the worker.
        /// </summary>
        private class InputBusqueda
        {
            public Guid IdBusqueda { get; set; }
            public string TextoABuscar { get; set; }
        }                
    }

    
}
