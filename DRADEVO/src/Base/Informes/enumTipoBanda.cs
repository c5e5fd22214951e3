/*
 * Band kinds: Fija is 0, the default value, and Detalle is 1.
 */
namespace DRADEVO.Base.Informes
{
    public enum enumTipoBanda
    {
        Fija,
        Detalle
    }
}
