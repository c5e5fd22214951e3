/*
 * PLU search popup whose search text is set either as a PLU or as a code; its arrow can point up,
 * and it reports the chosen item or its closing.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionPopupBusquedaPLU 
    {
        void SetBusquedaPLU(string texto);

        void SetBusquedaCodigo(string texto);

        bool IsRegionVisible { get; set; }

        bool PosicionFlechaArriba { get; set; }

        event EventHandler<ArticuloSeleccionadoEventArgs> OnArticuloSeleccionado;
        event EventHandler OnClosed;

    }
}
