/*
 * Builds receipts for a charge or a refund from the same request, result, company and currency.
 */
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface ITefComprobanteCobro
	{
		IInformeComprobanteCobro GetComprobanteCobro(TransactionRequest request, TransactionResult result, Empresa empresa, Moneda moneda);
		IInformeComprobanteCobro GetComprobanteDevolucion(TransactionRequest request, TransactionResult result, Empresa empresa, Moneda moneda);
	}
}
