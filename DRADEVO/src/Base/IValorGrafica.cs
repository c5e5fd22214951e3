/*
 * One chart value: a text caption with a decimal amount.
 */
namespace DRADEVO.Base
{
	public interface IValorGrafica
	{  
        string Caption { get; set; }     
        decimal Value { get; set; }
	}
}
