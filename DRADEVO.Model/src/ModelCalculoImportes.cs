/*
 * Computes document totals and converts single amounts between with-tax and without-tax values.
 * Calcular first gets the per-type tax breakdown from its own ModelCalculoImpuestos, then derives
 * the gross, discount, tax and net totals. The order of those steps depends on whether the line
 * amounts already include tax. The two Get methods look up the first tax type of a tax id through
 * the data service and add or remove one rounded cuota.
 */
using System;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ModelCalculoImportes : IModelCalculoImportes
    {
        private IModelCalculoImpuestos calculoImpuestos;

        public ModelCalculoImportes()
        {
            calculoImpuestos = new ModelCalculoImpuestos();
        }

        public IModelCalculoImpuestos CalculoImpuestos
        {
            get { return calculoImpuestos; }
        }

        public ResultCalculoImportes Calcular(Entities.Documento documento, bool roundTo5)
        {
            ResultCalculoImportes result = new ResultCalculoImportes();
            // Taxes are computed before the totals so that TotalCuotas can be read from them in
            // either branch.
            result.Impuestos = this.CalculoImpuestos.Calcular(documento, roundTo5);

            if (!documento.ImpuestosIncluidos)
            {
                // With prices before tax the totals build forward; e.g. lines totalling 100 with a
                // 10% discount give TotalDescuento 10, and with tax cuotas of 18.90 TotalNeto is
                // 100 - 10 + 18.90 = 108.90.
                result.TotalBruto = documento.Lineas.Sum(l => l.Importe);
                if (roundTo5)
                    result.TotalDescuento = HelperRedondeo.RoundTo5(result.TotalBruto * (documento.PorcentajeDescuento / 100.0m), documento.Moneda.Decimales);
                else
                    result.TotalDescuento = Math.Round(result.TotalBruto * (documento.PorcentajeDescuento / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
                result.TotalCuotas = result.Impuestos.GetTotalCuotas();
                result.TotalNeto = result.TotalBruto - result.TotalDescuento + result.TotalCuotas;
            }
            else
            {
                // With tax-included prices the net comes straight from the line totals and the
                // gross is derived backwards; e.g. 121 with 10% gives a discount of 12.10 and a
                // net of 108.90, and with cuotas of 18.90 TotalBruto is 108.90 + 12.10 - 18.90 =
                // 102.10.
                decimal totalLineas = documento.Lineas.Sum(l => l.ImporteConImpuestos);
                if (roundTo5)
                    result.TotalDescuento = HelperRedondeo.RoundTo5(totalLineas * (documento.PorcentajeDescuento / 100.0m), documento.Moneda.Decimales);
                else
                    result.TotalDescuento = Math.Round(totalLineas * (documento.PorcentajeDescuento / 100.0m), documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
                result.TotalNeto = totalLineas - result.TotalDescuento;
                result.TotalCuotas = result.Impuestos.GetTotalCuotas();
                result.TotalBruto = result.TotalNeto + result.TotalDescuento - result.TotalCuotas;
            }

            return result;
        }

        public decimal GetImporteConImpuestos(decimal importeSinImpuestos, int idImpuesto, int decimales, bool roundTo5)
        {
            IDataServiceImpuesto dataServiceImpuesto = DRADEVO.Base.Container.Instance.Get<IDataServiceImpuesto>();
            // Only the first tax type of the tax is applied; if no tax type is found, the amount
            // comes back unchanged.
            TipoImpuesto tipoImpuesto = dataServiceImpuesto.GetPrimerTipoImpuesto(idImpuesto);
            decimal cuota = 0;
            if (tipoImpuesto != null)
            {
                if (roundTo5)
                    cuota = HelperRedondeo.RoundTo5(importeSinImpuestos * (tipoImpuesto.Porcentaje / 100.0m), decimales);
                else
                    cuota = Math.Round(importeSinImpuestos * (tipoImpuesto.Porcentaje / 100.0m), decimales, MidpointRounding.AwayFromZero);
            }
            else
                cuota = 0;

            return importeSinImpuestos + cuota;
        }

        public decimal GetImporteSinImpuestos(decimal importeConImpuestos, int idImpuesto, int decimales, bool roundTo5)
        {
            IDataServiceImpuesto dataServiceImpuesto = DRADEVO.Base.Container.Instance.Get<IDataServiceImpuesto>();
            Entities.TipoImpuesto tipoImpuesto = dataServiceImpuesto.GetPrimerTipoImpuesto(idImpuesto);
            decimal cuota = 0;
            if (tipoImpuesto != null)
            {
                // The base is recovered by dividing out the rate, but only the rounded cuota is
                // subtracted; e.g. 121 at 21% gives a base of 100, a cuota of 21.00 and a result
                // of 100.
                decimal importeSinImpuestos = importeConImpuestos / (1 + (tipoImpuesto.Porcentaje / 100.0m));
                if (roundTo5)
                    cuota = HelperRedondeo.RoundTo5(importeSinImpuestos * (tipoImpuesto.Porcentaje / 100.0m), decimales);
                else
                    cuota = Math.Round(importeSinImpuestos * (tipoImpuesto.Porcentaje / 100.0m), decimales, MidpointRounding.AwayFromZero);
            }

            return importeConImpuestos - cuota;
        }
    }
}
