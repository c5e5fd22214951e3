/*
 * Turns a list of dated sales into one chart point per calendar day of the filter's month. The
 * constructor first builds ItemSource, then picks the value kind and its unit from the filter's
 * Tipo. Each point's caption is the day number. Its value is the chosen measure (units, weight or
 * amount), floored at zero.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Model.Estadistica
{
	public class SerieGraficaVentasEntidadDias : NotifyPropertyClass, ISerieSource
	{
		public List<IValorGrafica> ItemSource
		{
			get;
			private set;
		}

		public enumTipoPropiedad TipoValor
		{
			get;
			private set;
		}

		/// <summary>
		/// The series is unconditionally visible.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return true;
			}
		}

		public Moneda Moneda
		{
			get;
			set;
		}

		public string UnidadValores
		{
			get;
			private set;
		}

		/// <summary>
		/// Moneda is stored before the items are generated. Importe maps to cHabilitarSales with no
		/// unit text, and Peso maps to cHabilitarPeso with "kg".
		/// </summary>
		public SerieGraficaVentasEntidadDias(IList<VentasPorEntidad> ventas, FiltroEstadisticaEntidad filtro, Moneda moneda)
		{
			Moneda = moneda;
			GenerarItemsSource(ventas, filtro);
			TipoEstadisticaEntidad tipo = filtro.Tipo;
			switch (tipo)
			{
			case TipoEstadisticaEntidad.Importe:
				TipoValor = enumTipoPropiedad.cHabilitarSales;
				UnidadValores = null;
				break;
			case TipoEstadisticaEntidad.Peso:
				TipoValor = enumTipoPropiedad.cHabilitarPeso;
				UnidadValores = "kg";
				break;
			// Any other Tipo, Unidades included, gets the unit "U" together with cHabilitarPeso.
			default:
				UnidadValores = "U";
				TipoValor = enumTipoPropiedad.cHabilitarPeso;
				break;
			}
		}

		/// <summary>
		/// Keeps only sales in filtro.Mes's month, indexed by their exact Fecha. It then walks that
		/// month day by day, so a 30-day month yields 30 items, whether or not those days have
		/// sales.
		/// </summary>
		private void GenerarItemsSource(IList<VentasPorEntidad> ventas, FiltroEstadisticaEntidad filtro)
		{
			ItemSource = new List<IValorGrafica>();
			Dictionary<DateTime, VentasPorEntidad> dictionary = new Dictionary<DateTime, VentasPorEntidad>();
			foreach (VentasPorEntidad venta in ventas)
			{
				// Each sale's date is reduced to the first of its month, so a sale is kept only
				// when filtro.Mes equals that first-of-month value exactly.
				DateTime dateTime = new DateTime(venta.Fecha.Year, venta.Fecha.Month, 1);
				if (dateTime.CompareTo(filtro.Mes) == 0)
				{
					// Dictionary.Add throws ArgumentException if two kept sales share the same
					// Fecha.
					dictionary.Add(venta.Fecha, venta);
				}
			}
			// The loop runs from filtro.Mes to one day before the same day of the next month,
			// inclusive. Lookups use the full DateTime, so a day picks up a sale only when its
			// Fecha matches that day's value exactly.
			for (DateTime mes = filtro.Mes; mes.CompareTo(filtro.Mes.AddMonths(1).AddDays(-1.0)) <= 0; mes = mes.AddDays(1.0))
			{
				IValorGrafica valorGrafica = new ValorGrafica();
				string text = mes.ToString("dd");
				// A leading zero is stripped, so "05" becomes "5" while "12" stays "12".
				valorGrafica.Caption = ((text[0] != '0') ? text : text.Substring(1, text.Length - 1));
				if (dictionary.ContainsKey(mes))
				{
					switch (filtro.Tipo)
					{
					case TipoEstadisticaEntidad.Unidades:
						// Negative totals are clamped to 0, and days without a sale keep whatever
						// Value a new ValorGrafica has.
						valorGrafica.Value = Math.Max(0m, dictionary[mes].Unidades);
						break;
					case TipoEstadisticaEntidad.Peso:
						valorGrafica.Value = Math.Max(0m, dictionary[mes].Peso);
						break;
					case TipoEstadisticaEntidad.Importe:
						valorGrafica.Value = Math.Max(0m, dictionary[mes].Importe);
						break;
					}
				}
				ItemSource.Add(valorGrafica);
			}
		}
	}
}
