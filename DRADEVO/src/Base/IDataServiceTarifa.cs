/*
 * Contract for tariff and price data: filtered and text search, single and bulk price saving,
 * price fixing, deletion, and checks for section assignment and for tariffs without prices.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IDataServiceTarifa
    {
        List<Tarifa> GetTarifas(FiltroTarifa filtro);

	    Precio GetPrecio(int idPrecio);

	    void SavePrecio(Precio precio);

		/// <summary>
		/// Guardar una lista de precios.
		/// </summary>
	    void SavePrecios(IList<Precio> precios);

	    /// <summary>
	    /// Prices come grouped in a dictionary keyed by int, with a list of prices under each key,
	    /// all for one tariff id.
	    /// </summary>
	    void FijarPrecios(int idTarifa, Dictionary<int, List<Precio>> preciosArticulo);

	    void DeletePrecio(int idPrecio);

	    IList<Tarifa> GetTarifasByDescripcion(string textoABuscar);

	    void DeleteTarifa(int idTarifa);

	    void SaveTarifa(Tarifa tarifa);

		bool IsTarifaAsignadaSeccion(int idTarifa);

		bool IsTarifaSinPrecios(Tarifa tarifa);
    }
}
