using System;
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    /// <summary>
    /// Sales accumulation data service.
    /// </summary>
    public interface IDataServiceVenta
    {
        /// <summary>
        /// Obtiene los datos de un acumulado de ventas teórico.
        /// </summary>
        /// <returns>Lista con los datos del acumulado de ventas</returns>
        List<AcumuladoVenta> GetAcumuladoVentas();

        /// <summary>
        /// Borra los registros de la tabla ventas.
        /// </summary>
        /// <param name="fecha">Fecha hasta la que se borran todos los registros</param>
        AcumuladoVenta BorrarVentas(DateTime fecha);

        /// <summary>
        /// Sirve para comprobar si existen registros en la tabla de ventas.
        /// </summary>
        /// <param name="fecha">Fecha desde la cuál miramos las ventas</param>
        /// <returns>True si encuentra algún registro finalizado con la fecha indicada.</returns>
        bool ExistenVentasFinalizadas(DateTime fecha);
    }
}
