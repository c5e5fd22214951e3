using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Familia elegida en la búsqueda de familias (IRegionBusquedaFamilia).
    /// </summary>
    public class FamiliaSeleccionadaEventArgs : EventArgs
    {
        public FamiliaSeleccionadaEventArgs(Familia familia)
        {
            Familia = familia;
        }

        public Familia Familia { get; private set; }
    }
}
