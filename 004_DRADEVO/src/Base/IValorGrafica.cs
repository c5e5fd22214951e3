namespace DRADEVO.Base
{
	/// <summary>
	/// One labelled value on a chart.
	/// </summary>
	public interface IValorGrafica
	{  
        string Caption { get; }     
        decimal Value { get; }
	}
}
