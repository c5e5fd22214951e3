using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model.Estadistica
{
	/// <summary>
	/// Inventory listing loaded in the background; only the latest query's results are applied, and
	/// they can be sorted in memory.
	/// </summary>
	public class SourceListadoInventario : FilteredVirtualSource<Stock, FiltroListadoInventario>
	{
		public enum SortType
		{
			porFamilia,
			porCodigoArticulo,
			porDescripcionArticulo,
			porUnidades
		}

		private Guid IdConsulta { get; set; }
		public bool IsCancelled { get; set; }
		public bool IsExecutingConsulta { get; protected set; }

		protected override void ExecuteFiltro(object state)
		{
			FiltroListadoInventario filtro = state as FiltroListadoInventario;
			// Drops a stale or cancelled run: a later Load changes IdConsulta, so an earlier
			// filter's Id no longer matches.
			if (filtro == null || filtro.Id != this.IdConsulta || this.IsCancelled)
			{
				return;
			}

			IList<Stock> articulos = null;
			try
			{
				IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
				articulos = service.GetListadoInventario(filtro, ControlConexion.Instance.IsOnLine);
			}
			catch (Exception e)
			{
				// On failure the listing becomes empty instead of keeping the previous results.
				articulos = new List<Stock>();

				// Mostar mensaje.
				base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
					{
						// Checked again on the UI thread, since a newer Load or a cancel may
						// happen while the callback is queued.
						if (filtro == null || filtro.Id != this.IdConsulta || this.IsCancelled)
						{
							return;
						}

						// Connection errors switch the app to offline without a message; other
						// errors are shown.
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
				// Despachar para que los cambios se realicen en el thread UI.
				base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
					{
						if (filtro == null || filtro.Id != this.IdConsulta || this.IsCancelled)
						{
							return;
						}

						// Runs after success and failure alike; this is the only place that clears
						// IsExecutingConsulta.
						cache = new List<Stock>(articulos);
						this.IsExecutingConsulta = false;
						base.SendSourceChanged();
					}));
			}
		}

		public void Load(FiltroListadoInventario filtro)
		{
			// Works on a clone so later edits to the caller's filter cannot change a running
			// query, and its Id becomes the current query id.
			FiltroListadoInventario newFiltro = filtro.Clone();
			this.IdConsulta = newFiltro.Id;
			this.Filtro = newFiltro;
			this.IsExecutingConsulta = true;
			this.IsCancelled = false;
			this.Filtrar();
		}

		public void Sort(SortType sortType)
		{
			// Nothing to sort and no change notice while empty or not yet loaded.
			if (cache == null || cache.Count == 0)
			{
				return;
			}

			switch (sortType)
			{
				case SortType.porCodigoArticulo:
					// Every sort is ascending, replaces the cache with a new list, and notifies
					// the view.
					cache = cache.Cast<Stock>().OrderBy(item => item.CodigoArticulo).ToList();
					base.SendSourceChanged();
					break;
				case SortType.porDescripcionArticulo:
					cache = cache.Cast<Stock>().OrderBy(item => item.DescripcionArticulo).ToList();
					base.SendSourceChanged();
					break;
				case SortType.porFamilia:
					cache = cache.Cast<Stock>().OrderBy(item => item.DescripcionFamilia).ToList();
					base.SendSourceChanged();
					break;
				case SortType.porUnidades:
					cache = cache.Cast<Stock>().OrderBy(item => item.Unidades).ToList();
					base.SendSourceChanged();
					break;
			}
		}

		public Stock GetStock(int index)
		{
			Stock stock = null;

			// An out-of-range index or no loaded data returns null instead of throwing.
			if (cache != null && 0 <= index && index < cache.Count)
			{
				stock = cache[index];
			}

			return stock;
		}
	}
}
