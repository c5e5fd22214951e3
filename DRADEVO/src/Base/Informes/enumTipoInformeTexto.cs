/*
 * Text report kinds: Tiquet, Abono, Factura and Z, numbered 0 to 3.
 */
namespace DRADEVO.Base.Informes
{
    public enum enumTipoInformeTexto
    {
        Tiquet,
        Abono,
        Factura,
        Z
    }
}
