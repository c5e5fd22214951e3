/*
 * Plain holder of two integers, Columna and SpanColumnas, without validation.
 */
namespace DRADEVO.Entities
{
    public class SpanHorizontal
    {
        public int Columna
        {
            get;
            set;
        }
        public int SpanColumnas
        {
            get;
            set;
        }
    }
}
