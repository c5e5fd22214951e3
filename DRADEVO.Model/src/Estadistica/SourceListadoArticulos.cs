using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model.Estadistica
{
	/// <summary>
	/// Item listing loaded in the background like SourceListadoInventario: only the latest query's
	/// results are applied, and they can be sorted in memory.
	/// </summary>
	public class SourceListadoArticulos : FilteredVirtualSource<Articulo, FiltroListadoArticulos>
	{
		public enum SortType
		{
			Codigo,
			Familia,
			TipoVenta,
			CodigoBarras,
			Descripcion
		}

		private Guid IdConsulta { get; set; }
		public bool IsCancelled { get; set; }
		public bool IsExecutingConsulta { get; protected set; }

		protected override void ExecuteFiltro(object state)
		{
			FiltroListadoArticulos filtro = state as FiltroListadoArticulos;
			if (filtro == null || filtro.Id != this.IdConsulta || this.IsCancelled)
			{
				return;
			}

			IList<Articulo> articulos = null;
			try
			{
				IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
				articulos = service.GetListadoArticulo(filtro, ControlConexion.Instance.IsOnLine);
			}
			catch (Exception e)
			{
				articulos = new List<Articulo>();
				base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
					{
						if (filtro.Id != this.IdConsulta || this.IsCancelled)
						{
							return;
						}
						if (SqlExceptionHelper.IsConnectionException(e))
						{
							ControlConexion.Instance.IsOnLine = false;
						}
						else
						{
							IViewManager viewManager = Container.Instance.Get<IViewManager>();
							viewManager.ShowMessageBox(MessageType.Error, e.Message);
						}
					}));
			}
			finally
			{
				base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
					{
						if (filtro.Id != this.IdConsulta || this.IsCancelled)
						{
							return;
						}
						cache = new List<Articulo>(articulos ?? new List<Articulo>());
						this.IsExecutingConsulta = false;
						base.SendSourceChanged();
					}));
			}
		}

		public void Load(FiltroListadoArticulos filtro)
		{
			FiltroListadoArticulos newFiltro = filtro.Clone();
			this.IdConsulta = newFiltro.Id;
			this.Filtro = newFiltro;
			this.IsExecutingConsulta = true;
			this.IsCancelled = false;
			this.Filtrar();
		}

		public void Sort(SortType sortType)
		{
			if (cache == null || cache.Count == 0)
			{
				return;
			}

			IEnumerable<Articulo> articulos = cache.Cast<Articulo>();
			switch (sortType)
			{
				case SortType.Codigo:
					cache = articulos.OrderBy(item => item.Codigo).ToList();
					break;
				case SortType.Familia:
					cache = articulos.OrderBy(item => item.DescripcionFamilia).ToList();
					break;
				case SortType.TipoVenta:
					cache = articulos.OrderBy(item => item.TipoVenta).ToList();
					break;
				case SortType.CodigoBarras:
					cache = articulos.OrderBy(item => item.CodigoBarra == null ? null : item.CodigoBarra.Codigo).ToList();
					break;
				case SortType.Descripcion:
					cache = articulos.OrderBy(item => item.Descripcion).ToList();
					break;
			}
			base.SendSourceChanged();
		}

		public Articulo GetArticulo(int index)
		{
			return (cache != null && 0 <= index && index < cache.Count) ? cache[index] : null;
		}
	}
}
