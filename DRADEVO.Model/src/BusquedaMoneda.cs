using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Currency search by description.
    /// </summary>
    public class BusquedaMoneda : GenericBusquedaDescripcion<Moneda>, IBusquedaMoneda
    {
        protected override IList<Moneda> GetValues(string textoABuscar)
        {
            IList<Moneda> resultado;
            try
            {
                IDataServiceMoneda service = Container.Instance.Get<IDataServiceMoneda>();
                resultado = service.GetMonedasFiltradasDescripcion(textoABuscar);
            }
            catch (Exception ex)
            {
                resultado = new List<Moneda>();
                this.ShowMessageError(ex);
            }
            return resultado;
        }
    }
}
