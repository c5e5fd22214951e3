/*
 * Carries filter values for IFiltro consumers: an optional IdTarifa, left null by the
 * parameterless constructor, and an alphabetical-ordering flag, false by default.
 */
namespace DRADEVO.Base
{
    public class FiltroTarifa : IFiltro
    {
        public FiltroTarifa()
        {
            IdTarifa = null;
            OrdenarAlfabeticamente = false;
        }

        public FiltroTarifa(int? idTarifa, bool ordenarAlfabeticamente)
        {
            IdTarifa = idTarifa;
            OrdenarAlfabeticamente = ordenarAlfabeticamente;
        }

        public int? IdTarifa { get; set; }
        public bool OrdenarAlfabeticamente { get; set; }
    }
}
