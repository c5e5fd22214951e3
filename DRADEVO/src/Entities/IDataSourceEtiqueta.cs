/*
 * Label data split into a header with one value map and lines with one map per line, plus a call
 * that lists available fields.
 */
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    public interface IDataSourceEtiqueta
    {
        ICabeceraDataSourceEtiqueta Cabecera { get; set; }
        ILineasDataSourceEtiqueta Lineas { get; set; }

        List<ICampoDisponible> GetCamposDisponibles();
    }
}
