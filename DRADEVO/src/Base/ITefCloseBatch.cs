/*
 * Batch settlement, which takes no request and returns a TransactionResult.
 */
namespace DRADEVO.Base
{
	public interface ITefCloseBatch
	{
		TransactionResult DoBatchSettlement();
	}
}
