namespace DRADEVO.Entities
{
    /// <summary>
    /// None = -1 lets Factura take 0, so a zeroed field reads as Factura, not None.
    /// </summary>
    public enum TipoDocumento : int
    { 
        None = -1,
        Factura, 
        Tiquet, 
        Envasado,
        AutoServicio,
        // Names the other parts use for the same values.
        Ticket = Tiquet,
        Tiquets = Tiquet,
        Facturas = Factura
    }
}
