/*
 * A filtered virtual source of Seccion items. Filtering queries the article data service with the
 * current FiltroSeccion and swaps the cache on the Dispatcher before notifying views. Sections can
 * also be added or removed locally, with a change notification each time.
 */
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public class SourceSeccion : FilteredVirtualSource<Seccion, FiltroSeccion>, ISourceSeccion
    {
        #region Properties
               
        /// <summary>
        /// Explicit interface implementation that exposes the base class's filter through
        /// ISourceSeccion.
        /// </summary>
        FiltroSeccion ISourceSeccion.Filtro
        {
            get { return base.Filtro; }
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Método que realiza la carga de las secciones una vez el filtro cambia.
        /// </summary>
        protected override void ExecuteFiltro(object state)
        {
            FiltroSeccion filtro = state as FiltroSeccion;
            IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
            IList<Seccion> secciones = dataServiceArticulo.GetSecciones(filtro);

            // The data service query runs on the thread that calls ExecuteFiltro. Replacing the
            // cache and raising the notification are queued on the Dispatcher, so consumers on
            // that thread never see a half-updated cache.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                cache = new List<Seccion>(secciones);
                SendSourceChanged();
            }));
        }       

        /// <summary>
        /// Loading is just the base Filtrar call, so sections always come from the current filter.
        /// </summary>
        public void LoadSecciones()
        {
            Filtrar();
        }

        /// <summary>
        /// Does nothing while the cache is null. The section is appended to the end without
        /// changing Current.
        /// </summary>
        public void AddSeccion(Seccion seccion)
        {
            if (seccion == null || cache == null)
            {
                return;
            }

            cache.Add(seccion);
            SendSourceChanged();
        }

        public void RemoveSeccion(Seccion seccion)
        {
            if (seccion == null || cache == null)
            {
                return;
            }

            if (cache.Contains(seccion))
            {
                cache.Remove(seccion);
                // Current is cleared because the removed section may have been the selected one.
                Current = null;
                SendSourceChanged();
            }
        }

        #endregion
    }
}
