/*
 * Holds a transaction request and result and builds customer and merchant reports.
 */
using DRADEVO.Base.Informes;

namespace DRADEVO.Base
{
	public interface IInformeComprobanteCobro
	{
		TransactionRequest Request { get; set; }

		TransactionResult Result { get; set; }
 
		Informe GetInformeCliente();

		Informe GetInformeComerciante();
	}
}
