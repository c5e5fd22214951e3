/*
 * Builds SQL text, command parameters and entity objects for Articulo rows from one column map.
 * GetDataMapArticulo fixes the column list and its order. The select builders emit the columns in
 * that order, and Build reads them back by position. GetSelect can append an image column and a
 * family position column after the mapped ones, and Build must get a filter with the same settings
 * to find them. For writes, GetInsert or GetUpdate supply the statement, SetParametrosCommand
 * declares one typed parameter per mapped column, and SetValuesCommand fills the parameters by
 * name. One command can therefore be prepared once and refilled for each article.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace DRADEVO.DataService
{
    public static class SqlHelperArticulo
    {
        /// <summary>
        /// Describes the Articulo table: the key column plus 21 data columns, 22 in all. A new map
        /// is built on every call.
        /// </summary>
        static public DataMap GetDataMapArticulo()
        {

            var map = new DataMap();
            map.TableName = "Articulo";

            // Build reads these columns at positions 0 to 21 in this same order. Adding, removing
            // or reordering fields here must be matched in Build and in SetParametrosCommand.
            map.AddKeyField("IdArticulo", "IdArticulo", false);
            map.AddField("Codigo");
            map.AddField("IdGlobal");
            map.AddField("Descripcion");
            map.AddField("IdImpuestoVenta");
            map.AddField("IdImpuestoTakeAway");
            map.AddField("IdImpuestoCompra");
            map.AddField("TipoVenta");
            map.AddField("TaraVenta");
            map.AddField("TaraEnvasado");
            map.AddField("Caducidad");
            map.AddField("ConsumoPreferente");
            map.AddField("PesoAproximado");
            map.AddField("Merma");
            map.AddField("Ingredientes");
            map.AddField("TipoPreseleccion");
            map.AddField("UnidadesPreseleccion");
            map.AddField("Color");
            map.AddField("IsDescatalogado");
            map.AddField("IsIdArticuloDefinitivo");
            map.AddField("TipoEtiqueta");
            map.AddField("IdPlantillaEtiqueta");

            return map;
        }

        /// <summary>
        /// Composes the article query from the filter. Optional TOP, image and position columns are
        /// added after the mapped fields. There is a family join with an optional sort, and
        /// discontinued articles are excluded unless VerDescatalogados is set.
        /// </summary>
        static public string GetSelect(FiltroArticulo filtro)
        {
            DataMap map = GetDataMapArticulo();

            StringBuilder sb = new StringBuilder();

            // A TopArticulos of zero or less leaves the row limit out. For example, 20 gives
            // "SELECT Top (20) ...".
            string select = (filtro.TopArticulos > 0) ? string.Format("Top ({0})", filtro.TopArticulos) : "";

            if (filtro.IncluirImagen)
            {
                // Posicion is selected only when both a family and position ordering are
                // requested, the same condition under which Build reads it.
                if (filtro.IdFamilia != null && filtro.OrdenarPorPosicion)
                {
                    sb.AppendLine(string.Format("SELECT {0} {1},AI.Imagen, AF.Posicion FROM Articulo A", select, map.GetSelectFields("A")));
                }
                else
                {
                    sb.AppendLine(string.Format("SELECT {0} {1},AI.Imagen FROM Articulo A", select, map.GetSelectFields("A")));
                }

                // A LEFT JOIN keeps articles that have no ArticuloImagen row. Their Imagen column
                // comes back NULL.
                sb.AppendLine("LEFT JOIN ArticuloImagen AI ON (A.IdArticulo = AI.IdArticulo)");
            }
            else
            {
                if (filtro.IdFamilia != null && filtro.OrdenarPorPosicion)
                {
                    sb.AppendLine(string.Format("SELECT {0} {1}, AF.Posicion FROM Articulo A ", select, map.GetSelectFields("A")));
                }
                else
                {
                    sb.AppendLine(string.Format("SELECT {0} {1} FROM Articulo A", select, map.GetSelectFields("A")));
                }
            }

            // Only the family case joins ArticulosFamilia, so AF.Posicion and the ORDER BY exist
            // only here. For example, IdFamilia 3 with position ordering and without discontinued
            // articles yields "WHERE AF.IdFamilia = 3", "AND A.IsDescatalogado = 0" and "ORDER BY
            // AF.Posicion".
            if (filtro.IdFamilia != null)
            {
                sb.AppendLine("INNER JOIN ArticulosFamilia AF ON (A.IdArticulo = AF.IdArticulo)");
                sb.AppendLine(string.Format("WHERE AF.IdFamilia = {0}", filtro.IdFamilia));
                if (!filtro.VerDescatalogados)
                {
                    sb.AppendLine(string.Format("AND A.IsDescatalogado = 0"));
                }

                if (filtro.OrdenarPorPosicion)
                {
                    sb.AppendLine("ORDER BY AF.Posicion");
                }
            }
            else
            {
                // Without a family, OrdenarPorPosicion has no effect. If discontinued articles are
                // also shown, no WHERE is emitted and every article is returned.
                if (!filtro.VerDescatalogados)
                {
                    sb.AppendLine(string.Format("WHERE A.IsDescatalogado = 0"));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Selects only the 22 mapped columns of one article by numeric id. Rows from this query
        /// fit Build with a null filter.
        /// </summary>
        static public string GetSelectCabecera(int idArticulo)
        {

            DataMap map = GetDataMapArticulo();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("SELECT {0} FROM Articulo A", map.GetSelectFields("A")));
            sb.AppendLine(string.Format("WHERE ( A.IdArticulo = {0} )", idArticulo));

            return sb.ToString();
        }

        /// <summary>
        /// Looks up by Codigo instead of id. A null code is treated as an empty string.
        /// </summary>
        static public string GetSelectCabecera(string codigoArticulo)
        {

            DataMap map = GetDataMapArticulo();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("SELECT {0} FROM Articulo A", map.GetSelectFields("A")));
            // Single quotes are doubled inside the N'' Unicode literal. For example, the code AB'1
            // becomes N'AB''1'.
            sb.AppendLine(string.Format("WHERE ( A.Codigo = N'{0}' )", (codigoArticulo ?? string.Empty).Replace("'", "''")));

            return sb.ToString();
        }

        /// <summary>
        /// Maps one reader row to an Articulo using the fixed positions of GetDataMapArticulo. With
        /// a null filter, only columns 0 to 21 are read.
        /// </summary>
        static public Articulo Build(IDataReader dr, FiltroArticulo filtro)
        {
            var instance = new Articulo();

            instance.IdArticulo = DataReaderHelper.GetInt(dr, 0);
            instance.Codigo = DataReaderHelper.GetString(dr, 1);
            instance.IdGlobal = DataReaderHelper.GetGuid(dr, 2);
            instance.Descripcion = DataReaderHelper.GetString(dr, 3);
            instance.IdImpuestoVenta = DataReaderHelper.GetInt(dr, 4);
            instance.IdImpuestoTakeAway = DataReaderHelper.GetInt(dr, 5);
            instance.IdImpuestoCompra = DataReaderHelper.GetInt(dr, 6);
            instance.TipoVenta = DataReaderHelper.GetSmallInt(dr, 7);
            instance.TaraVenta = DataReaderHelper.GetDecimal(dr, 8);
            instance.TaraEnvasado = DataReaderHelper.GetDecimal(dr, 9);
            instance.Caducidad = DataReaderHelper.GetInt(dr, 10);
            instance.ConsumoPreferente = DataReaderHelper.GetInt(dr, 11);
            instance.PesoAproximado = DataReaderHelper.GetDecimal(dr, 12);
            instance.Merma = DataReaderHelper.GetDecimal(dr, 13);
            instance.Ingredientes = DataReaderHelper.GetString(dr, 14);
            instance.TipoPreseleccion = DataReaderHelper.GetSmallInt(dr, 15);
            instance.UnidadesPreseleccion = DataReaderHelper.GetDecimal(dr, 16);
            instance.Color = DataReaderHelper.GetString(dr, 17);
            instance.IsDescatalogado = DataReaderHelper.GetBoolean(dr, 18);
            instance.IsIdArticuloDefinitivo = DataReaderHelper.GetBoolean(dr, 19);
            instance.TipoEtiqueta = DataReaderHelper.GetSmallInt(dr, 20);
            instance.IdPlantillaEtiqueta = DataReaderHelper.GetInt(dr, 21);

            // The extra columns are found by position: Imagen sits at 22 when images are included,
            // and Posicion follows it at 23, or sits at 22 when there is no image. The filter must
            // match the one given to GetSelect.
            if (filtro != null)
            {
                if (filtro.IncluirImagen)
                {
                    instance.ArticuloImagen = new ArticuloImagen
                    {
                        IdArticulo = instance.IdArticulo,
                        Imagen = DataReaderHelper.GetBytes(dr, 22)
                    };

                    // Posicion is read only when GetSelect also selected it, that is, when a
                    // family is set and position ordering is requested.
                    if (filtro.OrdenarPorPosicion)
                    {
                        if (filtro.IdFamilia != null)
                        {
                            instance.Posicion = DataReaderHelper.GetInt(dr, 23);
                        }
                    }
                    instance.ArticuloImagen.ClearState();
                }
                else
                {
                    if (filtro.OrdenarPorPosicion)
                    {
                        if (filtro.IdFamilia != null)
                        {
                            // Without an image column, Posicion takes index 22 directly after the
                            // mapped fields.
                            instance.Posicion = DataReaderHelper.GetInt(dr, 22);
                        }
                    }
                }
            }

            instance.ClearState();
            
            return instance;
        }

        /// <summary>
        /// Reads a different, seven-column layout: id, IdEstilo, Posicion, Descripcion, Color,
        /// image bytes and an alternative code. Both IdEstilo and Posicion are read as small
        /// integers. The article always gets an ArticuloImagen and a single reference.
        /// </summary>
        public static Articulo BuildArticuloAutoservicio(IDataReader reader)
        {
            Articulo instance = new Articulo(false);
            instance.IdArticulo = DataReaderHelper.GetInt(reader, 0);
            instance.IdEstilo = DataReaderHelper.GetSmallInt(reader, 1);
            instance.Posicion = DataReaderHelper.GetSmallInt(reader, 2);
            instance.Descripcion = DataReaderHelper.GetString(reader, 3);
            instance.Color = DataReaderHelper.GetString(reader, 4);
            instance.ArticuloImagen = new ArticuloImagen();
            instance.ArticuloImagen.Imagen = DataReaderHelper.GetBytes(reader, 5);
            // A NULL alternative code becomes an empty string, so the one ArticuloReferencia is
            // created even when the column is empty.
            string codigoAlternativo = DataReaderHelper.GetString(reader, 6) ?? "";
            instance.Referencias = new System.Collections.ObjectModel.ObservableCollection<ArticuloReferencia>();
            instance.Referencias.Add(new ArticuloReferencia(codigoAlternativo));
            return instance;
        }

        /// <summary>
        /// Produces "INSERT INTO Articulo" followed by the map's insert field text. The parameters
        /// come from SetParametrosCommand.
        /// </summary>
        static public string GetInsert()
        {

            DataMap map = GetDataMapArticulo();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format(" INSERT INTO {0} ", map.TableName));
            sb.AppendLine(map.InsertFields);

            return sb.ToString();
        }

        static public string GetUpdate()
        {

            DataMap map = GetDataMapArticulo();

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format(" UPDATE {0} SET", map.TableName));
            sb.AppendLine(map.UpdateFields);
            sb.AppendLine("WHERE IdArticulo = @IdArticulo");

            return sb.ToString();
        }

        /// <summary>
        /// Parameters are added in map order. The positional indexes 8, 9, 12, 13 and 16 point to
        /// TaraVenta, TaraEnvasado, PesoAproximado, Merma and UnidadesPreseleccion, so inserting a parameter
        /// earlier shifts them onto the wrong parameters.
        /// </summary>
        static public void SetParametrosCommand(SqlCommand command, Articulo articulo)
        {
            // Declares exactly 22 parameters, one per mapped column, each named @ plus the field
            // name, with explicit SQL types and lengths. Calling this twice on the same command
            // would add duplicates.
            command.Parameters.Add(new SqlParameter("@IdArticulo", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@Codigo", SqlDbType.NVarChar, 12));
            command.Parameters.Add(new SqlParameter("@IdGlobal", SqlDbType.UniqueIdentifier));
            command.Parameters.Add(new SqlParameter("@Descripcion", SqlDbType.NVarChar, 80));
            command.Parameters.Add(new SqlParameter("@IdImpuestoVenta", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdImpuestoTakeAway", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdImpuestoCompra", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@TipoVenta", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@TaraVenta", SqlDbType.Decimal));
            // Decimal(12,6) keeps 6 decimals and at most 6 integer digits, so values range up to
            // 999999.999999.
            command.Parameters[8].Precision = 12;
            command.Parameters[8].Scale = 6;
            command.Parameters.Add(new SqlParameter("@TaraEnvasado", SqlDbType.Decimal));
            command.Parameters[9].Precision = 12;
            command.Parameters[9].Scale = 6;
            command.Parameters.Add(new SqlParameter("@Caducidad", SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@ConsumoPreferente", SqlDbType.Int));
            // This parameter is typed Decimal, as Build reads the column, and the entity
            // value is bound here unchanged.
            command.Parameters.Add(new SqlParameter("@PesoAproximado", SqlDbType.Decimal));
            // PesoAproximado uses Decimal(18,4), which allows 14 integer digits and 4 decimals,
            // unlike the (12,6) of the other decimals.
            command.Parameters[12].Precision = 18;
            command.Parameters[12].Scale = 4;
            command.Parameters.Add(new SqlParameter("@Merma", SqlDbType.Decimal));
            command.Parameters[13].Precision = 12;
            command.Parameters[13].Scale = 6;
            // NText with size int.MaxValue lets ingredient text of any length be bound.
            command.Parameters.Add(new SqlParameter("@Ingredientes", SqlDbType.NText, int.MaxValue));
            command.Parameters.Add(new SqlParameter("@TipoPreseleccion", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@UnidadesPreseleccion", SqlDbType.Decimal));
            command.Parameters[16].Precision = 12;
            command.Parameters[16].Scale = 6;
            command.Parameters.Add(new SqlParameter("@Color", SqlDbType.VarChar, 15));
            command.Parameters.Add(new SqlParameter("@IsDescatalogado", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@IsIdArticuloDefinitivo", SqlDbType.Bit));
            command.Parameters.Add(new SqlParameter("@TipoEtiqueta", SqlDbType.SmallInt));
            command.Parameters.Add(new SqlParameter("@IdPlantillaEtiqueta", SqlDbType.Int));

            // With a null article, only the parameter definitions are created. Values can be
            // assigned later with SetValuesCommand, so the same command can be reused for many
            // articles.
            if (articulo != null)
            {
                SetValuesCommand(command, articulo);
            }
        }

        /// <summary>
        /// Assigns values by parameter name, so it depends on SetParametrosCommand having already
        /// created every one of them on this command. A null article leaves any earlier values in
        /// place.
        /// </summary>
        static public void SetValuesCommand(SqlCommand command, Articulo articulo)
        {

            if (articulo != null)
            {
                command.Parameters["@IdArticulo"].Value = articulo.IdArticulo;
                command.Parameters["@Codigo"].Value = ParamsHelper.GetStringOrDBNull(articulo.Codigo);
                command.Parameters["@IdGlobal"].Value = articulo.IdGlobal;
                command.Parameters["@Descripcion"].Value = ParamsHelper.GetStringOrDBNull(articulo.Descripcion);
                command.Parameters["@IdImpuestoVenta"].Value = articulo.IdImpuestoVenta;
                command.Parameters["@IdImpuestoTakeAway"].Value = articulo.IdImpuestoTakeAway;
                command.Parameters["@IdImpuestoCompra"].Value = articulo.IdImpuestoCompra;
                command.Parameters["@TipoVenta"].Value = articulo.TipoVenta;
                command.Parameters["@TaraVenta"].Value = articulo.TaraVenta;
                command.Parameters["@TaraEnvasado"].Value = articulo.TaraEnvasado;
                command.Parameters["@Caducidad"].Value = articulo.Caducidad;
                command.Parameters["@ConsumoPreferente"].Value = articulo.ConsumoPreferente;
                command.Parameters["@PesoAproximado"].Value = articulo.PesoAproximado;
                command.Parameters["@Merma"].Value = articulo.Merma;
                command.Parameters["@Ingredientes"].Value = ParamsHelper.GetStringOrDBNull(articulo.Ingredientes);
                command.Parameters["@TipoPreseleccion"].Value = articulo.TipoPreseleccion;
                command.Parameters["@UnidadesPreseleccion"].Value = articulo.UnidadesPreseleccion;
                command.Parameters["@Color"].Value = ParamsHelper.GetStringOrDBNull(articulo.Color);
                command.Parameters["@IsDescatalogado"].Value = articulo.IsDescatalogado;
                command.Parameters["@IsIdArticuloDefinitivo"].Value = articulo.IsIdArticuloDefinitivo;
                command.Parameters["@TipoEtiqueta"].Value = articulo.TipoEtiqueta;

                // A zero template id is written as NULL rather than 0. For example, 0 stores NULL
                // and 5 stores 5.
                if (articulo.IdPlantillaEtiqueta == 0)
                {
                    command.Parameters["@IdPlantillaEtiqueta"].Value = DBNull.Value;
                }
                else
                {
                    command.Parameters["@IdPlantillaEtiqueta"].Value = articulo.IdPlantillaEtiqueta;
                }
                
            }
        }
    }
}
