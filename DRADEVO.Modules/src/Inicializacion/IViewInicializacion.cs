/*
 * Startup view contract that is both a view and a region, holds a splash and a terminal-selection
 * region, and switches between them through ShowRegion with an untyped parameter.
 */
using DRADEVO.Base;
using EPELSA;

namespace DRADEVO.Modules.Inicializacion
{
    public interface IViewInicializacion : IView, IRegion
    {
        IRegionSeleccionTerminal RegionSeleccionTerminal { get; }
        ISplash Splash { get; }
        void ShowRegion(TipoRegionInicializacion region, object param);
    }

    public enum TipoRegionInicializacion
    {
        Splash,
        SeleccionTerminal,
    }
}
