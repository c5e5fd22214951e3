/*
 * Display region with a settable visibility flag.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionDisplay : IRegion
    {
        bool IsRegionVisible { get; set; }
    }
}
