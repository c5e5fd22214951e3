/*
 * Describes the traceability region, which contains four frames: type search, type configuration,
 * record query and record editing. ShowFrame takes a TipoFrameTrazabilidad, whose four values
 * match these frames. The region also exposes a record type.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionTrazabilidad : IRegion
    {
        TipoFichaTrazabilidad TipoFichaTrazabilidad { get; }

        IFrameConsultaFichasTrazabilidad FrameConsultaFichas { get; }
        IFrameFichaTrazabilidad FrameFicha { get; }
        IFrameTipoFichaTrazabilidad FrameConfiguracion { get; }
        IFrameBusquedaTipoFichaTrazabilidad FrameBusquedaTipoFicha { get; }


        void Initialize();

        void ShowFrame(TipoFrameTrazabilidad frame);

        event EventHandler OnClosed;
    }
}
