/*
 * Describes a region for editing value tables, with its editing model, an initializer and a close
 * event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameTablasValores : IRegion
    {
        IModelEdicionTablasValores Model { get; }
        void Inicializar();

        event EventHandler<EventArgs> OnClosed;
    }
}
