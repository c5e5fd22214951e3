namespace DRADEVO.Entities
{
    /// <summary>
    /// PorImporte is 0 and thus the default statistic.
    /// </summary>
    public enum TipoEstadisticaEntidad
    {
        PorImporte,
        PorPeso,
        PorUnidades,
        // Names the other parts use for the same values.
        Importe = PorImporte,
        Peso = PorPeso,
        Kilos = PorPeso,
        Unidades = PorUnidades,
        Unidad = PorUnidades
    }
}
