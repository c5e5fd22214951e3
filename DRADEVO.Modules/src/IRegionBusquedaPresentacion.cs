/*
 * Presentation search contract exposing its search model and a creation switch; it reports a
 * selection or its closing and does not extend IRegion.
 */
using System;

using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IRegionBusquedaPresentacion
    {
        IBusquedaPresentacion Busqueda { get; }

        bool CanCreatePresentacion { get; set; }

        event EventHandler OnClosed;
        event EventHandler<PresentacionSeleccionadaEventArgs> OnPresentacionSeleccionada;
    }
}
