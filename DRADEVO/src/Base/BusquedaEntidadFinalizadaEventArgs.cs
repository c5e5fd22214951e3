/*
 * Carries the list of entities found by a finished search to the handlers of the completion event.
 */
using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public class BusquedaEntidadFinalizadaEventArgs : EventArgs
    {
        public BusquedaEntidadFinalizadaEventArgs(IList<IEntidad> result)
        {
            this.Result = result;
        }

        public IList<IEntidad> Result { get; private set; }
    }

}
