/*
 * Searches trazabilidad record types by description for the generic description search base class,
 * using the data service from the container. The explicit interface members only forward to the
 * base class's Buscar and its completion event.
 */
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class BusquedaTipoFichaTrazabilidad : GenericBusquedaDescripcion<TipoFichaTrazabilidad>, IBusquedaTipoFichaTrazabilidad
    {
        /// <summary>
        /// On any failure the error is shown and an empty list is returned, so the search still
        /// ends with no results instead of throwing.
        /// </summary>
        protected override IList<TipoFichaTrazabilidad> GetValues(string textoABuscar)
        {
            try
            {
                IDataServiceTrazabilidad dataService = Container.Instance.Get<IDataServiceTrazabilidad>();
                return dataService.GetTiposFichaByDescripcion(textoABuscar);
            }
            catch (System.Exception ex)
            {
                this.ShowMessageError(ex);
                return new List<TipoFichaTrazabilidad>();
            }
        }

        #region IBusquedaTipoFichaTrazabilidad

        void IBusquedaTipoFichaTrazabilidad.Buscar(string textoABuscar)
        {
            this.Buscar(textoABuscar);
        }

        event System.EventHandler<BusquedaEntidadFinalizadaEventArgs> IBusquedaTipoFichaTrazabilidad.OnBusquedaFinalizada
        {
            add { this.OnBusquedaFinalizada += value; }
            remove { this.OnBusquedaFinalizada -= value; }
        }

        #endregion IBusquedaTipoFichaTrazabilidad
    }
}
