/*
 * A barcode label element whose Fuente is either EAN13 or COD139.
 */
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IElementoCodBarras : IElementoEtiqueta
    {
        TipoFuenteCodigoBarras Fuente { get; set; }
    }

    public enum TipoFuenteCodigoBarras
    {
        EAN13,
        COD139
    }
}
