/*
 * Converts amounts between currencies, always passing through the system's main currency.
 * Converting into the main currency uses the source currency's default rate or today's quote, and
 * multiplies or divides according to MultiplicarCotizacion. Converting out of it applies the
 * inverse operation. Between two other currencies, the amount goes to the main currency first and
 * then to the destination. The main currency is fetched once and cached.
 */
using System;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ModelCambioMoneda
    {
        /// <summary>
        /// Lazily filled by MonedaPrincipal and kept for the object's lifetime.
        /// </summary>
        private Moneda monedaPrincipal;
        #region Métodos Privados
        private Moneda GetMoneda(int idMoneda)
        {
            IDataServiceMoneda service = Container.Instance.Get<IDataServiceMoneda>();
            return service.GetMoneda(idMoneda);
        }

        private Moneda MonedaPrincipal
        {
            get
            {
                if (this.monedaPrincipal == null)
                {
                    IDataServiceSistema service = Container.Instance.Get<IDataServiceSistema>();
                    this.monedaPrincipal = service.GetMonedaSistema();
                }
                return this.monedaPrincipal;
            }
        }
        #endregion 

        #region Métodos Públicos

        public Cotizacion GetCotizacion(int idMoneda)
        {
            IDataServiceMoneda service = Container.Instance.Get<IDataServiceMoneda>();

            return service.GetCotizacion(idMoneda, DateTime.Today);
        }

        /// <summary>
        /// Rounds to the target currency's decimals, away from zero. Example: 10 with factor 1.5
        /// and 2 decimals gives 15.00 when multiplying and 6.67 when dividing. A zero factor with
        /// division yields 0.
        /// </summary>
        private decimal GetImporte(decimal importeOrigen, decimal factor, bool multiplicarFactor, int decimalesMoneda)
        {
            if (multiplicarFactor)
                return Math.Round(importeOrigen * factor, decimalesMoneda, MidpointRounding.AwayFromZero);
            else if (factor != 0)
                return Math.Round(importeOrigen / factor, decimalesMoneda, MidpointRounding.AwayFromZero);
            else return 0m;
        }

        
        
        /// <summary>
        /// Results use the main currency's decimals. If UsarCotizacionDefecto is set, today's quote
        /// is never consulted.
        /// </summary>
        public decimal GetImporteEnMonedaPrincipal(decimal importe, int idMonedaOrigen)
        {
            if (idMonedaOrigen == this.MonedaPrincipal.IdMoneda)
                return importe;

            Moneda moneda = GetMoneda(idMonedaOrigen);

            if (moneda.UsarCotizacionDefecto)
                return GetImporte(importe, moneda.CotizacionDefecto, moneda.MultiplicarCotizacion, this.MonedaPrincipal.Decimales);

            Cotizacion cotizacion = GetCotizacion(idMonedaOrigen);
            
            // A missing quote falls back to the default rate. If that rate is also 0, division
            // returns 0 and multiplication gives 0.
            if (cotizacion.Factor == 0)
                cotizacion.Factor = moneda.CotizacionDefecto;
            
            return GetImporte(importe, cotizacion.Factor, moneda.MultiplicarCotizacion, this.MonedaPrincipal.Decimales);
        }

        public decimal GetImporteEnMonedaSecundaria(decimal importe, int idMonedaDestino)
        {
            if (idMonedaDestino == this.MonedaPrincipal.IdMoneda)
                return importe;

            Moneda moneda = GetMoneda(idMonedaDestino);

            // The flag is inverted to undo what the main-currency path applies. Example: with
            // multiply set and rate 2, 10 converts to 20 in the main currency, and 20 converts
            // back to 10.
            if (moneda.UsarCotizacionDefecto)
                return GetImporte(importe, moneda.CotizacionDefecto, !moneda.MultiplicarCotizacion, moneda.Decimales);

            Cotizacion cotizacion = GetCotizacion(idMonedaDestino);
            
            if (cotizacion.Factor == 0)
                cotizacion.Factor = moneda.CotizacionDefecto;
            
            // Last fallback: when no rate is known, a factor of 1 leaves the amount unchanged
            // apart from rounding.
            if (cotizacion.Factor == 0)
                cotizacion.Factor = 1;

            return GetImporte(importe, cotizacion.Factor, !moneda.MultiplicarCotizacion, moneda.Decimales);

        }

        public decimal GetImporteEnOtraMoneda(decimal importe, int idMonedaOrigen, int idMonedaDestino)
        {
            if (idMonedaOrigen == idMonedaDestino)
                return importe;

            if (idMonedaDestino == this.MonedaPrincipal.IdMoneda)
                return this.GetImporteEnMonedaPrincipal(importe, idMonedaOrigen);

            if (idMonedaOrigen == this.MonedaPrincipal.IdMoneda)
                return this.GetImporteEnMonedaSecundaria(importe, idMonedaDestino);

            // Rounds twice: first to the main currency's decimals, then to the destination's.
            decimal importeMonedaPrincipal = this.GetImporteEnMonedaPrincipal(importe, idMonedaOrigen);

            return this.GetImporteEnMonedaSecundaria(importeMonedaPrincipal, idMonedaDestino);
        }
        #endregion 

    }
}
