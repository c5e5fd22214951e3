/*
 * Packaging region exposing only a settable visibility flag.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionEnvasado
    {
        bool IsRegionVisible { get; set; }
    }
}
