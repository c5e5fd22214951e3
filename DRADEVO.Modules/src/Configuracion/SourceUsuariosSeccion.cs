using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Vendedores de una sección, en orden de Posicion, para el visor de la ficha de sección
    /// (RegionFichaSeccion). Guarda su propia lista: la relación de la sección se cambia aparte.
    /// </summary>
    public class SourceUsuariosSeccion : GenericVirtualSource<Usuario>
    {
        public SourceUsuariosSeccion(IEnumerable<Usuario> usuarios)
        {
            SetValues(usuarios == null ? new List<Usuario>() : usuarios.OrderBy(u => u.Posicion).ToList());
        }

        public void RemoveUsuario(int idUsuario)
        {
            if (cache != null)
            {
                Remove(cache.FirstOrDefault(u => u.IdUsuario == idUsuario));
            }
        }
    }
}
