/*
 * Builds the SQL text and parameters used to read and write ticket template elements
 * (ElementoTiquet), and turns reader rows into entities. GetDataMap describes the table's columns,
 * and the select, insert and update texts are built from it; BuildElemento reads the select's
 * columns by position. An insert computes its own id on the server and returns it, so insert
 * parameters leave out @IdElemento.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
	public static class SqlHelperElementoTiquet
	{
		public static DRADEVO.Base.DataMap GetDataMap()
		{
			DRADEVO.Base.DataMap dm = new DRADEVO.Base.DataMap() { TableName = "ElementoTiquet" };
			// IdElemento is the key, and the other seven columns follow in the order BuildElemento
			// reads them by position.
			dm.AddKeyField("IdElemento", "IdElemento", false);
			dm.AddField("IdPlantillaTiquet");
			dm.AddField("Posicion");
			dm.AddField("TipoElemento");
			dm.AddField("IdRelacionado");
			dm.AddField("ValorTexto");
			dm.AddField("IsBold");
			dm.AddField("TextAlignment");
			return dm;
		}

		public static string GetSelect()
		{
			DRADEVO.Base.DataMap dm = GetDataMap();
			System.Text.StringBuilder frase = new System.Text.StringBuilder();
			frase.AppendLine(String.Format("SELECT {0} FROM {1} E",
				dm.GetSelectFields("E"), dm.TableName));
			frase.AppendLine("WHERE E.IdPlantillaTiquet = @IdPlantillaTiquet");
			frase.AppendLine("ORDER BY E.Posicion");
			return frase.ToString();
		}

		public static string GetInsert()
		{
			DRADEVO.Base.DataMap dm = GetDataMap();
			System.Text.StringBuilder frase = new System.Text.StringBuilder();
			frase.AppendLine("DECLARE @IdElemento INT");
			// The next id is the current max plus 1, or 1 for an empty table: a max of 14 gives
			// 15.
			frase.AppendLine("SELECT @IdElemento = COALESCE( MAX(IdElemento) + 1 , 1 ) FROM ElementoTiquet;");
			frase.AppendLine(String.Format(" INSERT INTO {0} ", dm.TableName));
			frase.AppendLine(dm.InsertFields);
			// Returns the computed id as a result row, so the caller can read it with
			// ExecuteScalar.
			frase.AppendLine("SELECT @IdElemento");
			return frase.ToString();
		}

		public static string GetUpdate()
		{
			DRADEVO.Base.DataMap dm = GetDataMap();
			System.Text.StringBuilder frase = new System.Text.StringBuilder();
			frase.AppendLine(String.Format(" UPDATE {0} SET", dm.TableName));
			frase.AppendLine(dm.UpdateFields);
			// Targets only the row keyed by @IdElemento, which SetParametrosUpdateInsert adds when
			// isInsert is false.
			frase.AppendLine("WHERE IdElemento = @IdElemento");
			return frase.ToString();
		}

		public static string GetDelete()
		{
			System.Text.StringBuilder frase = new System.Text.StringBuilder();
			frase.AppendLine(@" DELETE FROM ElementoTiquet");
			frase.AppendLine("WHERE IdElemento = @IdElemento");
			return frase.ToString();
		}

		public static void SetParametrosUpdateInsert(SqlCommand command, DRADEVO.Entities.ElementoTiquet elemento, bool isInsert)
		{
			// For an insert, @IdElemento is declared as a variable inside the GetInsert batch, so
			// adding it as a parameter as well would clash with that DECLARE.
			if (!isInsert)
			{
				//Esto solo es necesario si es update. Si es insert, lo estableceremos con el select de before op despues
				command.Parameters.Add(new SqlParameter("@IdElemento", System.Data.SqlDbType.Int));
			}
			command.Parameters.Add(new SqlParameter("@IdPlantillaTiquet", System.Data.SqlDbType.Int));
			command.Parameters.Add(new SqlParameter("@Posicion", System.Data.SqlDbType.Int));
			command.Parameters.Add(new SqlParameter("@TipoElemento", System.Data.SqlDbType.SmallInt));
			command.Parameters.Add(new SqlParameter("@IdRelacionado", System.Data.SqlDbType.Int));
			command.Parameters.Add(new SqlParameter("@ValorTexto", System.Data.SqlDbType.NVarChar, 50));
			command.Parameters.Add(new SqlParameter("@IsBold", System.Data.SqlDbType.Bit));
			command.Parameters.Add(new SqlParameter("@TextAlignment", System.Data.SqlDbType.SmallInt));

			if (!isInsert)
			{
				//Esto solo es necesario si es update. Si es insert, lo estableceremos con el select de before op despues
				command.Parameters["@IdElemento"].Value = elemento.IdElemento;
			}
			command.Parameters["@IdPlantillaTiquet"].Value = elemento.IdPlantillaTiquet;
			command.Parameters["@Posicion"].Value = elemento.Posicion;
			command.Parameters["@TipoElemento"].Value = elemento.TipoElemento;
			command.Parameters["@IdRelacionado"].Value = elemento.IdRelacionado;
			// ValorTexto goes through ParamsHelper.GetStringOrDBNull into the NVarChar(50)
			// parameter declared above.
			command.Parameters["@ValorTexto"].Value = ParamsHelper.GetStringOrDBNull(elemento.ValorTexto);
			command.Parameters["@IsBold"].Value = elemento.IsBold;
			command.Parameters["@TextAlignment"].Value = elemento.TextAlignment;
		}

		/// <summary>
		/// Column positions 0 to 7 follow the field order in GetDataMap, so a reader from GetSelect
		/// fills every property.
		/// </summary>
		public static DRADEVO.Entities.ElementoTiquet BuildElemento(System.Data.IDataReader dr)
		{
			DRADEVO.Entities.ElementoTiquet e = new DRADEVO.Entities.ElementoTiquet
			{
				IdElemento = DRADEVO.Base.DataReaderHelper.GetInt(dr, 0),
				IdPlantillaTiquet = DRADEVO.Base.DataReaderHelper.GetInt(dr, 1),
				Posicion = DRADEVO.Base.DataReaderHelper.GetInt(dr, 2),
				TipoElemento = DRADEVO.Base.DataReaderHelper.GetSmallInt(dr, 3),
				IdRelacionado = DRADEVO.Base.DataReaderHelper.GetInt(dr, 4),
				ValorTexto = DRADEVO.Base.DataReaderHelper.GetString(dr, 5),
				IsBold = DRADEVO.Base.DataReaderHelper.GetBoolean(dr, 6),
				TextAlignment = DRADEVO.Base.DataReaderHelper.GetSmallInt(dr, 7)
			};
			return e;
		}
	}
}
