namespace DRADEVO.Entities
{
    /// <summary>
    /// EtiquetaArticulo is 0 and thus the default label type.
    /// </summary>
    public enum TipoEtiqueta
    {
        EtiquetaArticulo,
        EtiquetaTotalVenta,
        EtiquetaTotalEnvasado
    }
}
