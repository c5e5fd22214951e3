/*
 * Serves currency data to the views by resolving the currency or system data service from the
 * container on each call. Only the default-currency lookup catches errors; it shows them in a
 * message box and returns null. The other two methods let service exceptions reach the caller.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public class ModelMoneda : IModelMoneda
    {
        /// <summary>
        /// Devuelve todas las monedas
        /// </summary>
        public IList<Moneda> GetAllMonedas()
        {
            var serviceMoneda = Container.Instance.Get<IDataServiceMoneda>();
            return serviceMoneda.GetMonedas();
        }

        /// <summary>
        /// Obtiene la moneda correspondiente al idMoneda indicado
        /// </summary>
        public Moneda GetMoneda(int idMoneda)
        {
            var serviceMoneda = Container.Instance.Get<IDataServiceMoneda>();
            // What happens for an unknown id is decided by the service.
            return serviceMoneda.GetMoneda(idMoneda);
        }
                
        /// <summary>
        /// Devuelve la moneda por defecto
        /// </summary>
        public Moneda GetMonedaDefecto()
        {
            Moneda monedaDefecto = null;
            try
            {
                var serviceSistema = Container.Instance.Get<IDataServiceSistema>();
                monedaDefecto = serviceSistema.GetMonedaSistema();
            }
            catch (Exception ex)
            {
                var viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);                
            }            
            // Null here means the lookup failed and the error has already been shown.
            return monedaDefecto;
        }
    }
}
