/*
 * Describes the currency editing region, which is initialized with one currency. It contains a
 * library currency selector and an image selector, and it has dispose and close members.
 */
using System;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionMoneda
    {
        IModelEdicionMoneda ModelEdicionMoneda { get; }

        IRegionSeleccionMonedaLibreria RegionSeleccionMonedaLibreria { get; }
        IRegionSelectorImagen RegionSelectorImagen { get; }

        void Initialize(Moneda moneda);

        void Dispose();

        event EventHandler<EventArgs> OnClosed;
    }
}
