/*
 * Number-entry popup with a visibility flag, an arrow-position flag and a close event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionPopupEntrarNumero
    {
        bool IsRegionVisible { get; set; }

        bool PosicionFlechaArriba { get; set; }

        event EventHandler OnClosed;
    }
    
}
