/*
 * Printer activity states; Esperando is 0, so it is the default value.
 */
namespace DRADEVO.Base.Dispositivos
{
    public enum enumProcesoImpresora
    {
        Esperando,
        EnviandoLogo,
        ComprobandoEstado
    }
}
