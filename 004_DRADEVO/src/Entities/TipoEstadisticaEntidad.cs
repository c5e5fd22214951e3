namespace DRADEVO.Entities
{
    /// <summary>
    /// PorImporte is 0 and thus the default statistic.
    /// </summary>
    public enum TipoEstadisticaEntidad
    {
        PorImporte,
        PorPeso,
        PorUnidades
    }
}
