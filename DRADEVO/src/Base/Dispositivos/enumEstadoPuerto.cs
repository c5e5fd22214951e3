/*
 * Port state: Cerrado is 0, the default value, and Abierto is 1.
 */
namespace DRADEVO.Base.Dispositivos
{
    public enum enumEstadoPuerto
    {
        Cerrado,
        Abierto
    }
}
