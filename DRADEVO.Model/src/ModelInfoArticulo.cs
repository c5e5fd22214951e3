using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Consultas de articulo por id, servidas por el servicio de datos de articulos.
    /// </summary>
    public class ModelInfoArticulo : IModelInfoArticulo
    {
        private IDataServiceArticulo Service
        {
            get { return Container.Instance.Get<IDataServiceArticulo>(); }
        }

        public Articulo GetArticulo(int idArticulo)
        {
            return Service.GetArticulo(idArticulo);
        }

        public PrecioArticulo GetPrecioArticulo(int idArticulo, int idTarifa)
        {
            return Service.GetPrecioArticulo(idArticulo, idTarifa);
        }

        public short GetTipoEtiquetaArticulo(long idArticulo)
        {
            return Service.GetTipoEtiquetaArticulo(idArticulo);
        }
    }
}
