/*
 * User record region initialized with a Usuario, exposing its editing model, its commands and an
 * image selector, disposable and raising OnClosed.
 */
using System;

using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IRegionUsuario
    {
        IModelEdicionUsuario ModelEdicionUsuario { get; }
        ComandosFichaUsuario Comandos { get; }
        IRegionSelectorImagen RegionSelectorImagen { get; }

        void Initialize(Usuario usuario);
        void Dispose();

        event EventHandler<EventArgs> OnClosed;
    }
}
