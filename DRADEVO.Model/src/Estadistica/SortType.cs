namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// enum para identificar el tipo de ordenacion de las entidades para el filtro de estadística 
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// Ordena por código de entidad
        /// </summary>
        porCodigo,
        /// <summary>
        /// Ordena por descripción de la entidad
        /// </summary>
        porDescripcion,
        /// <summary>
        /// Ordena por nº de operaciones
        /// </summary>
        porOperaciones,
        /// <summary>
        /// Ordena por importe
        /// </summary>
        porImporte,
        /// <summary>
        /// Ordena por unidades
        /// </summary>
        porUnidades,
        /// <summary>
        /// Ordena por peso
        /// </summary>
        porPeso,
        /// <summary>
        /// Ordena por porcentaje (sobre el filtrado actual)
        /// </summary>
        porPorcentaje,
        /// <summary>
        /// Ordena por fecha de venta
        /// </summary>
        porFecha,
        /// <summary>
        /// Ordena por hora
        /// </summary>
        porHora,
        /// <summary>
        /// Ordena por tiempo de venta (en segundos)
        /// </summary>
        porTiempoVenta,
        /// <summary>
        /// Ordena por ventas por hora
        /// </summary>
        porVentasPorHora,
        /// <summary>
        /// Ordena por base imponible
        /// </summary>
        porBaseImponible,
        /// <summary>
        /// Ordena por descuento
        /// </summary>
        porDescuento
    }
}
