using System;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Familia elegida en una búsqueda de familias.
    /// </summary>
    public class FamiliaSeleccionadaEventArgs : EventArgs
    {
        public FamiliaSeleccionadaEventArgs(DRADEVO.Entities.Familia familia)
        {
            Familia = familia;
        }

        public DRADEVO.Entities.Familia Familia { get; private set; }
    }
}
