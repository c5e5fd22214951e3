namespace DRADEVO.Model
{
    /// <summary>
    /// Scope of a price change: a tariff, one family, or selected items.
    /// </summary>
    public enum ConjuntoArticulosCambioPrecio
    {
        Tarifa,
        Familia,
        Seleccionados,
        // Names the other parts use for the same values.
        TodosTarifa = Tarifa,
        TodosFamilia = Familia,
        SoloArriculosSeleccionados = Seleccionados
    }
}
