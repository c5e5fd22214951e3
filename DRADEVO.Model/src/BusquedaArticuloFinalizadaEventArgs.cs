/*
 * Carries a ResultBusquedaArticulo and an IsUltimaBusqueda flag. Both are set once in the
 * constructor and are read-only afterwards.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class BusquedaArticuloFinalizadaEventArgs : EventArgs
    {
        public BusquedaArticuloFinalizadaEventArgs(ResultBusquedaArticulo result, bool isUltimaBusqueda)
        {
            Result = result;
            IsUltimaBusqueda = isUltimaBusqueda;
        }

        public ResultBusquedaArticulo Result { get; private set; }
        public bool IsUltimaBusqueda { get; private set; }
    }
}
