/*
 * A selectable field: an Int64 id and its description text.
 */
using System;

namespace DRADEVO.Entities
{
    public interface ICampoDisponible
    {
        Int64 IdCampo { get; set; }
        String Descripcion { get; set; }
    }
}
