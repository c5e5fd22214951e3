using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Filtro de usuarios (vendedores). Con UsarRegistroEntrada solo se listan los registrados en
    /// ListaRegistrados; IdSeccion distinto de 0 ordena por los usuarios de esa sección.
    /// </summary>
    public class FiltroUsuario : IFiltro
    {
        public string FiltroNombre { get; set; }

        public int IdSeccion { get; set; }

        public bool IncluirImagen { get; set; }

        public bool VerDescatalogados { get; set; }

        public bool OrdernarPorNombre { get; set; }

        public bool UsarRegistroEntrada { get; set; }

        public List<int> ListaRegistrados { get; set; }
    }
}
