/*
 * Builds a monthly chart series from sales records, with one point for each month from the
 * filter's start date to its end date. Each point holds the summed weight, amount or units, as
 * chosen by the filter. The constructor stores the currency and fills the points first, then picks
 * the value type and unit label from the same filter type. Sales outside the range are ignored,
 * and negative totals are drawn as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class SerieGraficaVentasEntidadMeses : NotifyPropertyClass, ISerieSource
    {
        public List<IValorGrafica> ItemSource { get; private set; }
        public enumTipoPropiedad TipoValor { get; private set; }
        public bool IsVisible
        {
            get
            {
                return true;
            }
        }
        public Moneda Moneda { get; private set; }
        public string UnidadValores { get; private set; }

        public SerieGraficaVentasEntidadMeses(IList<VentasPorEntidad> ventasArticulo, FiltroEstadisticaEntidad filtro, Moneda moneda)
        {
            Moneda = moneda;
            GenerarItemsSource(ventasArticulo, filtro);
            switch (filtro.Tipo)
            {
                case TipoEstadisticaEntidad.Importe:
                    TipoValor = enumTipoPropiedad.Moneda;
                    // An amount carries no unit label and is typed as currency instead.
                    UnidadValores = null;
                    break;
                case TipoEstadisticaEntidad.Peso:
                    TipoValor = enumTipoPropiedad.Integer;
                    UnidadValores = "kg";
                    break;
                case TipoEstadisticaEntidad.Unidades:
                // Units and any unlisted filter type fall back to integer values with the "U"
                // label.
                default:
                    UnidadValores = "U";
                    TipoValor = enumTipoPropiedad.Integer;
                    break;
            }
        }

        private void GenerarItemsSource(IList<VentasPorEntidad> ventasArticulo, FiltroEstadisticaEntidad filtro)
        {
            ItemSource = new List<IValorGrafica>();
            var valores = new Dictionary<DateTime, decimal>();
            // Keys step one month at a time from FechaInicio. They only match the first-of-month
            // dates built below if FechaInicio is day 1: a start on the 1st with an end two months
            // later yields three keys. A start after the end yields no keys and an empty series.
            for (var fec = filtro.FechaInicio; fec.CompareTo(filtro.FechaFin) <= 0; fec = fec.AddMonths(1))
                valores.Add(fec, 0.0m);

            foreach (var item in ventasArticulo)
            {
                DateTime fecha = item.Fecha;
                // Normalises each sale to the first day of its month so that it lands on the
                // matching key.
                var ddd = new DateTime(fecha.Year, item.Fecha.Month, 1);
                // Sales whose month is outside the range are skipped. A filter type other than the
                // three handled leaves the month at zero.
                if (valores.ContainsKey(ddd))
                    switch (filtro.Tipo)
                    {
                        case TipoEstadisticaEntidad.Peso:
                            valores[ddd] = valores[ddd] + item.Peso;
                            break;
                        case TipoEstadisticaEntidad.Importe:
                            valores[ddd] = valores[ddd] + item.Importe;
                            break;
                        case TipoEstadisticaEntidad.Unidades:
                            valores[ddd] = valores[ddd] + item.Unidades;
                            break;
                    }
            }
            foreach (var key in valores.Keys)
            {
                var vg = new ValorGrafica();
                // The caption is the abbreviated month name and year in the application culture,
                // capitalised.
                vg.Caption = key.ToString("MMM yyyy", Strings.Cultura.DateTimeFormat).Capitalizar();

                //Si el importe es negativo, para pintar algo se lo pongo a cero para que salga una raya
                vg.Value = Math.Max(0, valores[key]);
                ItemSource.Add(vg);
            }
        }
    }
}
