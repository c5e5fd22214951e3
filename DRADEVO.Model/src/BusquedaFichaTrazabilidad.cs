/*
 * Runs the text search for FichaTrazabilidad records. Each query text goes, together with the type
 * id fixed at construction, to the traceability data service resolved from the container. Any
 * failure becomes an empty result plus an error message.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
	public class BusquedaFichaTrazabilidad : GenericBusquedaDescripcion<FichaTrazabilidad>, IBusquedaFichaTrazabilidad
	{
        int idTipoFichaTrazabilidad = -1;

        public BusquedaFichaTrazabilidad(int idTipoFichaTrazabilidad)
        {
            this.idTipoFichaTrazabilidad = idTipoFichaTrazabilidad;
        }

		protected override IList<FichaTrazabilidad> GetValues(string textoABuscar)
		{
            IList<FichaTrazabilidad> source;
            try
            {
                IDataServiceTrazabilidad dataServicesTrazabilidad = Container.Instance.Get<IDataServiceTrazabilidad>();
                source = dataServicesTrazabilidad.GetFichasByNumeroYAlias(textoABuscar, this.idTipoFichaTrazabilidad);
            }
            catch (System.Exception ex)
            {
                // Returning an empty list rather than null keeps the result enumerable after the
                // error has been reported.
                source = new List<FichaTrazabilidad>();
                this.ShowMessageError(ex);
            }
			return source;
		}
	}
}
