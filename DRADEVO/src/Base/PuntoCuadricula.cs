namespace DRADEVO.Base
{
    /// <summary>
    /// Punto de la cuadrícula de una plantilla de etiqueta: su posición en pantalla y su fila y
    /// columna. Fila y columna -1 indican un punto fuera de la plantilla.
    /// </summary>
    public class PuntoCuadricula
    {
        public double X { get; set; }
        public double Y { get; set; }
        public int Fila { get; set; }
        public int Columna { get; set; }
    }
}
