namespace DRADEVO.Entities
{
    /// <summary>
    /// Guía del editor de etiquetas, pareja de GuiaHorizontalEtiqueta para el otro eje. Dato simple,
    /// sin notificación de cambios.
    /// </summary>
    public class GuiaVerticalEtiqueta
    {
        public long Id { get; set; }
        public double Y { get; set; }
        public bool IsEliminada { get; set; }
    }
}
