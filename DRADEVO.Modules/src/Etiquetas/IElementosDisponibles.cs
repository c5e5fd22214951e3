/*
 * Holds the settable list of available fields.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IElementosDisponibles
    {
        List<ICampoDisponible> Elementos { get; set; }
    }
}
