/*
 * Contract that computes a ResultCalculoImportes for a whole Documento and converts single amounts
 * between with-tax and without-tax forms for a tax id and a decimal count. Every calculation takes
 * the roundTo5 flag, and tax-level work is reachable through CalculoImpuestos.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelCalculoImportes
    {
        ResultCalculoImportes Calcular(Documento documento, bool roundTo5);
        decimal GetImporteConImpuestos(decimal importeSinImpuestos, int idImpuesto, int decimales, bool roundTo5);
        decimal GetImporteSinImpuestos(decimal importeConImpuestos, int idImpuesto, int decimales, bool roundTo5);

        IModelCalculoImpuestos CalculoImpuestos { get; }
    }
}
