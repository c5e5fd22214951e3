/*
 * Contract for loading reference data. Entity lists come back as typed List instances, most of
 * them filtered by a culture code string. The traceability, label and ticket queries return lists
 * of DataTable instead of entities.
 */
using System.Collections.Generic;
using System.Data;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
	public interface IGestorData
	{
		List<Pais> LoadPaises( string codigoCultura );
		Moneda LoadMonedaPais( int idPais, string codigoCultura );
		List<Moneda> LoadMonedas( string codigoCultura );
		List<Impuesto> LoadImpuestosRegion( int idRegion, string codigoCultura );
		List<MedioPago> LoadMediosPago( string codigoCultura );
		List<Articulo> LoadArticulosFamilia( int idFamilia );
		List<string> GetFileNamesItems();
		List<Familia> LoadFamilias( string grupoFamilias );
		List<DataTable> GetDataTablesFichasTrazabilidad( string codigoCultura );
		List<DataTable> GetDataTablesEtiquetas( string codigoCultura );
		/// <summary>
		/// Needs both the TipoEtiqueta and the culture code, whereas GetIdDefaultTiquet takes no
		/// arguments.
		/// </summary>
		int GetIdDefaultEtiqueta( TipoEtiqueta tipo, string codigoCultura );
		List<DataTable> GetDataTablesTiquets( string codigoCultura );
		int GetIdDefaultTiquet();
	}
}
