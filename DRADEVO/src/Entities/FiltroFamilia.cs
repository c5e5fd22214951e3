/*
 * Filter settings implementing IFiltro: an optional section id and two sort flags. The
 * parameterless constructor sets them to null and false; the other constructor copies its
 * arguments unchanged.
 */
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class FiltroFamilia : IFiltro
    {
        public FiltroFamilia()
        {
            this.IdSeccion = null;
            this.OrdenarPorPosicion = false;
            this.OrdenarPorDescripcion = false;
        }

        public FiltroFamilia(int? idSeccion, bool ordenarPorPosicion, bool ordenarPorDescripcion)
        {
            this.IdSeccion = idSeccion;
            this.OrdenarPorPosicion = ordenarPorPosicion;
            this.OrdenarPorDescripcion = ordenarPorDescripcion;
        }

        public int? IdSeccion { get; set; }

        public bool OrdenarPorPosicion { get; set; }

        public bool OrdenarPorDescripcion { get; set; }
    }
}
