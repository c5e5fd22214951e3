/*
 * Image size modes with explicit values 0 to 3; Normal is the default.
 */
namespace DRADEVO.Base.Dispositivos
{
    public enum enumSizeImagen
    {
        Normal = 0,
        DoubleWidth = 1,
        DoubleHeight = 2,
        Quadruple = 3
    }
}
