/*
 * Describes a frame that queries the traceability records of one record type in a given mode. It
 * exposes its query model and reports closing with its own event arguments.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IFrameConsultaFichasTrazabilidad
    {
        void Initialize(TipoFichaTrazabilidad tipoFicha, FrameConsultaFichasTrazabilidad.Modo modo);
        IModelConsultaFichasTrazabilidad Model { get; }

        event EventHandler<ConsultaFichasTrazabilidadClosedEventArgs> OnClosed;
    }
}
