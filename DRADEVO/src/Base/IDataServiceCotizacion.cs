/*
 * Exchange-rate access: the latest top rates, one currency's rate with an optional date, and
 * saving a batch.
 */
using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public interface IDataServiceCotizacion
    {
        List<Cotizacion> GetCotizacionesMoneda(int top);
        Cotizacion GetCotizacion(int idMoneda);
        Cotizacion GetCotizacion(int idMoneda, DateTime fecha);
        void Save(List<Cotizacion> cotizaciones);
    }
}
