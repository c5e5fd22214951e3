namespace BarcodeLib
{
    /// <summary>
    /// Simbologías que dibuja y calcula la aplicación. UNSPECIFIED no codifica nada (Blank).
    /// </summary>
    public enum BarcodeType
    {
        UNSPECIFIED,
        EAN13,
        CODE128,
        ITF14
    }
}
