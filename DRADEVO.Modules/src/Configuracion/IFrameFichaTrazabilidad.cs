/*
 * Describes a traceability record editor that starts either from a record type id or from an
 * existing record. It exposes its editing model and a field navigator, and it raises a close
 * event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameFichaTrazabilidad
    {
        IModelEdicionFichaTrazabilidad Model { get; }
        FieldNavigatorFichaTrazabilidad FieldNavigator { get; }

        void Initialize(Int32 idTipoFichaTrazabilidad);
        void Initialize(FichaTrazabilidad fichaTrazabilidad);
        event ClosedEventHandler OnClosed;
    }
}
