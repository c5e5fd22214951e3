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
        // Steps the sale screen sets or reads that no process of the model raises.
        Password,
        VistaTecladoUdsDireccion,
        // Names the sale screen reads for the packaging steps above.
        InicioEnvasado = SeleccionVendedor,
        SeleccionEnvasado = SeleccionVendedor,
        SelectorArticulos = SeleccionArticuloEnvasado,
        PedirEnvasado = SeleccionArticuloEnvasado,
        // Names the sale screen reads for the scale sale steps.
        VentaArticulo = VentaBalanza,
        Venta = VentaBalanzaConTotalVisible,
        // Name the sale screen reads for the TPV sale step.
        InicioTicketRestaurante = VentaTPV,
        // Name the TPV ticket's seller button sets: back to the seller step.
        Cobro = SeleccionVendedor
    }
}
