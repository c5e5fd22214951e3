/*
 * Contract for browsing traceability records. It offers a virtual source of FichaTrazabilidad
 * search results, read-only Busqueda and Informe objects, RefreshInforme, and a plain Dispose
 * method rather than IDisposable.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
	public interface IModelConsultaFichasTrazabilidad
	{
	    void Dispose();

	    void RefreshInforme();

        GenericVirtualSource<FichaTrazabilidad> SourceBusqueda { get; }
        IDataServiceTrazabilidad Service { get; }
        IViewManager ViewManager { get; }

        TipoFichaTrazabilidad TipoFicha { get; }

	    InformeFichaTrazabilidad Informe { get; }

	    BusquedaFichaTrazabilidad Busqueda { get; }
	}
}
