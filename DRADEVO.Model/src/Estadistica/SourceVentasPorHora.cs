/*
 * Groups hourly sales rows into time buckets of IntervaloMinutos minutes across one day. GetVentas
 * fetches the raw hourly rows once into cacheHoras and returns them regrouped. Changing
 * IntervaloMinutos later regroups that same cached list without a new query, then recalculates
 * totals and signals the change. Regrouping creates one bucket per interval start, adds each row
 * to the bucket whose range holds its hour id, and drops empty buckets at both ends of the day.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using System.Linq;
using DRADEVO.Base;

namespace DRADEVO.Model.Estadistica
{
    public class SourceVentasPorHora : SourceVentasBase
    {
        /// <summary>
        /// Default bucket size of one hour, which yields 24 buckets.
        /// </summary>
        private int intervaloMinutos = 60;
        public int IntervaloMinutos
        {
            get { return intervaloMinutos; }
            set
            {
                // Setting the current value again does no regrouping and raises no change
                // notification.
                if (intervaloMinutos != value)
                {
                    intervaloMinutos = value;
                    cache = ReagruparVentasPorIntervaloMinutos();
                    CalcularTotales(cache);
                    SendSourceChanged();
                }
            }
        }

        /// <summary>
        /// Raw per-hour rows from the data service, kept so that a new interval can be applied
        /// without another query; while it is null, regrouping returns an empty list.
        /// </summary>
        private IList<VentasPorEntidad> cacheHoras;

        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
            cacheHoras = service.GetVentasPorHora(filtro, ControlConexion.Instance.IsOnLine);
            IList<VentasPorEntidad> ventasPorHoraReagrupadaPorIntervalo = ReagruparVentasPorIntervaloMinutos();
            return ventasPorHoraReagrupadaPorIntervalo;
        }

        public IList<VentasPorEntidad> ReagruparVentasPorIntervaloMinutos()
        {
            Dictionary<int, VentasPorEntidad> ventasAgrupadasHora = new Dictionary<int, VentasPorEntidad>();
            if (cacheHoras != null)
            {
                // A zero or negative interval yields an empty list; a zero interval would never
                // advance the loop in GenerarIntervaloHoras.
                if (IntervaloMinutos > 0)
                {
                    List<int> intervalosHoras = GenerarIntervaloHoras(IntervaloMinutos);
                    foreach (int intervalo in intervalosHoras)
                    {
                        VentasPorEntidad intervaloVenta = new VentasPorEntidad();
                        intervaloVenta.Hora = intervalo;
                        // Each bucket starts empty, holding only its start id and the source's
                        // currency, before any row is accumulated into it.
                        intervaloVenta.Moneda = Moneda;
                        ventasAgrupadasHora.Add(intervalo, intervaloVenta);
                    }
                    int idHoraIntervalo;
                    foreach (VentasPorEntidad ventaPorHora in cacheHoras)
                    {
                        // The lookup always returns one of intervalosHoras, which has at least one
                        // entry here, so the indexer below finds an existing bucket.
                        idHoraIntervalo = GetIdHoraIntervalo(ventaPorHora.Hora, intervalosHoras);
                        ventasAgrupadasHora[idHoraIntervalo].AcumularVenta(ventaPorHora);
                    }
                    RemoveEmptyVentas(ventasAgrupadasHora);
                }
            }
            return ventasAgrupadasHora.Values.ToList();
        }

        /// <summary>
        /// Removes only leading and trailing empty buckets, in the dictionary's enumeration order;
        /// empty buckets between non-empty ones stay, so the series has no gaps. For example,
        /// empty, A, empty, B, empty keeps A, empty, B. If every bucket is empty, the first scan
        /// collects all of them and the result is empty. The Contains check stops the second scan
        /// from listing a bucket twice.
        /// </summary>
        private void RemoveEmptyVentas(Dictionary<int, VentasPorEntidad> ventasAgrupadasHora)
        {
            List<int> removedInterval = new List<int>();

            IList<VentasPorEntidad> ventas = ventasAgrupadasHora.Values.ToList();
            for (int i=0; i < ventas.Count; i++)
            {
                if (!ventas[i].IsEmpty)
                    break;
                removedInterval.Add(ventas[i].Hora);
            }
            for (int i = ventas.Count-1; i >= 0; i--)
            {
                if (!ventas[i].IsEmpty)
                    break;
                if (!removedInterval.Contains(ventas[i].Hora))
                    removedInterval.Add(ventas[i].Hora);
            }

            foreach (int intervaloHora in removedInterval)
            {
                ventasAgrupadasHora.Remove(intervaloHora);
            }
        }

        /// <summary>
        /// Builds bucket start ids across 1440 minutes. For example, 90 gives 0:00, 1:30, 3:00 and
        /// so on. The carry moves every whole hour into hora, so minute values stay below 60.
        /// </summary>
        private List<int> GenerarIntervaloHoras(int minutos)
        {
            List<int> intervalosHoras = new List<int>();
            int hora = 0;
            int minuto = 0;
            // The bucket count is 1440 divided by minutos, rounded up. For example, 60 gives 24,
            // 45 gives 32, and 100 gives 15, with the last bucket starting at minute 1400.
            for (int i = 0; i < 1440; i += minutos)
            {
                int idHora = HelperHora.GetIdHora(hora, minuto);
                intervalosHoras.Add(idHora);
                minuto += minutos;
                while (minuto >= 60)
                {
                    hora++;
                    minuto -= 60;
                }
            }
            return intervalosHoras;
        }

        /// <summary>
        /// Returns the first interval start whose range, up to the next start, contains idHora. The
        /// last start has no upper bound, so any id not matched earlier lands there. With starts a,
        /// b, c, an id between b and c maps to b, and an id at or past c maps to c. A null or empty
        /// list yields 0.
        /// </summary>
        private int GetIdHoraIntervalo(int idHora, IList<int> intervalos)
        {
            int idHoraIntervalo = 0;
            if (intervalos != null)
            {
                if (intervalos.Count > 0)
                {
                    for (int i = 0; i < intervalos.Count; i++)
                    {
                        if ((i + 1) >= intervalos.Count || (intervalos[i] <= idHora && intervalos[i + 1] > idHora))
                        {
                            idHoraIntervalo = intervalos[i];
                            break;
                        }
                    }
                }
            }
            return idHoraIntervalo;
        }
    }
}
