using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    /// <summary>
    /// Interface del servicio de datos para el Stock
    /// </summary>
	public interface IDataServiceStock
    {
        /// <summary>
        /// Cargar el Stock de un artículo determinado
        /// </summary>
        /// <param name="idArticulo">Identificador del artículo</param>
        /// <returns>Stock correspondiente</returns>
        Stock GetStock(int idArticulo);

        /// <summary>
        /// Actualizar el stock de un articulo determinado.
        /// </summary>
        /// <param name="stock">Stock a actualizar</param>
        void UpdateStock(Stock stock);

        /// <summary>
        /// Actualizar el stock de los artículos determinados.
        /// </summary>
        /// <param name="unidadesVendidas">Cantidades a actualizar por artículo</param>
        void ActualizarUnidadesVendidas(Dictionary<int, decimal> unidadesVendidas);
	}
}
