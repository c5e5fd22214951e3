/*
 * Report row kinds, six values with Normal (0) as the default.
 */
namespace DRADEVO.Base.Informes
{
    public enum enumTipoFormatoFila
    {
        Normal,
        EnBlanco,
        Separacion,
        Imagen,
        SeparacionGuiones,
        CodigoBarras
    }
}
