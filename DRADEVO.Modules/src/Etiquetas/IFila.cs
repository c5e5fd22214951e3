/*
 * A row that exposes a settable Y position.
 */
using System;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IFila
    {
        Double PosY { get; set; }
    }
}
