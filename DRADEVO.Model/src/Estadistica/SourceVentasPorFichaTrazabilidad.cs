using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model.Estadistica
{
	/// <summary>
	/// Sales grouped by traceability record, queried through the connection mode that is current at
	/// call time.
	/// </summary>
	public class SourceVentasPorFichaTrazabilidad : SourceVentasBase
	{
		protected override IList<VentasPorEntidad> GetVentas(FiltroVentasPorEntidad filtro)
		{
			IDataServiceEstadistica service = Container.Instance.Get<IDataServiceEstadistica>();
			IList<VentasPorEntidad> resultado = service.GetVentasPorFichaTrazabilidad(filtro, ControlConexion.Instance.IsOnLine);
			return resultado;
		}	

	}
	
}
