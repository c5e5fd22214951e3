/*
 * Contract that bundles read-only access to the ISourceFamilia, ISourceArticuloVenta,
 * ISourceSeccion and ISourceFavorito sources, the two article search objects and
 * IModelInfoArticulo, so a consumer reaches all of them through one reference.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
	public interface IModelArticulo
	{
		ISourceFamilia SourceFamilia { get; }
	    ISourceArticuloVenta SourceArticulo { get; }
        ISourceSeccion SourceSeccion { get; }
        ISourceFavorito SourceFavorito { get; }

        IBusquedaArticuloPorReferencia BusquedaArticuloPorReferencia { get; }
        IBusquedaArticuloPorDescripcion BusquedaArticuloPorDescripcion { get; }
        IModelInfoArticulo InfoArticulo { get; }

	}
}
