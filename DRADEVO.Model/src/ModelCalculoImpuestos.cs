/*
 * Breaks a document's amounts down into bases and cuotas per tax type. Calcular loads the tax
 * catalogue while it is empty, groups the line amounts by tax id, and applies the document
 * discount when it is nonzero. It then either builds the bases forward from pre-tax amounts or
 * peels the taxes off tax-included amounts. Each tax chains up to three tax types, and a type
 * flagged AplicarSobreAcumulado is charged on the base plus the earlier cuotas. All rounding uses
 * the currency's decimals, either through RoundTo5 or half away from zero.
 */
using System;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// El calculo de impuestos se realiza para un documento.
    /// PRE: documento tendrán un criterio de cálculo al que estarán asociadas el total de los distintos impuestos
    ///      en las líneas.
    /// </summary>
    public class ModelCalculoImpuestos : IModelCalculoImpuestos
    {
        //Impuestos. Se carga la primera vez
        ListaImpuestos impuestos = new ListaImpuestos();
        /// <summary>
        /// Exposes the cached catalogue that both breakdown methods read through GetImpuestoById.
        /// </summary>
        public ListaImpuestos Impuestos { get { return impuestos; } }

        /// <summary>
        /// Calcula los impuestos del documento.
        /// Supone que las linea del documento ya tienen el importe calculado.
        /// </summary>
        /// <param name="documento"></param>
        /// <returns></returns>
        public ImportesPorTipoImpuesto Calcular(Documento documento, bool roundTo5)
        {
            // Load runs only while the list is empty, so once the catalogue has entries this
            // instance does not reload it.
            if (impuestos.IsEmpty)
                impuestos.Load();
            // ImpuestosIncluidos chooses the direction and must match the amount each line
            // carries: ImporteConImpuestos for the backward path, Importe for the forward one.
            if (documento.ImpuestosIncluidos)
                return CalcularConImpuestosIncluidos(documento, roundTo5);
            else
                return CalcularSinImpuestosIncluidos(documento, roundTo5);
        }

        protected ImportesPorTipoImpuesto CalcularConImpuestosIncluidos(Entities.Documento documento, bool roundTo5)
        {
            ImportesPorImpuesto importes = GetImportesConImpuestos(documento);
            // The discount is applied to the grouped amounts before the breakdown, so the bases
            // and cuotas already reflect it; a zero discount skips the call.
            if (documento.PorcentajeDescuento != 0)
                importes.AplicarDescuento(documento.PorcentajeDescuento, roundTo5, documento.Moneda.Decimales);
            ImportesPorTipoImpuesto impuesto = DesglosarImportesConImpuestos(documento, importes, roundTo5);
            return impuesto;
        }

        protected ImportesPorTipoImpuesto CalcularSinImpuestosIncluidos(Entities.Documento documento, bool roundTo5)
        {
            ImportesPorImpuesto importes = GetImportesSinImpuestos(documento);
            if (documento.PorcentajeDescuento != 0)
                importes.AplicarDescuento(documento.PorcentajeDescuento, roundTo5, documento.Moneda.Decimales);
            ImportesPorTipoImpuesto impuesto = DesglosarImportesSinImpuestos(documento, importes, roundTo5);
            return impuesto;
        }

        /// <summary>
        /// Desglosamos los impuestos a partir de importes sin impuestos
        /// incluidos.
        /// </summary>
        /// <param name="documento"></param>
        /// <param name="importes"></param>
        /// <param name="roundTo5"></param>
        /// <returns></returns>
        public ImportesPorTipoImpuesto DesglosarImportesSinImpuestos(Documento documento, ImportesPorImpuesto importes, bool roundTo5)
        {
            // Only bases are collected per type here; cuota1 and cuota2 below just feed the
            // accumulated bases, and the stored cuotas come from CalcularCuotasAPartirDeBase after
            // every base has been added.
            ImportesPorTipoImpuesto impuesto = new ImportesPorTipoImpuesto();

            foreach (ImportePorImpuesto impImpuesto in importes)
            {
                Impuesto impuestoEntities = this.impuestos.GetImpuestoById(impImpuesto.IdImpuesto);
                // Amounts whose tax id is not in the catalogue are skipped and add to no base.
                if (impuestoEntities != null)
                {
                    decimal importe = impImpuesto.Importe;
                    // cuota1 and cuota2 stay 0 when their type is absent, so a later accumulation
                    // adds nothing for them.
                    decimal cuota1 = 0;
                    decimal cuota2 = 0;
                    TipoImpuesto t1 = impuestoEntities.TipoImpuesto1;
                    TipoImpuesto t2 = impuestoEntities.TipoImpuesto2;
                    TipoImpuesto t3 = impuestoEntities.TipoImpuesto3;

                    if (t1 != null)
                    {
                        // The first type takes the plain grouped amount as its base.
                        impuesto.AddBase(t1.IdTipoImpuesto, t1.Porcentaje, importe);
                        if (roundTo5)
                            cuota1 = HelperRedondeo.RoundTo5(importe * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales);
                        else
                            cuota1 = Math.Round(importe * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
                    }

                    if (t2 != null)
                    {
                        // With accumulation the second base includes the first cuota; e.g. 100 at
                        // 21% gives cuota1 21 and a second base of 121, so at 10% cuota2 is 12.10.
                        if (t2.AplicarSobreAcumulado)
                            importe += cuota1;
                        impuesto.AddBase(t2.IdTipoImpuesto, t2.Porcentaje, importe);
                        if (roundTo5)
                            cuota2 = HelperRedondeo.RoundTo5(importe * (t2.Porcentaje / 100.0m), documento.Moneda.Decimales);
                        else
                            cuota2 = Math.Round(importe * (t2.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
                    }

                    if (t3 != null)
                    {
                        if (t3.AplicarSobreAcumulado)
                            importe += (t2 != null && t2.AplicarSobreAcumulado) ? cuota2 : cuota1 + cuota2;
                        impuesto.AddBase(t3.IdTipoImpuesto, t3.Porcentaje, importe);
                    }
                }
            }

            impuesto.CalcularCuotasAPartirDeBase(documento.Moneda.Decimales, roundTo5);
            return impuesto;
        }

        /// <summary>
        /// Desglosamos los impuestos a partir de los importes
        /// con impuestos incluidos, y calculamos
        /// las cuotas teniendo en cuenta los impuestos de sobreprecio.
        /// Vamos desmenuzando el importe.
        /// </summary>
        /// <param name="documento"></param>
        /// <param name="importes"></param>
        /// <returns></returns>
        public ImportesPorTipoImpuesto DesglosarImportesConImpuestos(Documento documento, ImportesPorImpuesto importes, bool roundTo5)
        {
            // Unlike the forward case, cuotas are added directly per amount here and no final
            // cuota pass runs.
            ImportesPorTipoImpuesto impuesto = new ImportesPorTipoImpuesto();

            //Calculamos los impuestos de cada uno de los importes.
            foreach (ImportePorImpuesto impImpuesto in importes)
            {
                Impuesto impuestoEntities = this.impuestos.GetImpuestoById(impImpuesto.IdImpuesto);
                if (impuestoEntities != null)
                {
                    TipoImpuesto t1 = impuestoEntities.TipoImpuesto1;
                    TipoImpuesto t2 = impuestoEntities.TipoImpuesto2;
                    TipoImpuesto t3 = impuestoEntities.TipoImpuesto3;
                    decimal importeBase1 = 0;
                    decimal importeBase2 = 0;
                    decimal importeBase3 = 0;
                    decimal cuota1 = 0;
                    decimal cuota2 = 0;
                    decimal cuota3 = 0;
                    // Each case relies on NumeroTiposImpuesto matching the non-null types, because
                    // t1, t2 and t3 are dereferenced without null checks; any other count adds
                    // nothing.
                    switch (impuestoEntities.NumeroTiposImpuesto)
                    {
                        case 1:
                            {
                                // The base is first estimated by dividing out the rate, then
                                // replaced by the amount minus the rounded cuota so that base plus
                                // cuota equals the amount exactly; e.g. 121 at 21% gives cuota
                                // 21.00 and base 100.
                                importeBase1 = impImpuesto.Importe / (1 + (t1.Porcentaje / 100.0m));
                                if (roundTo5)
                                    cuota1 = HelperRedondeo.RoundTo5(importeBase1 * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales);
                                else
                                    cuota1 = Math.Round(importeBase1 * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);

                                impuesto.AddCuota(t1.IdTipoImpuesto, cuota1);
                                importeBase1 = impImpuesto.Importe - cuota1;
                                impuesto.AddBase(t1.IdTipoImpuesto, t1.Porcentaje, importeBase1);
                            }
                            break;
                        case 2:
                            //Calculamos la base imponible inicial a partir del importe dado y los impuestos.
                            if (t2.AplicarSobreAcumulado)
                            {
                                // With accumulation the amount equals base1 × (1+p1) × (1+p2), and
                                // base2 is base1 plus cuota1; e.g. 133.10 at 21% and 10% gives
                                // base1 100 and base2 121.
                                importeBase1 = impImpuesto.Importe / ((1 + (t1.Porcentaje / 100.0m)) * (1 + (t2.Porcentaje / 100.0m)));
                                importeBase2 = impImpuesto.Importe / (1 + (t2.Porcentaje / 100.0m));
                            }
                            else
                                importeBase1 = importeBase2 = impImpuesto.Importe / (1 + ((t1.Porcentaje + t2.Porcentaje) / 100.0m));
                            //Las bases brutas son iguales.

                            //Calculamos las cuotas sobre las bases.
                            if (roundTo5)
                                cuota1 = HelperRedondeo.RoundTo5(importeBase1 * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales);
                            else
                                cuota1 = Math.Round(importeBase1 * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);

                            if (roundTo5)
                                cuota2 = HelperRedondeo.RoundTo5(importeBase2 * (t2.Porcentaje / 100.0m), documento.Moneda.Decimales);
                            else
                                cuota2 = Math.Round(importeBase2 * (t2.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);

                            impuesto.AddCuota(t1.IdTipoImpuesto, cuota1);
                            impuesto.AddCuota(t2.IdTipoImpuesto, cuota2);

                            //Nuevas bases en función del de la cuota 2
                            if (t2.AplicarSobreAcumulado)
                            {
                                // The bases are recomputed from the rounded cuotas so that base1 +
                                // cuota1 + cuota2 equals the amount; in the example, 133.10 - 21 -
                                // 12.10 gives base1 100 and base2 121.
                                importeBase1 = impImpuesto.Importe - cuota1 - cuota2;
                                importeBase2 = importeBase1 + cuota1;
                            }
                            else
                                importeBase1 = importeBase2 = impImpuesto.Importe - cuota1 - cuota2;

                            impuesto.AddBase(t1.IdTipoImpuesto, t1.Porcentaje, importeBase1);
                            impuesto.AddBase(t2.IdTipoImpuesto, t2.Porcentaje, importeBase2);

                            break;
                        case 3:
                            // Each of the four accumulation combinations sets the three bases from
                            // the amount and the rates, with p1 to p3 being the percentages
                            // divided by 100.
                            if (!t2.AplicarSobreAcumulado && !t3.AplicarSobreAcumulado)
                            {
                                // With no accumulation, amount = base × (1+p1+p2+p3); e.g. 131 at
                                // 21%, 5% and 5% gives a base of 100.
                                decimal importeBase = impImpuesto.Importe / (1 + ((t1.Porcentaje + t2.Porcentaje + t3.Porcentaje) / 100.0m));
                                importeBase3 = importeBase;
                                importeBase2 = importeBase;
                                importeBase1 = importeBase;
                            }
                            else if(!t2.AplicarSobreAcumulado && t3.AplicarSobreAcumulado)
                            {
                                // When only t3 accumulates, t1 and t2 share a base and t3 is
                                // charged on it plus both cuotas, so amount = base1 × (1+p1+p2) ×
                                // (1+p3).
                                importeBase1 = importeBase2 = 
                                    impImpuesto.Importe / (((1 + (t1.Porcentaje / 100.0m)) + (t2.Porcentaje / 100.0m)) * (1 + (t3.Porcentaje / 100.0m)));
                                importeBase3 = importeBase1 * ((1 + (t1.Porcentaje / 100.0m)) + (t2.Porcentaje / 100.0m));
                            }
                            else if (t2.AplicarSobreAcumulado && !t3.AplicarSobreAcumulado)
                            {
                                // When only t2 accumulates, t2 and t3 share base1 plus cuota1, so
                                // amount = base1 × (1+p1) × (1+p2+p3).
                                importeBase1 = impImpuesto.Importe /
                                    ((1 + (t1.Porcentaje / 100.0m)) * ((1 + (t2.Porcentaje / 100.0m)) + (t3.Porcentaje / 100.0m)));
                                importeBase2 = importeBase3 = importeBase1 * (1 + (t1.Porcentaje / 100.0m));
                            }
                            else if (t2.AplicarSobreAcumulado && t3.AplicarSobreAcumulado)
                            {
                                // When both accumulate, each base is the previous base plus its
                                // cuota, so the three rates multiply.
                                importeBase1 = impImpuesto.Importe /
                                    ((1 + (t1.Porcentaje / 100.0m)) * (1 + (t2.Porcentaje / 100.0m)) * (1 + (t3.Porcentaje / 100.0m)));
                                importeBase2 = importeBase1 * (1 + (t1.Porcentaje / 100.0m));
                                importeBase3 = importeBase2 * (1 + (t2.Porcentaje / 100.0m));
                            }

                            //Ya tenemos las bases. calculamos las cuotas
                            if (roundTo5)
                                cuota1 = HelperRedondeo.RoundTo5(importeBase1 * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales);
                            else
                                cuota1 = Math.Round(importeBase1 * (t1.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);

                            if (roundTo5)
                                cuota2 = HelperRedondeo.RoundTo5(importeBase2 * (t2.Porcentaje / 100.0m), documento.Moneda.Decimales);
                            else
                                cuota2 = Math.Round(importeBase2 * (t2.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);

                            if (roundTo5)
                                cuota3 = HelperRedondeo.RoundTo5(importeBase3 * (t3.Porcentaje / 100.0m), documento.Moneda.Decimales);
                            else
                                cuota3 = Math.Round(importeBase3 * (t3.Porcentaje / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);


                            impuesto.AddCuota(t1.IdTipoImpuesto, cuota1);
                            impuesto.AddCuota(t2.IdTipoImpuesto, cuota2);
                            impuesto.AddCuota(t3.IdTipoImpuesto, cuota3);

                            // As in the other cases, the bases are recomputed from the rounded
                            // cuotas so that base1 plus all three cuotas equals the amount,
                            // keeping the same base sharing as above.
                            if (!t2.AplicarSobreAcumulado && !t3.AplicarSobreAcumulado)
                            {
                                decimal importeBase = impImpuesto.Importe - cuota1 - cuota2 - cuota3;
                                importeBase1 = importeBase2 = importeBase3 = importeBase;
                            }
                            else if (!t2.AplicarSobreAcumulado && t3.AplicarSobreAcumulado)
                            {
                                importeBase1 = impImpuesto.Importe - cuota1 - cuota2 - cuota3;
                                importeBase2 = importeBase1;
                                importeBase3 = importeBase1 + cuota1 + cuota2;
                            }
                            else if (t2.AplicarSobreAcumulado && !t3.AplicarSobreAcumulado)
                            {
                                importeBase1 = impImpuesto.Importe - cuota1 - cuota2 - cuota3;
                                importeBase2 = importeBase3 = importeBase1 + cuota1;
                            }
                            else if (t2.AplicarSobreAcumulado && t3.AplicarSobreAcumulado)
                            {
                                importeBase1 = impImpuesto.Importe - cuota1 - cuota2 - cuota3;
                                importeBase2 = importeBase1 + cuota1;
                                importeBase3 = importeBase1 + cuota1 + cuota2;
                            }

                            impuesto.AddBase(t1.IdTipoImpuesto, t1.Porcentaje, importeBase1);
                            impuesto.AddBase(t2.IdTipoImpuesto, t2.Porcentaje, importeBase2);
                            impuesto.AddBase(t3.IdTipoImpuesto, t3.Porcentaje, importeBase3);
                            break;
                    }
                }
            }

            return impuesto;
        }

        /// <summary>
        /// Retorna la lista de importes del documento, con impuestos, agrupados
        /// por impuesto.
        /// </summary>
        /// <param name="documento"></param>
        /// <returns></returns>
        protected ImportesPorImpuesto GetImportesConImpuestos(Documento documento)
        {
            // Feeds the backward breakdown with the tax-included line totals, each passed to
            // AddImporte under the line's IdImpuesto.
            ImportesPorImpuesto importes = new ImportesPorImpuesto();
            foreach (LineaDocumento linea in documento.Lineas)
            {
                importes.AddImporte(linea.IdImpuesto, linea.ImporteConImpuestos);
            }

            return importes;
        }

        protected ImportesPorImpuesto GetImportesSinImpuestos(Documento documento)
        {
            // Uses each line's pre-tax Importe, so its result belongs with
            // DesglosarImportesSinImpuestos.
            ImportesPorImpuesto importes = new ImportesPorImpuesto();
            foreach (LineaDocumento linea in documento.Lineas)
            {
                importes.AddImporte(linea.IdImpuesto, linea.Importe);
            }

            return importes;
        }
    }
}
