namespace DRADEVO.Entities
{
    /// <summary>
    /// This is backed by short, with the same members and order as TipoNumeracionTiquets, but the
    /// two types do not convert implicitly.
    /// </summary>
    public enum DestinoPresentacion : short
    { 
        PorSistema,
        PorMostrador,
        PorTerminal,
        // Names the other parts use for the same values.
        Sistema = PorSistema,
        Mostrador = PorMostrador,
        Terminal = PorTerminal 
    }
}
