/*
 * Search result holding a list of ArticuloDescripcion that starts empty and has no setter, so
 * callers fill it in place.
 */
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    public class ResultBusquedaDescripcionArticulo
    {
        private IList<ArticuloDescripcion> descripciones;

        public ResultBusquedaDescripcionArticulo()
        {
            descripciones = new List<ArticuloDescripcion>();
        }

        public IList<ArticuloDescripcion> Descripciones
        {
            get { return descripciones; }
        }
    }
}
