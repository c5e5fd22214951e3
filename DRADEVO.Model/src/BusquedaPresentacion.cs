/*
 * Supplies presentation search results to the generic description search base class by querying
 * the presentation data service with the search text. It also exposes the base class's search call
 * and completion event through IBusquedaPresentacion.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public class BusquedaPresentacion : GenericBusquedaDescripcion<Presentacion>, IBusquedaPresentacion
    {
        #region Metodos
        /// <summary>
        /// Any exception, whether from resolving the service or from running the query, is shown to
        /// the user and turned into an empty list, so the failure does not propagate to the search.
        /// </summary>
        protected override IList<Presentacion> GetValues(string textoABuscar)
        {
            try
            {
                var data = Container.Instance.Get<IDataServicePresentacion>();

                return data.GetPresentaciones(textoABuscar);
            }
            catch (Exception e)
            {
                // NOTE: Return an empty collection in case of exception.
                var result = new List<Presentacion>();

                ShowMessageError(e);

                return result;
            }
        }

        void IBusquedaPresentacion.Buscar(string texto)
        {
            base.Buscar(texto);
        }
        #endregion

        #region Eventos
        /// <summary>
        /// This is an explicit interface event whose handlers are attached and detached directly on
        /// the base class event.
        /// </summary>
        event EventHandler<BusquedaEntidadFinalizadaEventArgs> IBusquedaPresentacion.OnBusquedaFinalizada
        {
            add { base.OnBusquedaFinalizada += value; }
            remove { base.OnBusquedaFinalizada -= value; }
        }
        #endregion
    }
}
