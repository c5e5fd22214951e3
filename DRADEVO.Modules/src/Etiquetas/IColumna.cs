/*
 * A column that exposes a settable X position.
 */
using System;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IColumna
    {
        Double PosX { get; set; }
    }
}
