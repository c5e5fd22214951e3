/*
 * Describes the editor for a traceability record type. It is initialized with that type and
 * contains a nested value-table frame.
 */
using System;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameTipoFichaTrazabilidad
    {
        IFrameTablasValores FrameEdicionTablasValores { get; }

        IModelEdicionTipoFichaTrazabilidad Model { get; }

        void Initialize(TipoFichaTrazabilidad tipoFicha);

        event EventHandler OnClosed;
    }
}
