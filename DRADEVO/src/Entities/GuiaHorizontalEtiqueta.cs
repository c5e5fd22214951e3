/*
 * Holds a horizontal label guide's id, its X position and a deleted flag.
 */
namespace DRADEVO.Entities
{
    public class GuiaHorizontalEtiqueta
    {
        public long Id { get; set; }
        public double X { get; set; }
        public bool IsEliminada { get; set; }
    }
}
