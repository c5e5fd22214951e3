namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Screen layouts of the article selection, one set of zoom steps each (see ConfiguracionesTipoVenta).
    /// </summary>
    public enum enumTipoVenta
    {
        Rapida,
        Grandes,
        Simplificada,
        Preparada,
        Promo,
        Jamon
    }
}
