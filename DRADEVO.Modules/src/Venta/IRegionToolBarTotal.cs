/*
 * Total toolbar that raises ComandoSelected when a command is chosen.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionToolBarTotal 
    {
        event EventHandler<ComandoSelectedEventArgs> ComandoSelected;
    }
}
