/*
 * Family search region with a switch that allows creating families, reporting a selected family or
 * its closing.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IRegionBusquedaFamilia : IRegion
    {
        bool CanCreateFamilia { get; set; }

        event EventHandler OnClosed;
        event EventHandler<FamiliaSeleccionadaEventArgs> OnFamiliaSeleccionada;
    }
}
