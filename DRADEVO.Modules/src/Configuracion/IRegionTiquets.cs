/*
 * Describes the tickets region, which is initialized without arguments and contains a template
 * search frame and a template editing frame.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionTiquets
    {
        void Initialize();

        event EventHandler OnClosed;

        IFrameBusquedaTiquets FrameBusqueda { get; }

        IFrameEdicionTiquet FrameEdicion { get; }  
    }
}
