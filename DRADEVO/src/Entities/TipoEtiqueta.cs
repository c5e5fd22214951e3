/*
 * Label kinds: three distinct values 0 to 2, followed by aliases.
 */
namespace DRADEVO.Entities
{
    public enum TipoEtiqueta
    {
        EtiquetaArticulo,
        EtiquetaTotalVenta,
        EtiquetaTotalEnvasado,
        // Names the other parts use for the same values.
        Articulo = EtiquetaArticulo,
        Producto = EtiquetaArticulo,
        Documento = EtiquetaTotalVenta,
        TotalDocumento = EtiquetaTotalVenta,
        EnvasadoTotal = EtiquetaTotalEnvasado,
        TotalEnvasado = EtiquetaTotalEnvasado,
        /// <summary>
        /// Ticket maps to EtiquetaArticulo while VentaPesables maps to EtiquetaTotalVenta; a switch
        /// can hold only one label per value.
        /// </summary>
        Ticket = EtiquetaArticulo,
        VentaPesables = EtiquetaTotalVenta
    }
}
