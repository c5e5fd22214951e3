/*
 * Contract for cash-count report data: summaries by payment method, seller, tax, family and
 * overall sales, plus the breakdown of one payment method. Each query exists twice, once scoped to
 * a cash count by Guid and once to a date range. Every member filters by a list of document types.
 */
using static DRADEVO.Entities.DataInformeArqueo;
using System;
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceInformeArqueo
    {
        /// <summary>
        /// Payment-method summaries and breakdowns also take a currency id, so their results are
        /// per currency.
        /// </summary>
        List<DetalleMedioPago> GetResumenMediosPago(int idMoneda, Guid idArqueo, List<TipoDocumento> tiposDocumento);

        DetalleDesgloseMedioPago GetDesgloseMedioPago(int idMedioPago, int idMoneda, Guid idArqueo, List<TipoDocumento> tiposDocumento);

        List<DataVendedor> GetResumenVendedor(Guid idArqueo, List<TipoDocumento> tiposDocumento);

        List<DataImpuesto> GetResumenImpuesto(Guid idArqueo, List<TipoDocumento> tiposDocumento);

        List<DataFamilia> GetResumenFamilia(Guid idArqueo, List<TipoDocumento> tiposDocumento);

        BloqueResumenVentas GetResumenVentas(Guid idArqueo, List<TipoDocumento> tiposDocumento);



        /// <summary>
        /// The date-range overloads return the same types as the cash-count overloads above.
        /// </summary>
        List<DetalleMedioPago> GetResumenMediosPago(int idMoneda, DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento);

        BloqueResumenVentas GetResumenVentas(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento);

        List<DataVendedor> GetResumenVendedor(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento);

        List<DataFamilia> GetResumenFamilia(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento);

        List<DataImpuesto> GetResumenImpuesto(DateTime fechaIni, DateTime fechaFin, List<TipoDocumento> tiposDocumento);

        DetalleDesgloseMedioPago GetDesgloseMedioPago(int idMedioPago, int idMoneda, DateTime fechaInicio, DateTime fechaFin, List<TipoDocumento> tiposDocumento);
    }
}
