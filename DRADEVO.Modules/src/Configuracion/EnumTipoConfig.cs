using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Opciones del árbol de sistema; el valor es el Id del ItemConfiguracion (TipoPermiso) que crea TreeSourceConfigSistema.
    /// </summary>
    public enum EnumTipoConfigSistema
    {
        opEmpresa = TipoPermiso.CONFIG_EMPRESA,
        opBalanzaSeccionDefecto = TipoPermiso.CONFIG_RED,
        opDispositivos = TipoPermiso.CONFIG_DISPOSITIVOS,
        opCopiaSeguridad = TipoPermiso.CONFIG_COPIASSEGURIDAD,
        opBorradoVenta = TipoPermiso.CONFIG_BORRADOVENTAS,
        opBusquedaCliente = TipoPermiso.CONFIG_CLIENTES,
        opUsuario = TipoPermiso.CONFIG_VENDEDORES,
        opMediosPago = TipoPermiso.CONFIG_MEDIOSPAGO,
        opConfiguracionVenta = TipoPermiso.CONFIG_VENTA,
        opTiposVentas = TipoPermiso.CONFIG_TIPOSVENTA,
        opPerfil = TipoPermiso.CONFIG_PERMISOS,
        opGestionPresentaciones = TipoPermiso.CONFIG_PRESENTACIONES,
        opCobroElectronico = TipoPermiso.CONFIG_COBROELECTRONICO
    }

    /// <summary>
    /// Opciones del árbol de artículos (TreeSourceConfigArticulo).
    /// </summary>
    public enum EnumTipoConfigArticulo
    {
        opEdicionMostradores = TipoPermiso.CONFIG_MOSTRADORES,
        opMantenimientoFamilias = TipoPermiso.CONFIG_FAMILIAS,
        opConfiguracionTecladoVenta = TipoPermiso.CONFIG_PANTALLAVENTA,
        opTiquets = TipoPermiso.CONFIG_TIQUETS,
        opFormatosEtiqueta = TipoPermiso.CONFIG_ETIQUETAS,
        opBusquedaArticulo = TipoPermiso.CONFIG_ARTICULO,
        opBusquedaTarifa = TipoPermiso.CONFIG_TARIFAS,
        opBusquedaTrazabilidad = TipoPermiso.CONFIG_TRAZABILIDAD,
        opCodigosBarraEspeciales = TipoPermiso.CONFIG_CODIGOSBARRA,
        opInventario = TipoPermiso.CONFIG_INVENTARIO
    }

    /// <summary>
    /// Opciones del árbol de configuración regional (TreeSourceConfigRegional).
    /// </summary>
    public enum EnumTipoConfigRegional
    {
        opConfiguracionRegional = TipoPermiso.CONFIG_REGIONAL,
        opMonedasSistema = TipoPermiso.CONFIG_MONEDA,
        opCotizacion = TipoPermiso.CONFIG_COTIZACIONES,
        opConfiguracionIVA = TipoPermiso.CONFIG_IMPUESTOS
    }
}
