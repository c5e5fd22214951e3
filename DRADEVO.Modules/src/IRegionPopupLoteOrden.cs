/*
 * Popup region with settable visibility and an up-arrow flag, raising OnEdicionLoteIniciada,
 * OnEdicionLoteFinalizada and OnClosed.
 */
using System;

namespace DRADEVO.Modules
{
    public interface IRegionPopupLoteOrden
    {
        bool IsRegionVisible { get; set; }
        bool PosicionFlechaArriba { get; set; }

        event EventHandler OnEdicionLoteIniciada;
        event EventHandler OnEdicionLoteFinalizada;
        event EventHandler OnClosed;
    }
}
