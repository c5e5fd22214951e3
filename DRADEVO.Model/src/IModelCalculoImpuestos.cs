/*
 * Contract that returns ImportesPorTipoImpuesto for a Documento, takes a roundTo5 flag, and
 * exposes the ListaImpuestos.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelCalculoImpuestos
    {
        ListaImpuestos Impuestos { get; }

        ImportesPorTipoImpuesto Calcular(Documento documento, bool roundTo5);
    }
}
