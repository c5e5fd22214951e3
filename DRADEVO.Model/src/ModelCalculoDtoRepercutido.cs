/*
 * Spreads a document-level percentage discount over its lines, storing each line's share both
 * without tax (DtosCabecera) and with tax (DtosCabeceraConImpuestos). Calcular rounds every share
 * to the currency's decimal places and sums the discounted line amounts. It then hands the gap
 * between that sum and the document totals to the two Ajustar methods. These walk the lines in
 * order, moving the gap one smallest currency unit per line and repeating until it is used up, so
 * rounding corrections land on the first lines. Documents without a discount are left untouched,
 * and documento.Moneda must be set.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ModelCalculoDtoRepercutido
    {

        public void Calcular(Documento documento)
        {
            if (documento.HayDescuento)
            {
                decimal porcentaje = documento.PorcentajeDescuento;
                // These sums are compared below with TotalNeto minus TotalImpuestos (without tax)
                // and with TotalNeto (with tax); the difference is the rounding gap to
                // redistribute.
                decimal totalImporteSinIVAConDescuento = 0;
                decimal totalImporteConIVAConDescuento = 0;

                //Calculamos el importe de las líneas con descuento
                foreach (LineaDocumento linea in documento.Lineas)
                {
                    // Rounding example: Importe 1.05 at 10% with 2 decimals gives 0.105, which
                    // AwayFromZero rounds to 0.11.
                    decimal importeCalculado = Math.Round(linea.Importe * (porcentaje / 100), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
                    decimal importeConIVACalculado = Math.Round(linea.ImporteConImpuestos * (porcentaje / 100), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);

                    linea.DtosCabecera = importeCalculado;
                    linea.DtosCabeceraConImpuestos = importeConIVACalculado;

                    totalImporteSinIVAConDescuento = totalImporteSinIVAConDescuento + linea.Importe - importeCalculado;
                    totalImporteConIVAConDescuento = totalImporteConIVAConDescuento + linea.ImporteConImpuestos - importeConIVACalculado;
                }

                //Ajustamos los importes con y sin Iva con la diferencia de redondeo
                this.AjustarImportesSinIVA(documento.TotalNeto - documento.TotalImpuestos - totalImporteSinIVAConDescuento, documento);
                this.AjustarImportesConIVA(documento.TotalNeto - totalImporteConIVAConDescuento, documento);
            }

        }

        /// <summary>
        /// A positive gap means the discounted lines add up to less than the target, so each pass
        /// lowers line discounts by one unit; a negative gap raises them. Example with 2 decimals
        /// and three lines: a gap of 0.02 takes 0.01 off the discounts of the first two lines, then
        /// stops.
        /// </summary>
        private void AjustarImportesSinIVA(decimal diferenciaImporte, Documento documento)
        {
            if (diferenciaImporte > 0)
            {
                decimal decrementoRedondeo = (decimal)(1 / Math.Pow(10, documento.Moneda.Decimales));

                // A zero step would never shrink the gap, so the loop only runs with a non-zero
                // unit. A gap that is not a multiple of the unit ends up to one step past zero.
                if (decrementoRedondeo > 0)
                {
                    while (diferenciaImporte > 0)
                    {
                        foreach (LineaDocumento linea in documento.Lineas)
                        {
                            if (diferenciaImporte <= 0)
                            {
                                break;
                            }

                            linea.DtosCabecera -= decrementoRedondeo;
                            diferenciaImporte -= decrementoRedondeo;
                        }
                    }
                }
            }
            else if (diferenciaImporte < 0)
            {
                // The unit is negative, so subtracting it below adds one unit to the line discount
                // and moves the gap up toward zero.
                decimal incrementoRedondeo = (decimal)(-(1 / Math.Pow(10, documento.Moneda.Decimales)));

                if (incrementoRedondeo < 0)
                {
                    while (diferenciaImporte < 0)
                    {
                        foreach (LineaDocumento linea in documento.Lineas)
                        {
                            if (diferenciaImporte >= 0)
                            {
                                break;
                            }

                            linea.DtosCabecera -= incrementoRedondeo;
                            diferenciaImporte -= incrementoRedondeo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same redistribution as AjustarImportesSinIVA, applied to the with-tax discount
        /// DtosCabeceraConImpuestos.
        /// </summary>
        private void AjustarImportesConIVA(decimal diferenciaImporte, Documento documento)
        {
            if (diferenciaImporte > 0)
            {
                decimal decrementoRedondeo = (decimal)(1 / Math.Pow(10, documento.Moneda.Decimales));

                if (decrementoRedondeo > 0)
                {
                    while (diferenciaImporte > 0)
                    {
                        foreach (LineaDocumento linea in documento.Lineas)
                        {
                            if (diferenciaImporte <= 0)
                            {
                                break;
                            }

                            linea.DtosCabeceraConImpuestos -= decrementoRedondeo;
                            diferenciaImporte -= decrementoRedondeo;
                        }
                    }
                }
            }
            else if (diferenciaImporte < 0)
            {
                decimal incrementoRedondeo = (decimal)(-(1 / Math.Pow(10, documento.Moneda.Decimales)));

                if (incrementoRedondeo < 0)
                {
                    while (diferenciaImporte < 0)
                    {
                        foreach (LineaDocumento linea in documento.Lineas)
                        {
                            if (diferenciaImporte >= 0)
                            {
                                break;
                            }

                            linea.DtosCabeceraConImpuestos -= incrementoRedondeo;
                            diferenciaImporte -= incrementoRedondeo;
                        }
                    }
                }
            }
        }
    }
}
