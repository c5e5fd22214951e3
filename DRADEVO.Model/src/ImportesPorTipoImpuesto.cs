using System;
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Estructura que guarda el porcentaje piu y los importes base y cuota de un tipo impuesto id
    /// </summary>
    public class ImportePorTipoImpuesto
    {
        public int IdTipoImpuesto { get; set; }
        public decimal Base { get; set; }
        public decimal Porcentaje { get; set; }
        public decimal Cuota { get; set; }
    }

    /// <summary>
    /// Lista de ImportesPorTipoImpuesto y funciones para añadir y recuperar las cantidades de base e impuesto
    /// </summary>
    public class ImportesPorTipoImpuesto : List<ImportePorTipoImpuesto>
    {
        /// <summary>
        /// Añade una base
        /// </summary>
        /// <param name="idTipoImpuesto"></param>
        /// <param name="porcentaje"></param>
        /// <param name="baseImponible"></param>
        public void AddBase(int idTipoImpuesto, decimal porcentaje, decimal baseImponible)
        {
            // One entry per tax type; bases accumulate and the last percentage given wins.
            ImportePorTipoImpuesto importe = GetImporte(idTipoImpuesto);
            if (importe == null)
            {
                importe = new ImportePorTipoImpuesto();
                importe.IdTipoImpuesto = idTipoImpuesto;
                importe.Porcentaje = porcentaje;
                importe.Base = baseImponible;
                importe.Cuota = 0;

                this.Add(importe);
            }
            else
            {
                importe.Base += baseImponible;
                importe.Porcentaje = porcentaje;
            }
        }

        /// <summary>
        /// Añade una cuota
        /// </summary>
        /// <param name="idTipoImpuesto"></param>
        /// <param name="cuota"></param>
        public void AddCuota(int idTipoImpuesto, decimal cuota)
        {
            ImportePorTipoImpuesto importe = GetImporte(idTipoImpuesto);
            if (importe == null)
            {
                // A quota added before any base leaves the percentage at 0, so a later
                // CalcularCuotasAPartirDeBase sets that quota to 0.
                importe = new ImportePorTipoImpuesto();
                importe.IdTipoImpuesto = idTipoImpuesto;
                importe.Base = 0;
                importe.Cuota = cuota;

                this.Add(importe);
            }
            else
            {
                importe.Cuota += cuota;
            }
        }

        /// <summary>
        /// Devuelve el importe del tipo de impuesto id solicitado o null si no lo encuentra en la lista
        /// </summary>
        /// <param name="idTipoImpuesto"></param>
        /// <returns></returns>
        public ImportePorTipoImpuesto GetImporte(int idTipoImpuesto)
        {
            foreach (ImportePorTipoImpuesto importe in this)
            {
                if (importe.IdTipoImpuesto == idTipoImpuesto)
                {
                    return importe;
                }
            }

            return null;
        }

        /// <summary>
        /// Devuelve el acumulado de todas las cuotas
        /// </summary>
        /// <returns></returns>
        public decimal GetTotalCuotas()
        {
            decimal total = 0;

            foreach (ImportePorTipoImpuesto importe in this)
            {
                total += importe.Cuota;
            }

            return total;
        }

        /// <summary>
        /// Calcula las cuotas a partir del total de cada base por tipo de impuesto, redondeadas a 5 si se indica en roundTo5,
        /// y si no redondeadas a los decimales de la moneda
        /// </summary>
        public void CalcularCuotasAPartirDeBase(int decimalesMoneda, bool roundTo5)
        {
            // Overwrites the accumulated quotas. With base 100.00 and 21 percent the quota is
            // 21.00; 10.05 at 10 percent is 1.005, rounded away from zero to 1.01 with 2 decimals.
            foreach (ImportePorTipoImpuesto importe in this)
            {
                if (roundTo5)
                {
                    importe.Cuota = HelperRedondeo.RoundTo5(importe.Base * importe.Porcentaje / 100, decimalesMoneda);
                }
                else
                {
                    importe.Cuota = Math.Round(importe.Base * importe.Porcentaje / 100, decimalesMoneda, MidpointRounding.AwayFromZero);
                }
            }
        }

        /// <summary>
        /// Devuelve si la lista contiene el impuesto id solicitado
        /// </summary>
        /// <param name="idTipoImpuesto"></param>
        /// <returns></returns>
        public bool ContainsTipoImpuesto(int idTipoImpuesto)
        {
            foreach (ImportePorTipoImpuesto importe in this)
            {
                if (importe.IdTipoImpuesto == idTipoImpuesto)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
