/*
 * Returns tax records; the overload also takes a cargarTipoImpuesto flag.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelImpuesto
    {
        IList<Impuesto> GetImpuestos();
        IList<Impuesto> GetImpuestos(bool cargarTipoImpuesto);
    }
}
