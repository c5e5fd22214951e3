/*
 * Plain holder of two integers, Fila and SpanFilas, without validation.
 */
namespace DRADEVO.Entities
{
    public class SpanVertical
    {
        public int Fila
        {
            get;
            set;
        }
        public int SpanFilas
        {
            get;
            set;
        }
    }
}
