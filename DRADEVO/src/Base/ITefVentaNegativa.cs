/*
 * Credit and credit void, each mapping a TransactionRequest to a TransactionResult.
 */
namespace DRADEVO.Base
{
	public interface ITefVentaNegativa
	{
		TransactionResult SendCredit(TransactionRequest request);

		TransactionResult VoidCredit(TransactionRequest request);
	}
}
