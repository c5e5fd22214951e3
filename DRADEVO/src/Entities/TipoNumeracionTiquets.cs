/*
 * Ticket numbering options stored as short: PorSistema 0, PorMostrador 1, PorTerminal 2.
 */
namespace DRADEVO.Entities
{
    public enum TipoNumeracionTiquets : short
    {
        PorSistema, PorMostrador, PorTerminal
    }
}
