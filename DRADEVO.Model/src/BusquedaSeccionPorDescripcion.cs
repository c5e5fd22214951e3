/*
 * Searches sections by description: GetValues asks the article data service, resolved from the
 * container, for sections filtered by name with the search text and sorted alphabetically, and
 * returns them as a list.
 */
using System.Collections.Generic;
using System.Linq;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class BusquedaSeccionPorDescripcion : GenericBusquedaDescripcion<Seccion>
    {
        protected override IList<Seccion> GetValues(string textoABuscar)
        {
            IDataServiceArticulo servicioArticulo = Container.Instance.Get<IDataServiceArticulo>();
            FiltroSeccion filtro = new FiltroSeccion() { Nombre = textoABuscar, OrdenarAlfabeticamente = true };
            IList<Seccion> lst = servicioArticulo.GetSecciones(filtro).ToList();

            return lst;
        }
    }
}
