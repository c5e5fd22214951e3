namespace DRADEVO.Model
{
    /// <summary>
    /// Sale screen states. None is the first value, so it is the default.
    /// </summary>
    public enum EstadoVenta
    {
        None,
        VentaBalanza,
        VentaBalanzaConTotalVisible,
        VentaTPV,
        SeleccionVendedor,
        SeleccionArticuloEnvasado,
        Envasado,
        AutoServicio,
        // Names the sale screen reads for the packaging steps above.
        InicioEnvasado = SeleccionVendedor,
        SeleccionEnvasado = SeleccionVendedor,
        SelectorArticulos = SeleccionArticuloEnvasado,
        PedirEnvasado = SeleccionArticuloEnvasado
    }
}
