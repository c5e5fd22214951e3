using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// Listado de vendedores: el filtro se ejecuta fuera del hilo de la interfaz y el resultado se
    /// publica en la cache desde el dispatcher, como en el listado de clientes.
    /// </summary>
    public class SourceListadoVendedor : FilteredVirtualSource<Usuario, FiltroListadoVendedor>
    {
        public enum SortType
        {
            Codigo,
            Nombre,
            Password
        }

        protected override void ExecuteFiltro(object state)
        {
            if (!(state is FiltroListadoVendedor filtro) || filtro.Id != Filtro.Id)
                return;

            IList<Usuario> vendedores = null;
            try
            {
                IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
                vendedores = service.GetListadoVendedor(filtro, ControlConexion.Instance.IsOnLine);
            }
            catch (Exception ex)
            {
                vendedores = new List<Usuario>();

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    var vm = Container.Instance.Get<IViewManager>();
                    vm.ShowMessageBox(MessageType.Error, ex.Message);
                }));
            }
            finally
            {
                vendedores = vendedores ?? new List<Usuario>();
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    this.cache = new List<Usuario>(vendedores);
                    SendSourceChanged();
                }));
            }
        }

        public void Load(FiltroListadoVendedor filtro)
        {
            this.Filtro = filtro;
            this.Filtrar();
        }

        public void Sort(SortType sortType)
        {
            if (cache == null)
                return;
            switch (sortType)
            {
                case SortType.Codigo:
                    cache = cache.OrderBy(item => item.Codigo).ToList();
                    break;
                case SortType.Nombre:
                    cache = cache.OrderBy(item => item.Nombre).ToList();
                    break;
                case SortType.Password:
                    cache = cache.OrderBy(item => item.PasswordRegistro).ToList();
                    break;
            }
            this.SendSourceChanged();
        }

        /// <summary>
        /// El vendedor en una posicion de la fuente, o null fuera de rango.
        /// </summary>
        public Usuario GetVendedor(int index)
        {
            if (cache != null && index >= 0 && index < cache.Count)
                return cache[index];
            return null;
        }
    }
}
