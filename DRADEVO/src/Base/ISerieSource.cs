using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	/// <summary>
	/// Data series for a chart.
	/// </summary>
	public interface ISerieSource
	{
        //fuente para el datacontext de la serie
		List<IValorGrafica> ItemSource { get; }
        //tipos de valor para las distintas series
		enumTipoPropiedad TipoValor { get; }
        //moneda a mostrar
        Moneda Moneda { get; }        
        //unidad que se muestra si se tienen que agrupar las series en mas de una moneda
        string UnidadValores { get; }
        //se muestra la serie o no
        bool IsVisible { get; }
	}
}
