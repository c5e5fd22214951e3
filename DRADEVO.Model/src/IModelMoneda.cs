/*
 * Returns the full list of currency records.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelMoneda
    {
        IList<DRADEVO.Entities.Moneda> GetAllMonedas();
    }
}
