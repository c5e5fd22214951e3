using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// Implementación de la lógica de negocio para las estadísticas de Articulos
    /// </summary>
    public class ModelEstadisticaArticulo : ModelEstadisticaEntidad, IModelEstadisticaArticulo
    {
        /// <summary>
        /// Articulo
        /// </summary>
        public Articulo Articulo { get; private set; }

        /// <summary>
        /// Carga el artículo por id
        /// </summary>
        /// <param name="idArticulo"></param>
        protected override void LoadEntidad(int idArticulo)
        {
            try
            {
                // The article id is stored in the filter before the service call, so it is set
                // even if loading the header fails.
                Filtro.IdArticulo = idArticulo;

                IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
                Articulo = dataService.GetCabeceraArticulo(idArticulo);
            }
            catch (Exception ex)
            {
                // On failure Articulo is an empty object rather than null, and the exception is
                // rethrown for Initialize to show.
                Articulo = new Articulo();
                throw ex;
            }
        }

        /// <summary>
        /// Carga las ventas de una entidad a partir del filtro
        /// </summary>
        /// <returns></returns>
        protected override IList<VentasPorEntidad> LoadVentasEntidad(FiltroEstadisticaEntidad filtro)
        {
            IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
            // The current connection state is passed so the service can choose between online and
            // local data.
            IList<VentasPorEntidad> result = dataService.GetEstadisticaArticulo(filtro, ControlConexion.Instance.IsOnLine);

            return result;
        }
    } //class
}
