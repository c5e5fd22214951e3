/*
 * Contract for tax data: reading taxes with or without their tax types, the first type of a tax,
 * saving, deleting, and a check before deleting.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceImpuesto
    {
        IList<Impuesto> GetImpuestos();

	    Impuesto GetImpuesto(int idImpuesto);

	    TipoImpuesto GetPrimerTipoImpuesto(int idImpuesto);

	    IList<Impuesto> GetImpuestos(bool cargarTipoImpuesto);

	    void Save(Impuesto impuesto);

	    void Delete(Impuesto impuesto);

	    bool CanDeleteImpuesto(int idImpuesto);
    }
}
