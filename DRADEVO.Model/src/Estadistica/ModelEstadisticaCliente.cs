/*
 * Provides client-specific statistics by loading the client first and then its sales figures from
 * the statistics data service. LoadEntidad records the client id in Filtro before the fetch, and
 * LoadVentasEntidad receives a FiltroEstadisticaEntidad.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model.Estadistica
{
    public class ModelEstadisticaCliente : ModelEstadisticaEntidad, IModelEstadisticaCliente
    {
        public Cliente Cliente { get; private set; }

        protected override void LoadEntidad(int idCliente)
        {
            try
            {
                this.Filtro.IdCliente = idCliente;
                IDataServiceCliente dataServiceCliente = Container.Instance.Get<IDataServiceCliente>();
                this.Cliente = dataServiceCliente.GetCliente(idCliente);
            }
            catch (Exception ex)
            {
                // If the lookup fails, Cliente is set to an empty instance so it is not left null,
                // and the exception is still rethrown to the caller.
                this.Cliente = new Cliente();
                throw ex;
            }
        }

        protected override IList<VentasPorEntidad> LoadVentasEntidad(FiltroEstadisticaEntidad filtro)
        {           
            IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
            IList<VentasPorEntidad> lista = dataService.GetEstadisticaCliente(filtro, ControlConexion.Instance.IsOnLine);
            return lista;
        }
        
    }
}
