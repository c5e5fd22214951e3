namespace DRADEVO.Base
{
    /// <summary>
    /// Lineas is 0, so it is the value of an unset field of this type.
    /// </summary>
    public enum enumTipoGrafico
    {
        Lineas,
        Barras,
        // Names the other parts use for the same values.
        Linea = Lineas
    }
}
