/*
 * Plain data holder for one column: id, index, width and X position, with no logic.
 */
namespace DRADEVO.Entities
{
    public class ColumnaEtiqueta
    {
        public int IdColumna { get; set; }
        public int Indice { get; set; }
        public double Width { get; set; }
        public double X { get; set; }

    }
}
