/*
 * Contract for sale types: listing, lookup by id, the terminal's sale type, and saving.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IDataServiceTipoVenta
	{
        IList<TipoVenta> GetTiposVenta();
		
        TipoVenta GetTipoVenta(int idTipoVenta);

		TipoVenta GetTipoVentaTerminal();

		void SaveTipoVenta(TipoVenta tipoVenta);
	}
}
