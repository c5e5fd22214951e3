/*
 * A statistics region that also exposes a date-selector toolbar.
 */
namespace DRADEVO.Modules.Estadistica
{
    public interface IRegionEstadisticaFecha : IRegionEstadistica
    {
        IToolBarSelectorFecha SelectorFecha { get; }
    }
}
