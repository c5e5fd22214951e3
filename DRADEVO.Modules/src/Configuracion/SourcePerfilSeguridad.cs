using System.Collections.Generic;
using System.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Source de perfiles de seguridad para la búsqueda de perfiles (FrameBusquedaFichaSeguridad).
    /// </summary>
    public class SourcePerfilSeguridad : TextFilteredVirtualSource<PerfilSeguridad>
    {
        /// <summary>
        /// Ejecuta el filtro fuera del hilo de la interfaz; la cache se cambia en el Dispatcher.
        /// </summary>
        protected override void ExecuteFiltro(object state)
        {
            string filtro = state as string;

            IDataServiceSeguridad dataService = Container.Instance.Get<IDataServiceSeguridad>();
            IList<PerfilSeguridad> perfiles = dataService.GetPerfilesSeguridad(filtro);

            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                cache = new List<PerfilSeguridad>(perfiles);
                SendSourceChanged();
            });
        }
    }
}
