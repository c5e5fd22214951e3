/*
 * Number formatting kinds; Cantidad is an alias with the same value as Unidades.
 */
namespace DRADEVO.Base.Informes
{
    public enum enumTipoFormateo
    {
        None,
        Importe,
        Porcentaje,
        Unidades,
        Peso,
        Cantidad = Unidades
    }
}
