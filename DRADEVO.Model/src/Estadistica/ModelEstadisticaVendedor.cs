/*
 * Loads a seller and that seller's sales statistics for the entity statistics base class, passing
 * the connection state to the statistics service.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model.Estadistica
{
    public class ModelEstadisticaVendedor: ModelEstadisticaEntidad, IModelEstadisticaVendedor
    {
        public Usuario Vendedor { get; private set; }

        /// <summary>
        /// The filter's seller id is set before the user lookup. On failure Vendedor becomes an
        /// empty Usuario, so it is never left null, and the exception is rethrown to the caller.
        /// </summary>
        protected override void LoadEntidad(int idVendedor)
        {
            try
            {
                this.Filtro.IdVendedor = idVendedor;

                IDataServiceUsuario service = Container.Instance.Get<IDataServiceUsuario>();
                this.Vendedor = service.GetUsuario(idVendedor);
            }
            catch (Exception exception)
            {
                this.Vendedor = new Usuario();
                throw exception;
            }
        }

        protected override IList<VentasPorEntidad> LoadVentasEntidad(FiltroEstadisticaEntidad filtro)
        {
            IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
            IList<VentasPorEntidad> lVentas = service.GetEstadisticaVendedor(filtro, ControlConexion.Instance.IsOnLine);

            return lVentas;
        }
    }
}
