/*
 * Describes an article traceability frame that is initialized with one traceability record and
 * raises a close event.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Estadistica
{
    public interface IFrameTrazabilidadArticulo
    {
        void Initialize(FichaTrazabilidad ficha);

        event EventHandler<EventArgs> OnClosed;
    }
}
