namespace DRADEVO.Base
{
    /// <summary>
    /// None is last at 4, and the four sides take 0 to 3.
    /// </summary>
    public enum enumPosicionLeyenda
    {
        Left,
        Top,
        Right,
        Bottom,
        None,
        // Names the other parts use for the same values.
        Ninguna = None
    }
}
