using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Filtro de secciones por el comienzo del nombre, con orden alfabético opcional.
    /// </summary>
    public class FiltroSeccion : IFiltro
    {
        public FiltroSeccion()
        {
        }

        public FiltroSeccion(bool ordenarAlfabeticamente)
        {
            this.OrdenarAlfabeticamente = ordenarAlfabeticamente;
        }

        public string Nombre { get; set; }

        public bool OrdenarAlfabeticamente { get; set; }
    }
}
