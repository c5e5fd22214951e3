/*
 * Text alignment choices: left, right or centred.
 */
namespace DRADEVO.Modules.Etiquetas
{
    public enum TipoAlineacion
    {
        Izquierda,
        Derecha,
        Centrado
    }
}
