/*
 * Builds the sales-by-section reports. One query totals amount and document count per section, the
 * other sums units and weight from the document lines. Both apply the same filters: an inclusive
 * date range, finalized documents only, training mode equal to @ModoTraining, cancelled documents
 * excluded, and an optional list of document types. SetParametrosVentasPorSeccion supplies the
 * three shared parameters. The two Build methods turn each result row into a VentasPorEntidad, one
 * filling the totals and the other the quantities.
 */
using System.Data;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Text;
using System.Data.SqlClient;

namespace DRADEVO.DataService
{
    public static class SqlHelperVentasPorSeccion
    {
        public static string GetSqlTotalesVentaPorSeccion(FiltroVentasPorEntidad filtro)
        {
            StringBuilder sql = new StringBuilder();

            // Because of the LEFT JOIN, documents with no section are grouped into one row whose
            // section columns are NULL.
            sql.AppendLine("SELECT s.IdSeccion,");
            sql.AppendLine("       s.Codigo,");
            sql.AppendLine("       s.Nombre,");
            sql.AppendLine("       SUM(d.TotalNeto) as Importe,");
            // No line table is joined here, so each document is counted once. For example, three
            // documents of 10, 5 and 2.5 give Importe 17.5 and Operaciones 3.
            sql.AppendLine("       COUNT(d.IdDocumento) as Operaciones");
            sql.AppendLine("FROM Documento d");
            sql.AppendLine("LEFT JOIN Seccion s ON s.IdSeccion = d.IdSeccion ");
            sql.AppendLine("WHERE d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            sql.AppendLine("      AND d.IsFinalizado='True'");
            // A NULL training flag is treated as False before it is compared with the parameter.
            sql.AppendLine("      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sql.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");

            //Montamos los filtros de los tipos de documentos a buscar(si es que hay tipos)
            switch (filtro.TiposDocumento.Count)
            {
                case 1:
                    sql.AppendLine(string.Format("AND D.TipoDocumento = {0}", filtro.TiposDocumento[0]));
                    break;

                case 2:
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1})",
                                      filtro.TiposDocumento[0],
                                      filtro.TiposDocumento[1]));
                    break;

                case 3:
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1},{2})",
                                        filtro.TiposDocumento[0],
                                        filtro.TiposDocumento[1],
                                        filtro.TiposDocumento[2]));
                    break;
            }

            // Code and name are grouped along with the id so they can be selected without
            // aggregates.
            sql.AppendLine("GROUP BY s.IdSeccion , s.Codigo, s.Nombre");
            sql.AppendLine("ORDER BY s.Nombre");

            return sql.ToString();
        }

        public static string GetSqlUnidadesAndPesoPorSeccion(FiltroVentasPorEntidad filtro)
        {

            StringBuilder sql = new StringBuilder();

            sql.AppendLine("SELECT s.IdSeccion,");
            sql.AppendLine("       SUM(ld.Unidades) as Unidades,");
            sql.AppendLine("       SUM(ld.Peso) as Peso");
            sql.AppendLine("FROM Documento d");
            // The inner join to the lines means documents with no lines contribute nothing to
            // units or weight.
            sql.AppendLine("INNER JOIN LineaDocumento ld ON ld.IdDocumento = d.IdDocumento");
            sql.AppendLine("LEFT JOIN Seccion s ON s.IdSeccion = d.IdSeccion ");
            sql.AppendLine("WHERE d.Fecha >= @FechaInicio AND d.Fecha <= @FechaFin");
            sql.AppendLine("      AND d.IsFinalizado='True'");
            sql.AppendLine("      AND IsNull(d.ModoTraining,'False')=@ModoTraining");
            sql.AppendLine("      AND IsNull(d.IsCancelado,'False')='False'");

            //Montamos los filtros de los tipos de documentos a buscar(si es que hay tipos)
            switch(filtro.TiposDocumento.Count)
            {
                case 1:
                    sql.AppendLine(string.Format("AND D.TipoDocumento = {0}", filtro.TiposDocumento[0]));
                    break;

                case 2:                                  
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1})",
                                      filtro.TiposDocumento[0],
                                      filtro.TiposDocumento[1]));
                    break;

                case 3:                    
                    sql.AppendLine(string.Format("AND D.TipoDocumento IN ({0},{1},{2})",
                                        filtro.TiposDocumento[0],
                                        filtro.TiposDocumento[1],
                                        filtro.TiposDocumento[2]));
                    break;
            }            

            // Groups by section id only, so there are no name or code columns and no ordering.
            sql.AppendLine("GROUP BY s.IdSeccion");

            return sql.ToString();
        }


        public static void SetParametrosVentasPorSeccion(SqlCommand command, FiltroVentasPorEntidad filtro)
        {
            // Both queries share these three parameters; the document types are already written
            // into the text.
            command.Parameters.AddWithValue("@FechaInicio", filtro.FechaInicio);
            command.Parameters.AddWithValue("@FechaFin", filtro.FechaFin);
            command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
        }


        public static VentasPorEntidad BuildRegistroTotalesVentaPorSeccion(IDataReader dr)
        {
            VentasPorEntidad ventasPorSeccion = new VentasPorEntidad();

            // A NULL section id marks the group of documents without a section; it becomes Id 0
            // with an empty Codigo.
            if (dr.IsDBNull(0))
            {
                //Caso del programa/registro pertenece ha la aplicacion, ej, TPV
                ventasPorSeccion.Id = 0;
                ventasPorSeccion.Codigo = "";
            }
            else
            {
                ventasPorSeccion.Id = DataReaderHelper.GetInt(dr, 0);
                // The numeric code is stored as text, for example 7 becomes "7".
                ventasPorSeccion.Codigo = DataReaderHelper.GetInt(dr, 1).ToString();
            }

            // Column 2 is the section name, while column 3 is the sum of TotalNeto and column 4
            // the document count.
            ventasPorSeccion.Descripcion = DataReaderHelper.GetString(dr, 2);
            ventasPorSeccion.Importe = DataReaderHelper.GetDecimal(dr, 3);
            ventasPorSeccion.Operaciones = DataReaderHelper.GetInt(dr, 4);

            return ventasPorSeccion;
        }

        public static VentasPorEntidad BuildRegistroUnidadesAndPesoPorSeccion(IDataReader dr)
        {
            VentasPorEntidad ventasPorSeccion = new VentasPorEntidad();
            // Columns follow the second query: section id, summed units, then summed weight.
            ventasPorSeccion.Id = DataReaderHelper.GetInt(dr, 0);
            ventasPorSeccion.Unidades = DataReaderHelper.GetDecimal(dr, 1);
            ventasPorSeccion.Peso = DataReaderHelper.GetDecimal(dr, 2);

            return ventasPorSeccion;
        }

    }//class SqlHelperVentasPorSeccion
}
