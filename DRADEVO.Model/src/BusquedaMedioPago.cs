using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Payment method search by description; discontinued ones are left out.
    /// </summary>
    public class BusquedaMedioPago : GenericBusquedaDescripcion<MedioPago>, IBusquedaMedioPago
    {
        protected override IList<MedioPago> GetValues(string textoABuscar)
        {
            IList<MedioPago> resultado;
            try
            {
                IDataServiceMedioPago service = Container.Instance.Get<IDataServiceMedioPago>();
                FiltroMedioPago filtro = new FiltroMedioPago();
                filtro.Descripcion = textoABuscar;
                filtro.VerDescatalogados = false;
                resultado = service.GetMediosPago(filtro);
            }
            catch (Exception ex)
            {
                resultado = new List<MedioPago>();
                this.ShowMessageError(ex);
            }
            return resultado;
        }
    }
}
