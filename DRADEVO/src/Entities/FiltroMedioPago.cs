namespace DRADEVO.Entities
{
    /// <summary>
    /// Filtro de busqueda contextual, utilizado para optimizar el rendimiento en la carga de medios de pago.
    /// </summary>
    public class FiltroMedioPago: Base.IFiltro
    {
        /// <summary>
        /// Descripcion para filtrar partes de la descripcion
        /// </summary>
        public string Descripcion { get; set; }

        /// <summary>
        /// ver en la busqueda los descatalogados?
        /// </summary>
        public bool VerDescatalogados { get; set; }
    }
}
