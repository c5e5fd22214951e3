/*
 * Contract for a terminal-selection region that is initialized, exposes the terminal record, and
 * signals when it closes.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Inicializacion
{
    public interface IRegionSeleccionTerminal
    {
        IModelFichaTerminal FichaTerminal { get; }
        void Initialize();
        event EventHandler<ClosedEventArgs> OnClosed;
    }
}
