/*
 * Accumulates amounts per tax id, with one entry per id when the list is filled through
 * AddImporte. It can also reduce every entry by a percentage discount, using one of two rounding
 * rules.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public class ImportePorImpuesto
    {
        public int IdImpuesto
        {
            get;
            set;
        }

        public decimal Importe
        {
            get;
            set;
        }
    }


    public class ImportesPorImpuesto : List<ImportePorImpuesto>
    {
        /// <summary>
        /// Adds valor to the existing entry for idImpuesto, or creates a new entry; for example,
        /// adding 10 and then 5 for tax 3 leaves a single entry of 15.
        /// </summary>
        public void AddImporte(int idImpuesto, decimal valor)
        {
            ImportePorImpuesto existing = GetImporte(idImpuesto);
            if (existing == null)
            {
                existing = new ImportePorImpuesto();
                existing.IdImpuesto = idImpuesto;
                existing.Importe = valor;
                Add(existing);
                return;
            }
            existing.Importe = existing.Importe + valor;
        }

        /// <summary>
        /// Does a linear search and returns null when the id is absent, which AddImporte takes as
        /// its cue to create an entry.
        /// </summary>
        private ImportePorImpuesto GetImporte(int idImpuesto)
        {
            foreach (ImportePorImpuesto importe in this)
            {
                if (importe.IdImpuesto == idImpuesto)
                {
                    return importe;
                }
            }
            return null;
        }
        /// <summary>
        /// Each entry loses porcentaje percent of itself, rounded to decimales; for example, 121.00
        /// at 10 percent with 2 decimals subtracts 12.10 and leaves 108.90.
        /// </summary>
        public void AplicarDescuento(decimal porcentaje, bool roundTo5, int decimales)
        {
            foreach (ImportePorImpuesto importe in this)
            {
                var aux = importe.Importe * porcentaje / 100;
                if (roundTo5)
                {
                    importe.Importe -= HelperRedondeo.RoundTo5(aux, decimales);
                }
                else
                {
                    // AwayFromZero rounds midpoints outward, so a discount of 0.125 at 2 decimals
                    // becomes 0.13.
                    importe.Importe -= Math.Round(aux, decimales, MidpointRounding.AwayFromZero);
                }
            }
        }
    }
}
