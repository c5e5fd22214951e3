namespace DRADEVO.Base
{
    /// <summary>
    /// Numero is 0 and thus the default, and Moneda and Porcentaje follow implicitly.
    /// </summary>
    public enum enumTipoPropiedad
    {
        Numero,
        Moneda,
        Porcentaje,
        Unidades,
        // Names the other parts use for the same values.
        Integer = Unidades,
        cHabilitarPeso = Unidades,
        cHabilitarSales = Moneda
    }
}
