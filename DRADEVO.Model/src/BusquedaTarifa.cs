/*
 * Searches tariffs by description for the generic description search: it asks the tariff data
 * service resolved from Container.Instance for matches to the typed text and hands back that list.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;


namespace DRADEVO.Model
{
    #region Búsquedas y selección de la entidad correspondiente

    #region Tarifa
    public class BusquedaTarifa : GenericBusquedaDescripcion<Tarifa>
    {
        protected override IList<Tarifa> GetValues(string textoABuscar)
        {
            IList<Tarifa> resultado;
            try
            {
                IDataServiceTarifa dataServiceTarifa = Container.Instance.Get<IDataServiceTarifa>();
                resultado = dataServiceTarifa.GetTarifasByDescripcion(textoABuscar);
            }
            catch (Exception ex)
            {
                // On any failure the error is shown and an empty list is returned, so callers
                // always get a list back.
                resultado = new List<Tarifa>();
                base.ShowMessageError(ex);
            }
            return resultado;
        }
    }
    #endregion
    
    #endregion

}
