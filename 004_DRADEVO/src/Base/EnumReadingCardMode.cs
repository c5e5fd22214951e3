namespace DRADEVO.Base
{
    /// <summary>
    /// None is 0, so an unset value means no card reading.
    /// </summary>
    public enum EnumReadingCardMode
    {
        None = 0,
        MsrPinpad = 1,
        MsrScalePos = 2
    }
}
