/*
 * Lines part of a label data source: offered fields, and a nested map holding one inner
 * Int64-keyed value map per outer key.
 */
using System;
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    public interface ILineasDataSourceEtiqueta
    {
        List<ICampoDisponible> CamposDisponibles { get; set; }
        Dictionary<Int64, Dictionary<Int64, Object>> Items { get; set; }
    }
}
