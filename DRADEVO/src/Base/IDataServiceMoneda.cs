/*
 * Contract for currency data: lists with or without discontinued currencies, lookup with or
 * without coins, a description filter, the exchange rate for a date, saving, and deleting.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IDataServiceMoneda
    {
	    IList<Moneda> GetMonedas();

	    IList<Moneda> GetMonedas(bool cargarDescatalogadas);

	    Moneda GetMoneda(int idMoneda);

	    Moneda GetMoneda(int idMoneda, bool cargarPiezas);

	    Dictionary<int, bool> GetIdentificadoresMoneda();

	    IList<Moneda> GetMonedasFiltradasDescripcion(string filtroDescripcion);

	    Cotizacion GetCotizacion(int idMoneda, System.DateTime fecha);

	    void SaveMoneda(Moneda moneda);

	    void DeleteMoneda(int idMoneda);

	    void DeletePiezaMoneda(PiezaMoneda piezaMoneda);

	    bool CanDeleteMoneda(int idMoneda);

	    /// <summary>
	    /// Takes a list of currency ids, so several currencies are catalogued in one call.
	    /// </summary>
	    void CatalogarMonedas(IList<int> idsMonedas);
    }
}
