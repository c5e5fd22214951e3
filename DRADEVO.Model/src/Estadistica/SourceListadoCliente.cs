using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Windows.Threading;
using System.Threading;
using DRADEVO.Base.Informes;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// Listing source for customers: the filter runs off the UI thread, and the result is published
    /// to the cache on the dispatcher before views are notified.
    /// </summary>
    public class SourceListadoCliente : FilteredVirtualSource<Cliente, FiltroListadoCliente>
    {
        public enum SortType
        {
            porCodigoCliente,
            porCodigoPostal,
            porNombre,
            porPoblacion,
            porProvincia,
            porTelefono,
            porNIF            
        }

        protected override void ExecuteFiltro(object state)
        {
            // Drops the result when the filter passed in is no longer the current one (its Id
            // differs), so a slow earlier query cannot overwrite the listing of a newer filter.
            if (!(state is FiltroListadoCliente filtro) || filtro.Id != Filtro.Id)
                return;

            IList<Cliente> clientes = null;
            try
            {
                IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
                clientes = service.GetListadoCliente(filtro, ControlConexion.Instance.IsOnLine);
            }
            catch (Exception ex)
            {
                // A failed query leaves an empty listing instead of the previous one, and the
                // error is shown on the UI thread.
                clientes = new List<Cliente>();

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    var vm = Container.Instance.Get<IViewManager>();
                    vm.ShowMessageBox(MessageType.Error, ex.Message);
                }));
            }
            finally
            {
                // Null guard: the service may return null, and the cache must always hold a list,
                // possibly empty.
                clientes = clientes ?? new List<Cliente>();
                // The cache is replaced on the dispatcher thread, so bound views never see it
                // change from the worker thread. A copy of the list is stored.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    //Actualizamos la cache con los datos
                    this.cache = new List<Cliente>(clientes);

                    //Realizamos la notificacion al sistema de que la fuente se ha cambiado                                     
                    SendSourceChanged();
                }));
            }
        }

        /// <summary>
        /// Setting the filter before Filtrar matters: ExecuteFiltro rejects any state whose Id does
        /// not match Filtro.
        /// </summary>
        public void Load(FiltroListadoCliente filtro)
        {
            this.Filtro = filtro;
            this.Filtrar();
        }

        /// <summary>
        /// Sorts the cached rows in place of the cache and notifies once. It does nothing before
        /// the first load. OrderBy is stable, so equal keys keep their previous relative order.
        /// </summary>
        public void Sort(SortType sortType)
        {
            if (cache == null)
                return;
            switch (sortType)
            {
                case SortType.porCodigoCliente:
                    cache = cache.Cast<Cliente>().OrderBy(item => item.Codigo).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porCodigoPostal:
                    cache = cache.Cast<Cliente>().OrderBy(item => item.CodigoPostal).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porNombre:
                    cache = cache.Cast<Cliente>().OrderBy(item => item.Nombre).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porPoblacion:
                    cache = cache.Cast<Cliente>().OrderBy(item => item.Poblacion).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porProvincia:
                    cache = cache.Cast<Cliente>().OrderBy(item => item.Provincia).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porTelefono:
                    cache = cache.Cast<Cliente>().OrderBy(item => item.Telefono).ToList();
                    this.SendSourceChanged();
                    break;
                case SortType.porNIF:
                    cache = cache.Cast<Cliente>().OrderBy(item => item.NIF).ToList();
                    this.SendSourceChanged();
                    break;
            }
        }       
        

        /// <summary>
        /// Obtiene el cliente en una posicion de la fuente 
        /// </summary>
        /// <param name="index">posicion en la fuente</param>
        /// <returns>cliente en la posicion seleccionada</returns>
        public Cliente GetCliente(int index)
        {
            Cliente cliente = null;

            // Out of range or no data yet gives null, not an exception.
            if (cache != null && index >= 0 && index < cache.Count)
                cliente = cache[index];

            return cliente;
        }
    }

   
}
