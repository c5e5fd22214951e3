namespace DRADEVO.Base
{
    /// <summary>
    /// Member names are lower case, so ToString() yields exactly bmp, png or jpg.
    /// </summary>
    public enum TipoImagen
    {
        bmp,
        png,
        jpg,
        // Names the other parts use for the same values.
        Png = png,
        Jpg = jpg,
        JPEG = jpg,
        Jpge = jpg
    }
}
