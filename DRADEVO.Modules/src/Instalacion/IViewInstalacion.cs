/*
 * Installation wizard view that is both a view and a region, exposes one region per wizard page,
 * and displays whichever region it is given through ShowRegion. StepInstalacion lists the wizard
 * steps in order.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Instalacion
{
    public interface IViewInstalacion : IView, IRegion
    {
        void ShowRegion(IRegion region);

        IRegionSeleccionIdioma RegionSeleccionIdioma { get; }
        IRegionCreacionBD RegionCreacionBD { get; }
        IRegionConfiguracionRed RegionConfiguracionRed { get; }
        IRegionInicializacionSistema RegionInicializacionSistema { get; }
        IRegionSeleccionPais RegionSeleccionPais { get; }
        IRegionInicializacionRegional RegionInicializacionRegional { get; }
        IRegionSeleccionDatosDemo RegionSeleccionDatosDemo { get; }
        IRegionInicializacionDatosDemo RegionInicializacionDatosDemo { get; }
    }

    public enum StepInstalacion
    {
        SeleccionIdioma,
        CreacionBasedatos,
        ConfiguracionRed,
        InicializacionSistema,
        SeleccionPais,
        InicializacionRegional,
        SeleccionDatosDemo,
        InicializacionDatosDemo,
        /// <summary>
        /// Finalizar is the only step with no region property here; the eight steps before it match
        /// the region properties above in the same order.
        /// </summary>
        Finalizar
    }
}
