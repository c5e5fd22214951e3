namespace DRADEVO.Base
{
    /// <summary>
    /// None is 0, so an unset value means no card reading.
    /// </summary>
    public enum EnumReadingCardMode
    {
        None = 0,
        MsrPinpad = 1,
        MsrScalePos = 2,
        // Names the other parts use: the card reader of the pinpad or the one of the scale.
        Reader = MsrPinpad,
        Keyboard = MsrScalePos
    }
}
