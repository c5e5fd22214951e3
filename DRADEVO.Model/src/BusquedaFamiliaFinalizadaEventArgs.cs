/*
 * Event arguments carrying an IList<Familia> result that is set once in the constructor; the
 * private setter keeps handlers from replacing it.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public class BusquedaFamiliaFinalizadaEventArgs : EventArgs
    {
        public BusquedaFamiliaFinalizadaEventArgs(IList<Familia> result)
        {
            Result = result;
        }

        public IList<Familia> Result
        {
            get;
            private set;
        }
    }
   
}
