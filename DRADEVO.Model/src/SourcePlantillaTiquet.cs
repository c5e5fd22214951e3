/*
 * Loads the ticket templates matching a text filter from the data service, then replaces the
 * cached list and announces the change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using EPELSA;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Source de plantillas de Tiquet
    /// </summary>
    public class SourcePlantillaTiquet : TextFilteredVirtualSource<PlantillaTiquet>
    {
        /// <summary>
        /// Ejecuta el filtro
        /// </summary>
        protected override void ExecuteFiltro(object state)
        {
            string filtro = state as string;

            IDataServicePlantillasTiquet dataService = Container.Instance.Get<IDataServicePlantillasTiquet>();
            IList<PlantillaTiquet> plantillas = dataService.GetPlantillasTiquet(filtro);

            // The cache swap and change notification run on the Dispatcher, so bound UI sees them
            // on its own thread.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                cache = new List<PlantillaTiquet>(plantillas);
                SendSourceChanged();
            });
        }
    }
}
