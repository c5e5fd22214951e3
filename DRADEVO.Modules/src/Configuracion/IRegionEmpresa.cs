/*
 * Describes the company editing region, with its model, a nested image selector, an initializer
 * and a close event.
 */
using System;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEmpresa
    {
        IModelEdicionEmpresa Model { get; }

        IRegionSelectorImagen RegionSelectorImagen { get; }

        void Inicializar();

        event EventHandler<EventArgs> OnClosed;
    }
}
