/*
 * Defines the configuration view contract and the enums used by it and its regions.
 * TipoRegionConfiguracion names each region the view can show. TipoFrameTrazabilidad names the
 * traceability frames. TipoEventoConexionCentral lists the steps of a central connection. The view
 * exposes one getter per nested region and switches between regions through ShowRegion.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// None is declared first, so it is the enum's default value of 0. The other values are
    /// numbered in declaration order, so inserting a member changes the numbers of every member
    /// after it.
    /// </summary>
    public enum TipoRegionConfiguracion
    {
        None,
        RegionEsquemaConfiguracion,
        RegionConfiguracionVenta,
        RegionTiposVenta,
        RegionSeguridad,
        RegionFamilia,
        RegionEdicionPantallaVenta,
        RegionBusquedaArticulos,
        RegionBusquedaFamilias,
        RegionEdicionArticulo,
        RegionEdicionMostradores,
        RegionTrazabilidad,
        RegionCodigosBarra,
        RegionEtiquetas,
        RegionTiquets,
        RegionBusquedaTarifa,
        RegionTarifa,
        RegionEmpresa,
        RegionCopiaSeguridad,
        RegionBusquedaUsuario,
        RegionUsuario,
        RegionDispositivos,
        RegionBusquedaMedioPago,
        RegionMedioPago,
        RegionBusquedaMoneda,
        RegionMoneda,
        RegionEdicionCotizacion,
        RegionConfiguracionRegional,
        RegionImpuesto,
        RegionBusquedaCliente,
        RegionEdicionCliente,
        RegionConfiguracionSistema,
        RegionBorradoVentas,
        RegionLogReplicacion,
        RegionBusquedaPresentacion,
        RegionEdicionPresentacion,
        RegionCobroElectronico,
        RegionInventario
    }

    /// <summary>
    /// Events of a central connection: choosing the central IP, choosing the central database,
    /// initializing, or cancelling.
    /// </summary>
    public enum TipoEventoConexionCentral
    {
        SeleccionIPCentral,
        SeleccionBDCentral,
        Inicializar,
        Cancelar
    }

    /// <summary>
    /// Passed to IRegionTrazabilidad.ShowFrame. Each value matches one of that region's four frame
    /// properties.
    /// </summary>
    public enum TipoFrameTrazabilidad
    {
        BusquedaTipoFicha,
        ConfiguracionTipoFicha,
        ConsultaFichas,
        EdicionFicha
    }


    public interface IViewConfiguracion : IView, IRegion
    {
        /// <summary>
        /// The controller paired with this view. IControllerConfiguracion points back to the view
        /// through ViewConfiguracion.
        /// </summary>
        IControllerConfiguracion Controller { get; }

        /// <summary>
        /// Takes only a region kind, while the controller's ShowRegion also takes a parameter
        /// object.
        /// </summary>
        void ShowRegion(TipoRegionConfiguracion region);

        /// <summary>
        /// Not every TipoRegionConfiguracion value has a getter in this list. RegionTiposVenta,
        /// RegionBusquedaFamilias, RegionEdicionMostradores, RegionBusquedaTarifa,
        /// RegionBusquedaMedioPago and RegionBusquedaMoneda have none.
        /// </summary>
        IRegionEsquemaConfiguracion RegionEsquemaConfiguracion { get; }

        IRegionBusquedaArticulo RegionBusquedaArticulo { get; }
        IRegionFamilia RegionFamilia { get; }
        IRegionTarifa RegionTarifa { get; }
        IRegionEdicionArticulo RegionEdicionArticulo { get; }
        IRegionEdicionPantallaVenta RegionEdicionPantallaVenta { get; }
        IRegionTrazabilidad RegionTrazabilidad { get; }
        IRegionCodigosBarra RegionCodigosBarra { get; }
        IRegionEmpresa RegionEmpresa { get; }
        IRegionEdicionMedioPago RegionEdicionMedioPago { get; }
        IRegionCobroElectronico RegionCobroElectronico { get; }
        IRegionCopiaSeguridad RegionCopiaSeguridad { get; }
        IRegionTiquets RegionTiquets{ get; }
        IRegionSeguridad RegionSeguridad { get; }
        IRegionConfiguracionVenta RegionConfiguracionVenta { get; }
        IRegionBusquedaUsuario RegionBusquedaUsuario { get; }
        IRegionUsuario RegionUsuario { get; }
        IRegionMoneda RegionMoneda { get; }
        IRegionEdicionCotizacion RegionEdicionCotizacion { get; }
        IRegionImpuesto RegionImpuesto { get; }
        IRegionLogReplicacion RegionLogReplicacion { get; }
        IRegionDispositivos RegionDispositivos { get; }
        IRegionConfiguracionRegional RegionConfiguracionRegional { get; }
        IRegionConfiguracionSistema RegionConfiguracionSistema { get; }
        IRegionBusquedaCliente RegionBusquedaCliente { get; }
        IRegionEdicionCliente RegionEdicionCliente { get; }
        IRegionBorradoVentas RegionBorradoVentas { get; }
        IRegionEtiquetas RegionEtiquetas { get; }
        IRegionEdicionPresentacion RegionEdicionPresentacion { get; }
        IRegionBusquedaPresentacion RegionBusquedaPresentacion { get; }
        IRegionInventario RegionInventario { get; }
    }
}
