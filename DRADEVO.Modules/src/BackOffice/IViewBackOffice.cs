/*
 * Lists the back-office menu options and declares the main back-office view, which is itself a
 * region and exposes five sub-regions read-only.
 */
namespace DRADEVO.Modules.BackOffice
{
    public enum OpcionMenuBackupOffice
    {
        SeleccionarTienda,
        EditarTienda,
        SalirAplicacion,
        EjecutarModuloConfiguracion,
        EjecutarModuloEstadistica,
        EjecutarModuloConsultaVentas
    }

    public interface IViewBackOffice : Base.IView, Base.IRegion
    {
        IRegionBusquedaTienda RegionBusquedaTienda { get; }
        IRegionTienda RegionTienda { get; }
        IRegionMenuBackOffice RegionMenu { get; }
        IRegionConfiguracionBackOffice RegionConfiguracion { get; }
        IRegionAsistenteTienda RegionAsistenteTienda { get; }
        /// <summary>
        /// Selects the region to show by its TipoRegionBackOffice kind rather than by one of the
        /// region properties above.
        /// </summary>
        void ShowRegion(TipoRegionBackOffice region);
    }
}
