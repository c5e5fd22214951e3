namespace DRADEVO.Model
{
	/// <summary>
	/// Almacena los resultados de los cálculos de los importes en DocumentoVenta
	/// </summary>
	public class ResultCalculoImportes
	{

		/// <summary>
		/// Importes de impuestos
		/// </summary>
		public ImportesPorTipoImpuesto Impuestos { get; set; }
		/// <summary>
		/// Total Bruto del documento
		/// </summary>
		public decimal TotalBruto { get; set; }
		/// <summary>
		/// Total Decuentos aplicados al documento
		/// </summary>
		public decimal TotalDescuento { get; set; }
		/// <summary>
		/// Total Cuotas
		/// </summary>
		public decimal TotalCuotas { get; set; }
		/// <summary>
		/// Total neto del Documento
		/// </summary>
		public decimal TotalNeto { get; set; }
	}
}
