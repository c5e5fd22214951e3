/*
 * Pre-authorization, post-authorization and the post-authorization void, each mapping a
 * TransactionRequest to a TransactionResult.
 */
namespace DRADEVO.Base
{
	public interface ITefPostAuthorization
	{
		TransactionResult SendPreAuthorization(TransactionRequest request);

		TransactionResult SendPostAuthorization(TransactionRequest request);

		TransactionResult VoidPostAuthorization(TransactionRequest request);
	}
}
