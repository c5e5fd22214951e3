/*
 * Line positions: None is 0, the default, followed by the four sides.
 */
namespace DRADEVO.Entities
{
    public enum TipoLinea
    {
        None,
        Izquierda,
        Derecha,
        Superior,
        Inferior
    }
}
