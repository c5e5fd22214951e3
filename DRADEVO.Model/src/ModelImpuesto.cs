/*
 * Gives the views the tax list by resolving the tax data service from the container on each call
 * and passing the request through. The overload forwards cargarTipoImpuesto unchanged. There is no
 * error handling, so service exceptions reach the caller.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public class ModelImpuesto : IModelImpuesto
    {
        /// <summary>
        /// Devuelve todos los impuestos
        /// </summary>
        public IList<Impuesto> GetImpuestos()
        {
            var serviceImpuesto = Container.Instance.Get<IDataServiceImpuesto>();
            return serviceImpuesto.GetImpuestos();
        }

        /// <summary>
        /// Devuelve todos los impuestos
        /// </summary>
        public IList<Impuesto> GetImpuestos(bool cargarTipoImpuesto)
        {
            var serviceImpuesto = Container.Instance.Get<IDataServiceImpuesto>();
            return serviceImpuesto.GetImpuestos(cargarTipoImpuesto);
        }
    }
}
