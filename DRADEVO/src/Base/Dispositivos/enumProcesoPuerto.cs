/*
 * Port activity states: Esperando (0, the default), Leyendo and Escribiendo.
 */
namespace DRADEVO.Base.Dispositivos
{
    public enum enumProcesoPuerto
    {
        Esperando,
        Leyendo,
        Escribiendo
    }
}
