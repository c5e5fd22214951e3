/*
 * Describes a selector for currencies from a library. It exposes its model and raises an event
 * that carries the chosen currencies.
 */
using System;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionSeleccionMonedaLibreria
    {
        IModelSeleccionMonedaLibreria Model { get; }

        void Inicializar();
        void Dispose();

        event EventHandler<MonedasLibreriaSelectedEventArgs> OnMonedasLibreriaSeleccionadas;
    }
}
