using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;



namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// SourceVentasPoArticulo
    /// </summary>
    public class SourceVentasPorArticulo : SourceVentasBase
    {
        /// <summary>
        /// Devuelve los datos requeridos por el informe que representa las ventas por artículo
        /// </summary>
        protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
        {
            IDataServiceEstadistica dataService = Container.Instance.Get<IDataServiceEstadistica>();
            IList<VentasPorEntidad> resultado = dataService.GetVentasPorArticulo(filtro, ControlConexion.Instance.IsOnLine);
            // Rows with id 0 and no description are given the generic "various items" label so
            // they still have a name in the report.
            foreach (var ventas in resultado)
                if (ventas.Id == 0 && string.IsNullOrEmpty(ventas.Descripcion))
                    ventas.Descripcion = Strings.Get("sArticulosVarios");

            return resultado;
        }
    }
}
