/*
 * Pairs an Inicial string with a Descripcion, both set by the constructor and writable later, on
 * the EntidadSeleccionable base.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ValorCodigoBarras : EntidadSeleccionable
    {
        #region Constructors

        public ValorCodigoBarras(string inicial, string descripcion)
        {
            Inicial = inicial;
            Descripcion = descripcion;
        }

        #endregion

        #region public members

        public string Inicial { get; set; }
        public string Descripcion { get; set; }

        #endregion
    }
}
