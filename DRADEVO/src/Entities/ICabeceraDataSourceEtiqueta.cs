/*
 * Header part of a label data source: the fields it offers and a single Int64-keyed map of values.
 */
using System;
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    public interface ICabeceraDataSourceEtiqueta
    {
        List<ICampoDisponible> CamposDisponibles { get; set; }
        Dictionary<Int64, Object> Items { get; set; }
    }
}
