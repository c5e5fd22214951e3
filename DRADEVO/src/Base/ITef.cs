/*
 * Card terminal contract: sending a sale and voiding a sale each map a TransactionRequest to a
 * TransactionResult.
 */
namespace DRADEVO.Base
{
    public interface ITef 
    {
		string Name { get; set; }

		EnumReadingCardMode ReadingCardMode { get; set; }
		
		bool IsInBackground { get; set; }

	    bool IsClosingBatchByZ { get; set; }

		TransactionResult SendSale(TransactionRequest request);
		
		TransactionResult VoidSale(TransactionRequest request);
	}
}
