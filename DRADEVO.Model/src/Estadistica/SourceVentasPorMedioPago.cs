/*
 * Provides payment-method statistics. Instead of the system currency, this source uses the
 * currency named by the filter and keeps every currency it has loaded in a per-instance dictionary
 * keyed by IdMoneda. Zero-amount rows are dropped and the unnamed Id-0 row is relabelled and
 * negated.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    public class SourceVentasPorMedioPago : SourceVentasBase
    {
        public override void Load(FiltroVentasPorEntidad filtro)
        {
            try
            {
                this.IsExecutingConsulta = true;
                this.IsCancelled = false;
                // When the filter has no currency, the currently set Moneda is kept, which may
                // still be null. The data service is queried only for a currency id that has not
                // been seen before.
                if (filtro.Moneda != null)
                {
                    if (this.Moneda == null || this.Moneda.IdMoneda != filtro.Moneda.IdMoneda)
                    {
                        if (!this.cacheMonedas.ContainsKey(filtro.Moneda.IdMoneda))
                        {
                            IDataServiceMoneda dataService = Container.Instance.Get<IDataServiceMoneda>();
                            Moneda moneda = dataService.GetMoneda(filtro.Moneda.IdMoneda, false);
                            this.cacheMonedas.Add(moneda.IdMoneda, moneda);
                        }
                        this.Moneda = this.cacheMonedas[filtro.Moneda.IdMoneda];
                    }
                }
                this.Filtro = filtro;
                this.Filtrar();
            }
            catch (Exception ex)
            {
                // A failure here leaves no query running, so the executing flag is cleared before
                // the error is shown.
                this.IsExecutingConsulta = false;
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        private Dictionary<int, Moneda> cacheMonedas = new Dictionary<int, Moneda>();

        protected override IList<VentasPorEntidad> GetVentas(Entities.FiltroVentasPorEntidad filtro)
        {            
            IDataServiceEstadistica dataServiceEstadistica = Container.Instance.Get<IDataServiceEstadistica>();
            
            IList<VentasPorEntidad> lista = dataServiceEstadistica.GetVentasPorMedioPago(filtro, ControlConexion.Instance.IsOnLine);

            // The loop walks backwards so that RemoveAt does not shift the indices of rows still
            // to be visited.
            for (int i = lista.Count - 1; i >= 0; i--)
            {
                if (lista[i].Importe == 0)
                {
                    lista.RemoveAt(i);
                }
                else
                {
                    // The unnamed Id-0 row gets the "sCambio" label and a negated amount, so an
                    // Importe of 5 becomes -5. CalcularTotales later skips its Porcentaje because
                    // it is negative.
                    if (lista[i].Id == 0 && string.IsNullOrEmpty(lista[i].Descripcion))
                    {
                        lista[i].Descripcion = Strings.Get("sCambio");
                        lista[i].Importe = -lista[i].Importe;
                    }
                }
            }
            return lista;
        }

           
    }
}
