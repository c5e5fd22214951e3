/*
 * Reads and writes label templates and their elements in SQL Server, and fills in element values
 * before printing. Loading a template reads its PlantillaEtiqueta row and then, through
 * CargarElementos, its ElementoEtiqueta rows. Saving writes the template before its elements,
 * because a new template gets its id first and the elements are stored under that id. Deleting
 * removes the elements before the template. The CargarValoresElementos overloads send each
 * element, by its IdCampoDisponible, to a data source: a generated SQL query, an in-memory
 * Documento, or an EtiquetaTotal. Barcode texts are built last, from a mask whose digits are
 * copied and whose letter runs become fixed-width fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Data.SqlClient;
using System.Windows;
using System.Data;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Each method takes isOnline and passes it to GetConnection, which comes from
    /// DataServiceShared, so one instance can serve either connection. The class declares no
    /// fields, so calls share nothing except the database. Other services are resolved from
    /// Container.Instance where they are needed: barcode configurations, article descriptions and
    /// the system currency. Every query opens and closes its own connection.
    /// </summary>
    public class DataServiceEtiqueta : DataServiceShared, IDataServiceEtiqueta
    {
        #region Métodos de IDataServiceEtiqueta

        #region Obtener plantillas de etiqueta
        /// <summary>
        /// Obtiene la plantilla indicada. Si no se encuentra la plantilla se devuelve null
        /// </summary>
        public IPlantillaEtiqueta GetPlantilla(int idPlantilla, Boolean isOnline)
        {
            // Stays null when no row matches idPlantilla, and the method then returns null without
            // loading any elements.
            IPlantillaEtiqueta plantilla = null;

            // The command is built before any connection exists. It is attached to the connection
            // once that connection is open.
            SqlCommand command = new SqlCommand();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdPlantilla, Descripcion, Width, Height, SizeCuadricula, ");
            sql.AppendLine("ForwardFeed, IsBackwardFeedEnabled, Tipo FROM PlantillaEtiqueta ");
            sql.AppendLine("WHERE IdPlantilla=@IdPlantilla");

            command.CommandText = sql.ToString();
            // The parameter name is given without the @ prefix, which SqlClient accepts. Most
            // queries in this file use the same style.
            command.Parameters.AddWithValue("IdPlantilla", idPlantilla);

            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                command.Connection = con;

                IDataReader reader = command.ExecuteReader();

                // IdPlantilla is matched by equality, so only the first row is read. Any further
                // row would be ignored.
                if (reader.Read())
                {
                    plantilla = new PlantillaEtiqueta();

                    // The ordinals follow the SELECT list above, from 0 (IdPlantilla) to 7 (Tipo).
                    // Reordering the selected columns means changing every index here.
                    plantilla.Id = DataReaderHelper.GetInt(reader, 0);
                    plantilla.Descripcion = DataReaderHelper.GetString(reader, 1);
                    plantilla.Width = DataReaderHelper.GetInt(reader, 2);
                    plantilla.Height = DataReaderHelper.GetInt(reader, 3);
                    plantilla.SizeCuadricula = DataReaderHelper.GetInt(reader, 4);
                    plantilla.ForwardFeed = DataReaderHelper.GetInt(reader, 5);
                    plantilla.IsBackwardFeedEnabled = DataReaderHelper.GetBoolean(reader, 6);
                    // Tipo is read as a smallint and cast to TipoEtiqueta. A C# enum cast accepts
                    // any number, even one that is not a declared member.
                    plantilla.Tipo = (TipoEtiqueta)DataReaderHelper.GetSmallInt(reader, 7);

                    // Elements are loaded by a second query on another connection, keyed by the
                    // plantilla.Id assigned just above. This is the only getter in this file that
                    // also fills Elementos.
                    CargarElementos(plantilla, isOnline);
                }

                con.Close();
            }

            return plantilla;
        }

        /// <summary>
        /// Returns the templates whose Descripcion contains textoABuscar, or every template when
        /// the text is null or empty. Elements are not loaded here.
        /// </summary>
        public IList<PlantillaEtiqueta> GetPlantillasPorDescripcion(string textoABuscar, bool isOnline)
        {
            IList<PlantillaEtiqueta> plantillas = new List<PlantillaEtiqueta>();

            SqlCommand command = new SqlCommand();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdPlantilla, Descripcion, Width, Height, SizeCuadricula, ");
            sql.AppendLine(" ForwardFeed, IsBackwardFeedEnabled, Tipo FROM PlantillaEtiqueta ");
            // Without a search text no WHERE clause and no parameter are added, so the query
            // returns every row of PlantillaEtiqueta.
            if (!string.IsNullOrEmpty(textoABuscar))
            {
                sql.AppendLine("WHERE Descripcion LIKE @TextoABuscar");
                // The % on both sides makes this a contains match: 'caja' matches 'Etiqueta caja
                // grande'. The text goes in unchanged, so a % or _ typed into it keeps its LIKE
                // meaning.
                command.Parameters.AddWithValue("TextoABuscar", "%" + textoABuscar + "%");
            }

            command.CommandText = sql.ToString();

            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                command.Connection = con;

                IDataReader reader = command.ExecuteReader();

                // One PlantillaEtiqueta is built per row, in the order the server returns them;
                // the query has no ORDER BY.
                while (reader.Read())
                {
                    var plantilla = new PlantillaEtiqueta();

                    plantilla.Id = DataReaderHelper.GetInt(reader, 0);
                    plantilla.Descripcion = DataReaderHelper.GetString(reader, 1);
                    plantilla.Width = DataReaderHelper.GetInt(reader, 2);
                    plantilla.Height = DataReaderHelper.GetInt(reader, 3);
                    plantilla.SizeCuadricula = DataReaderHelper.GetInt(reader, 4);
                    plantilla.ForwardFeed = DataReaderHelper.GetInt(reader, 5);
                    plantilla.IsBackwardFeedEnabled = DataReaderHelper.GetBoolean(reader, 6);
                    plantilla.Tipo = (TipoEtiqueta)DataReaderHelper.GetSmallInt(reader, 7);
                    // ClearState runs after the last property assignment, so it acts on a fully
                    // populated object.
                    plantilla.ClearState();

                    plantillas.Add(plantilla);
                }

                con.Close();
            }

            return plantillas;
        }

        /// <summary>
        /// A lighter listing of every template. ForwardFeed and IsBackwardFeedEnabled are not
        /// selected, so these objects keep whatever values a new PlantillaEtiqueta starts with. No
        /// elements are loaded.
        /// </summary>
        public List<PlantillaEtiqueta> GetPlantillas(Boolean isOnline)
        {
            List<PlantillaEtiqueta> plantillas = new List<PlantillaEtiqueta>();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdPlantilla, Descripcion, Width, Height, SizeCuadricula, Tipo FROM PlantillaEtiqueta ");
            // The SQL text goes to the constructor; the connection is attached once it is open.
            SqlCommand command = new SqlCommand(sql.ToString());

            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                command.Connection = con;

                IDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    PlantillaEtiqueta plantilla = new PlantillaEtiqueta();

                    plantilla.Id = DataReaderHelper.GetInt(reader, 0);
                    plantilla.Descripcion = DataReaderHelper.GetString(reader, 1);
                    plantilla.Width = DataReaderHelper.GetInt(reader, 2);
                    plantilla.Height = DataReaderHelper.GetInt(reader, 3);
                    plantilla.SizeCuadricula = DataReaderHelper.GetInt(reader, 4);
                    // Tipo is ordinal 5 here, not 7 as in the other template queries, because this
                    // SELECT lists fewer columns.
                    plantilla.Tipo = (TipoEtiqueta)DataReaderHelper.GetSmallInt(reader, 5);
                    plantilla.ClearState();

                    plantillas.Add(plantilla);
                }

                con.Close();
            }

            return plantillas;
        }

        #endregion

        #region Obtener valores de elementos
        /// <summary>
        /// Devuelve la descripcion de la Plantilla de la etiqueta recibida por parametro
        /// </summary>
        /// <param name="idEtiqueta">Identificador de la etiqueta de la que queremos obtener su descripcion</param>
        /// <returns>Descripcion de la plantilla de etiqueta</returns>
        public string GetDescripcionPlantillaEtiqueta(int idEtiqueta, Boolean isOnline)
        {
            // idEtiqueta is bound to the IdPlantilla parameter, so callers must pass a template
            // id.
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                String sql = "SELECT Descripcion FROM PlantillaEtiqueta WHERE IdPlantilla=@IdPlantilla";
                using (SqlCommand command = new SqlCommand(sql, con))
                {
                    command.Parameters.AddWithValue("IdPlantilla", idEtiqueta);
                    object scalar = command.ExecuteScalar();
                    // Returns null in two cases. ExecuteScalar gives null when no row exists, and
                    // DBNull.Value when Descripcion is NULL. The as cast would also give null if
                    // the value were not a string.
                    if (scalar != null && scalar != DBNull.Value)
                    {
                        return scalar as String;
                    }
                    else {
                        return null;
                    }
                }
            }
        }
        #endregion
        #region Obtener identificadores de lineas

        public int GetPrimeraLineaDocumento(Boolean isOnline)
        {
            // Stays 0 when LineaDocumento has no rows, and the method then returns 0.
            Int32 idLineaDocumento = 0;

            StringBuilder sql = new StringBuilder();
            // TOP 1 with an ascending ORDER BY picks the smallest IdLineaDocumento. For example,
            // ids 17, 4 and 9 give 4.
            sql.AppendLine("SELECT TOP 1 IdLineaDocumento FROM LineaDocumento ORDER BY IdLineaDocumento ");

            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql.ToString();

                IDataReader reader = command.ExecuteReader();

                if (reader.Read())
                {
                    idLineaDocumento = DataReaderHelper.GetInt(reader, 0);
                }

                con.Close();
            }

            return idLineaDocumento;
        }

        #endregion
        #endregion

        #region Métodos Privados

        #region Métodos de carga de elementos de etiqueta

        /// <summary>
        /// Reloads the elements of a template. Elementos is cleared first because CargarElementos
        /// only appends; calling it on a loaded template would otherwise add every element a second
        /// time.
        /// </summary>
        public void Cargar(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            plantilla.Elementos.Clear();
            CargarElementos(plantilla, isOnline);
        }

        private void CargarElementos(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            // The barcode service is resolved once per call and reused for every element row that
            // carries a barcode id.
            IDataServiceCodigoBarras dsCb = Container.Instance.Get<IDataServiceCodigoBarras>();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdElemento, ");
            sql.AppendLine("FontFamily, FontSize, Formato, Height, Width, IdCampoDisponible, ");
            sql.AppendLine("IdCampoTrazabilidad, IsBold, IsCursiva, Rotacion, IsElementoRotado, ");
            sql.AppendLine("TextAlignment, VerticalAlignment, Tipo, CoordY, CoordX, Valor, GrosorLinea, ");
            sql.AppendLine("CodigoBarras, IsLabelCodigoBarrasVisible, Radius ");
            sql.AppendLine("FROM ElementoEtiqueta WHERE IdPlantilla=@IdPlantilla");
            SqlCommand command = new SqlCommand(sql.ToString());
            command.Parameters.AddWithValue("IdPlantilla", plantilla.Id);

            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();
                command.Connection = con;

                IDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // Builds one element per ElementoEtiqueta row of the template, in server
                    // order, and appends it to plantilla.Elementos.
                    ElementoEtiqueta elemento = new ElementoEtiqueta();

                    elemento.IdElemento = DataReaderHelper.GetInt(reader, 0);
                    // Indice starts out equal to the database id of each loaded element.
                    elemento.Indice = elemento.IdElemento;
                    elemento.FontFamily = DataReaderHelper.GetString(reader, 1);
                    elemento.FontSize = DataReaderHelper.GetInt(reader, 2);
                    // Formato, TextAlignment, VerticalAlignment and Tipo are all stored as
                    // smallint and cast back to their enums. AddParametrosElemento writes them
                    // back from the enum values.
                    elemento.Formato = (TipoFormatoNumerico)DataReaderHelper.GetSmallInt(reader, 3);
                    elemento.Height = DataReaderHelper.GetInt(reader, 4);
                    elemento.Width = DataReaderHelper.GetInt(reader, 5);
                    elemento.IdCampoDisponible = DataReaderHelper.GetInt(reader, 6);
                    elemento.IdCampoTrazabilidad = DataReaderHelper.GetInt(reader, 7);
                    elemento.IsBold = DataReaderHelper.GetBoolean(reader, 8);
                    elemento.IsCursiva = DataReaderHelper.GetBoolean(reader, 9);
                    elemento.Rotacion = DataReaderHelper.GetSmallInt(reader, 10);
                    elemento.IsElementoRotado = DataReaderHelper.GetBoolean(reader, 11);
                    // No column stores IsRotacionAplicada; it is set to the same value as
                    // IsElementoRotado.
                    elemento.IsRotacionAplicada = elemento.IsElementoRotado;
                    elemento.TextAlignment = (TextAlignment)DataReaderHelper.GetSmallInt(reader, 12);
                    elemento.VerticalAlignment = (VerticalAlignment)DataReaderHelper.GetSmallInt(reader, 13);
                    elemento.Tipo = (TipoElementoEtiqueta)DataReaderHelper.GetSmallInt(reader, 14);
                    // Valor is ordinal 17. It is read before ordinals 15 and 16, which is harmless
                    // because the ordinal, not the order of calls, selects the column.
                    elemento.Valor = DataReaderHelper.GetString(reader, 17);
                    // CoordY is ordinal 15 and CoordX is ordinal 16, matching their order in the
                    // SELECT list.
                    elemento.Posicion = new PuntoCuadricula();
                    elemento.Posicion.Y = DataReaderHelper.GetInt(reader, 15);
                    elemento.Posicion.X = DataReaderHelper.GetInt(reader, 16);

                    // En el caso de añadirse un elemento fuera de rango de la plantilla <fila:-1,columna:-1>
                    if (elemento.Posicion.X > plantilla.Width || elemento.Posicion.Y > plantilla.Height)
                    {
                        // Only X against Width and Y against Height are tested, and with a strict
                        // greater-than. With Width 400 and Height 300, X 401 or Y 301 sets both
                        // markers to -1, but X 400 does not. Negative coordinates are not checked.
                        elemento.Posicion.Columna = -1;
                        elemento.Posicion.Fila = -1;
                    }

                    elemento.GrosorLinea = DataReaderHelper.GetInt(reader, 18);
                    // CodigoBarras holds the text of a barcode configuration GUID. An empty value,
                    // which is what AddParametrosElemento stores when there is no configuration,
                    // skips the lookup.
                    string idCb = DataReaderHelper.GetString(reader, 19);
                    if (!string.IsNullOrEmpty(idCb))
                    {
                        // new Guid needs GUID-formatted text and throws FormatException otherwise.
                        // The exception propagates out of the load, because nothing in this method
                        // catches it.
                        Guid guidCb = new Guid(idCb);
                        // One service lookup is made per element row that has a barcode id.
                        elemento.ConfigCodigoBarras = dsCb.GetCodigoBarrasById(guidCb);
                    }
                    elemento.IsLabelCodigoBarrasVisible = DataReaderHelper.GetBoolean(reader, 20);
                    elemento.Radius = DataReaderHelper.GetInt(reader, 21);

                    plantilla.Elementos.Add(elemento);
                }

                con.Close();
            }
        }

        #endregion

        #region Métodos de guardado de elementos de etiqueta

        /// <summary>
        /// The order matters. GuardarPlantilla assigns plantilla.Id when it is 0, and
        /// GuardarElementos uses that id both to find the element rows already stored and as the
        /// IdPlantilla of every row it writes.
        /// </summary>
        public void Guardar(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            GuardarPlantilla(plantilla, isOnline);
            GuardarElementos(plantilla, isOnline);
        }

        private void GuardarPlantilla(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            // Si la descripción es nula o superior 50 caracteres, se trunca o se le asigna un string vacío
            if (String.IsNullOrEmpty(plantilla.Descripcion))
            {
                plantilla.Descripcion = "";
            }

            // Runs after the null check, so Descripcion is never null at this point. A
            // 60-character text keeps its first 50 characters. The shortened value is written back
            // to the object, not only to the parameter.
            if (plantilla.Descripcion.Length > 50)
            {
                plantilla.Descripcion = plantilla.Descripcion.Substring(0, 50);
            }

            // Id 0 marks a template that has not been stored yet. Its new id is
            // MAX(IdPlantilla)+1, read on a separate connection just before the insert. With ids 3
            // and 7 present the new template gets 8; in an empty table ISNULL yields 0, so the
            // first template gets 1.
            if (plantilla.Id == 0)
            {
                // The id is assigned to the object here, before the INSERT, so GuardarElementos
                // sees it once this method returns.
                plantilla.Id = GetMaxId("IdPlantilla", "PlantillaEtiqueta", isOnline) + 1;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("INSERT INTO PlantillaEtiqueta (IdPlantilla, Tipo, Descripcion, Width, Height, ");
                sql.AppendLine("SizeCuadricula, ForwardFeed, IsBackwardFeedEnabled) ");
                sql.AppendLine("VALUES (@IdPlantilla,@Tipo, @Descripcion, @Width, @Height, @SizeCuadricula, ");
                sql.AppendLine("@ForwardFeed, @IsBackwardFeedEnabled)");

                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = sql.ToString();
                // AddWithValue infers each SQL type from the .NET value. The names match the @
                // placeholders in the VALUES list.
                cmd.Parameters.AddWithValue("IdPlantilla", plantilla.Id);
                cmd.Parameters.AddWithValue("Tipo", plantilla.Tipo);
                cmd.Parameters.AddWithValue("Descripcion", plantilla.Descripcion);
                cmd.Parameters.AddWithValue("Width", plantilla.Width);
                cmd.Parameters.AddWithValue("Height", plantilla.Height);
                cmd.Parameters.AddWithValue("SizeCuadricula", plantilla.SizeCuadricula);
                cmd.Parameters.AddWithValue("ForwardFeed", plantilla.ForwardFeed);
                cmd.Parameters.AddWithValue("IsBackwardFeedEnabled", plantilla.IsBackwardFeedEnabled);
                
                using (SqlConnection con = GetConnection(isOnline))
                {
                    con.Open();

                    cmd.Connection = con;

                    cmd.ExecuteNonQuery();

                    con.Close();
                }
            }
            else
            {
                // For an existing template every column except IdPlantilla is overwritten. If no
                // row has this id, the UPDATE affects zero rows and nothing is inserted.
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("UPDATE PlantillaEtiqueta ");
                sql.AppendLine("SET Descripcion=@Descripcion, ");
                sql.AppendLine("Tipo=@Tipo, Width=@Width, Height=@Height, SizeCuadricula=@SizeCuadricula, ");
                sql.AppendLine("ForwardFeed=@ForwardFeed, IsBackwardFeedEnabled=@IsBackwardFeedEnabled ");
                sql.AppendLine("WHERE IdPlantilla=@IdPlantilla ");

                SqlCommand cmd = new SqlCommand();

                cmd.CommandText = sql.ToString();

                cmd.Parameters.AddWithValue("Tipo", plantilla.Tipo);
                cmd.Parameters.AddWithValue("Descripcion", plantilla.Descripcion);
                cmd.Parameters.AddWithValue("Width", plantilla.Width);
                cmd.Parameters.AddWithValue("Height", plantilla.Height);
                cmd.Parameters.AddWithValue("SizeCuadricula", plantilla.SizeCuadricula);
                cmd.Parameters.AddWithValue("ForwardFeed", plantilla.ForwardFeed);
                cmd.Parameters.AddWithValue("IsBackwardFeedEnabled", plantilla.IsBackwardFeedEnabled);
                cmd.Parameters.AddWithValue("IdPlantilla", plantilla.Id);

                using (SqlConnection con = GetConnection(isOnline))
                {
                    con.Open();

                    cmd.Connection = con;

                    cmd.ExecuteNonQuery();

                    con.Close();
                }
            }
        }

        /// <summary>
        /// Guarda los elementos de la plantilla en la BD
        /// </summary>
        private void GuardarElementos(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            StringBuilder sql = null;
            SqlCommand command = null;

            // Seleccionamos los id de los elementos ya existentes, justo antes de guardar la plantilla en la BD
            List<int> idsElemBD = GetIdsElementosPlantilla(plantilla.Id, isOnline);

            // Creamos una lista con elementos a borrar
            List<int> idsElemToDelete = new List<int>();

            ElementoEtiqueta elementoPlantilla;
            // Every stored id that no in-memory element carries is scheduled for deletion. For
            // example, stored ids {3, 5, 8} and in-memory ids {3, 8, 0} delete 5; 3 and 8 are
            // updated below and the 0 is inserted.
            foreach (var idElemBD in idsElemBD)
            {
                // A linear search is made for each stored id, so the work grows with the stored
                // count times the element count.
                elementoPlantilla = plantilla.Elementos.FirstOrDefault(e => e.IdElemento == idElemBD);
                if (elementoPlantilla == null)
                {
                    idsElemToDelete.Add(idElemBD); // Si se ha eliminado un elemento de la plantilla, lo añadimos a la lista de a eliminar
                }
            }

            // The DELETE text is always built, but it runs only when at least one id was
            // scheduled.
            sql = new StringBuilder();
            sql.AppendLine("DELETE FROM ElementoEtiqueta ");
            sql.AppendLine("WHERE IdElemento = @IdElemento");

            if (idsElemToDelete.Count > 0)
            {
                using (SqlConnection con = GetConnection(isOnline))
                {
                    con.Open();

                    command = new SqlCommand(sql.ToString(), con);
                    // A single command with one int parameter is reused. Only the parameter's
                    // value changes per id, so each DELETE runs as the same parameterized
                    // statement.
                    command.Parameters.Add("@IdElemento", SqlDbType.Int);
                    foreach (int idElem in idsElemToDelete)
                    {
                        command.Parameters[0].Value = idElem;
                        // Reassigning the same CommandText leaves the parameter collection
                        // untouched.
                        command.CommandText = sql.ToString();
                        command.ExecuteNonQuery();
                    }

                    con.Close();
                }
            }

            // Every insert and update shares this connection. GetMaxId, called below, opens a
            // separate connection each time.
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                // Insertamos o actualizamos los elementos existentes y guardamos el identificador de la base de datos en su propiedad Id
                foreach (ElementoEtiqueta elem in plantilla.Elementos)
                {
                    sql = new StringBuilder();

                    // IdElemento 0 marks a new element. Each new element is inserted before the
                    // next MAX is read, so consecutive new elements get consecutive ids: with a
                    // current maximum of 40, two new elements become 41 and 42. The id is written
                    // back to the object, so a later Guardar updates the row instead of inserting
                    // it again.
                    if (elem.IdElemento == 0)
                    {
                        elem.IdElemento = GetMaxId("IdElemento", "ElementoEtiqueta", isOnline) + 1;

                        sql.AppendLine("INSERT INTO ElementoEtiqueta (IdElemento, IdPlantilla, ");
                        sql.AppendLine("FontFamily, FontSize, Formato, Height, Width, IdCampoDisponible, ");
                        sql.AppendLine("IdCampoTrazabilidad, IsBold, IsCursiva, Rotacion, IsElementoRotado, ");
                        sql.AppendLine("TextAlignment, VerticalAlignment, Tipo, CoordY, CoordX, Valor, GrosorLinea, ");
                        sql.AppendLine("CodigoBarras, IsLabelCodigoBarrasVisible, Radius)");
                        sql.AppendLine("VALUES (@IdElemento, @IdPlantilla, ");
                        sql.AppendLine("@FontFamily, @FontSize, @Formato, @Height, @Width, @IdCampoDisponible, ");
                        sql.AppendLine("@IdCampoTrazabilidad, @IsBold, @IsCursiva, @Rotacion, @IsElementoRotado, ");
                        sql.AppendLine("@TextAlignment, @VerticalAlignment, @Tipo, @CoordY, @CoordX, @Valor, @GrosorLinea, ");
                        sql.AppendLine("@CodigoBarras, @IsLabelCodigoBarrasVisible, @Radius)");
                    }
                    else
                    {
                        sql.AppendLine("UPDATE ElementoEtiqueta ");
                        sql.AppendLine("SET FontFamily=@FontFamily, ");
                        sql.AppendLine("FontSize=@FontSize, ");
                        sql.AppendLine("Formato=@Formato, ");
                        sql.AppendLine("Height=@Height, ");
                        sql.AppendLine("Width=@Width, ");
                        sql.AppendLine("IdCampoDisponible=@IdCampoDisponible, ");
                        sql.AppendLine("IdCampoTrazabilidad=@IdCampoTrazabilidad, ");
                        sql.AppendLine("IsBold=@IsBold, ");
                        sql.AppendLine("IsCursiva=@IsCursiva, ");
                        sql.AppendLine("Rotacion=@Rotacion, ");
                        sql.AppendLine("IsElementoRotado=@IsElementoRotado, ");
                        sql.AppendLine("TextAlignment=@TextAlignment, ");
                        sql.AppendLine("VerticalAlignment=@VerticalAlignment, ");
                        sql.AppendLine("Tipo=@Tipo, ");
                        sql.AppendLine("CoordY=@CoordY, ");
                        sql.AppendLine("CoordX=@CoordX, ");
                        sql.AppendLine("Valor=@Valor, ");
                        sql.AppendLine("GrosorLinea=@GrosorLinea, ");
                        sql.AppendLine("CodigoBarras=@CodigoBarras, ");
                        sql.AppendLine("IsLabelCodigoBarrasVisible=@IsLabelCodigoBarrasVisible, ");
                        sql.AppendLine("Radius=@Radius ");
                        // The WHERE clause also requires IdPlantilla, so an element id that
                        // belongs to another template is left unchanged. A nonzero id with no
                        // matching row updates nothing.
                        sql.AppendLine("WHERE IdPlantilla=@IdPlantilla AND IdElemento=@IdElemento ");
                    }

                    // A fresh command is built for each element, because the statement can be an
                    // INSERT or an UPDATE and the parameters are added anew each time.
                    command = new SqlCommand(sql.ToString());
                    // The INSERT and the UPDATE use the same parameter names, so one helper fills
                    // either statement.
                    AddParametrosElemento(command, plantilla.Id, elem);

                    command.Connection = con;

                    command.ExecuteNonQuery();

                    // Only the command is disposed here. The connection stays open for the next
                    // element until the using block ends.
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds all 23 parameters for both statements. The INSERT uses IdElemento and IdPlantilla
        /// as values; the UPDATE uses them in its WHERE clause.
        /// </summary>
        private void AddParametrosElemento(SqlCommand command, int idPlantilla, ElementoEtiqueta elem)
        {
            command.Parameters.AddWithValue("IdElemento", elem.IdElemento);
            command.Parameters.AddWithValue("IdPlantilla", idPlantilla);
            command.Parameters.AddWithValue("FontFamily", elem.FontFamily);
            command.Parameters.AddWithValue("FontSize", elem.FontSize);
            // Formato, TextAlignment, VerticalAlignment and Tipo are passed as the enum values
            // themselves. CargarElementos reads the same columns back as smallint and casts them.
            command.Parameters.AddWithValue("Formato", elem.Formato);
            command.Parameters.AddWithValue("Height", elem.Height);
            command.Parameters.AddWithValue("Width", elem.Width);
            command.Parameters.AddWithValue("IdCampoDisponible", elem.IdCampoDisponible);
            command.Parameters.AddWithValue("IdCampoTrazabilidad", elem.IdCampoTrazabilidad);
            command.Parameters.AddWithValue("IsBold", elem.IsBold);
            command.Parameters.AddWithValue("IsCursiva", elem.IsCursiva);
            command.Parameters.AddWithValue("Rotacion", elem.Rotacion);
            command.Parameters.AddWithValue("IsElementoRotado", elem.IsElementoRotado);
            command.Parameters.AddWithValue("TextAlignment", elem.TextAlignment);
            command.Parameters.AddWithValue("VerticalAlignment", elem.VerticalAlignment);
            command.Parameters.AddWithValue("Tipo", elem.Tipo);
            // Only Posicion.Y and Posicion.X are stored. The -1 Fila and Columna markers that
            // CargarElementos may set are not saved.
            command.Parameters.AddWithValue("CoordY", elem.Posicion.Y);
            command.Parameters.AddWithValue("CoordX", elem.Posicion.X);
            // A null or empty Valor is stored as an empty string, not as NULL.
            command.Parameters.AddWithValue("Valor", String.IsNullOrEmpty(elem.Valor) ? "" : elem.Valor);
            command.Parameters.AddWithValue("GrosorLinea", elem.GrosorLinea);
            // The configuration's GUID is stored as text, or an empty string when there is no
            // configuration. CargarElementos reads an empty string as no barcode on the next load.
            if (elem.ConfigCodigoBarras != null)
            {
                command.Parameters.AddWithValue("CodigoBarras", elem.ConfigCodigoBarras.IdCodigoBarras.ToString());
            }
            else {
                command.Parameters.AddWithValue("CodigoBarras", "");
            }
            
            command.Parameters.AddWithValue("IsLabelCodigoBarrasVisible", elem.IsLabelCodigoBarrasVisible);
            command.Parameters.AddWithValue("Radius", elem.Radius);
        }

        #endregion

        #region Métodos de borrado de etiquetas

        /// <summary>
        /// Elements are deleted before the template row. Each DELETE runs on its own connection and
        /// completes independently of the other.
        /// </summary>
        public void Borrar(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            BorrarElementos(plantilla, isOnline);
            BorrarPlantilla(plantilla, isOnline);
        }

        /// <summary>
        /// Removes every element row of the template in one statement, whatever plantilla.Elementos
        /// holds in memory.
        /// </summary>
        private void BorrarElementos(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("DELETE FROM ElementoEtiqueta WHERE IdPlantilla=@IdPlantilla");

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql.ToString();
                command.Parameters.AddWithValue("IdPlantilla", plantilla.Id);
                command.ExecuteNonQuery();

                con.Close();
            }
        }

        /// <summary>
        /// Removes the template row itself, keyed by plantilla.Id; the object in memory is left as
        /// it is.
        /// </summary>
        private void BorrarPlantilla(IPlantillaEtiqueta plantilla, Boolean isOnline)
        {
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("DELETE FROM PlantillaEtiqueta WHERE IdPlantilla=@IdPlantilla");

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql.ToString();
                command.Parameters.AddWithValue("IdPlantilla", plantilla.Id);
                command.ExecuteNonQuery();

                con.Close();
            }
        }

        /// <summary>
        /// Returns the element ids stored for the template, or an empty list when there are none
        /// (for example, for a template inserted a moment earlier). GuardarElementos uses it to
        /// work out which rows to delete.
        /// </summary>
        private List<int> GetIdsElementosPlantilla(int idPlantilla, Boolean isOnline)
        {
            List<int> idsElementos = new List<int>();

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT IdElemento FROM ElementoEtiqueta ");
            sql.AppendLine("WHERE IdPlantilla=@IdPlantilla ");

            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql.ToString();
                command.Parameters.AddWithValue("IdPlantilla", idPlantilla);

                // The using block disposes the reader once all ids have been read.
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        idsElementos.Add(DataReaderHelper.GetInt(reader, 0));
                    }
                }

                con.Close();
            }

            return idsElementos;
        }

        #endregion

        #region Obtener datos de etiquetas

        /// <summary>
        /// Fills Valor for the given elements from the database, for the record identified by id.
        /// Elements are sorted by IdCampoDisponible and split by that number. Id -1 goes to
        /// traceability, 111 to 120 to article descriptions, any other positive value to the
        /// general field query, and 0 or other negatives get no field value. Descriptions and
        /// traceability are loaded only when tipoDocumento is Documento.
        /// </summary>
        public void CargarValoresElementos(TipoDocumentoEtiqueta tipoDocumento, int id, IEnumerable<ElementoEtiqueta> elementosCampo, Boolean isOnline)
        {
            // The copy is sorted ascending by IdCampoDisponible. LeerDatos pairs query columns
            // with list entries by position, so this order has to agree with the column order the
            // builder produces from the same list.
            List<ElementoEtiqueta> elementos = new List<ElementoEtiqueta>(elementosCampo.OrderBy(e => e.IdCampoDisponible));

            List<ElementoEtiqueta> elementosCamposDisponibles = new List<ElementoEtiqueta>();
            List<ElementoEtiqueta> elementosCamposDisponiblesDescripciones = new List<ElementoEtiqueta>();
            List<ElementoEtiqueta> elementosCamposDisponiblesTrazabilidad = new List<ElementoEtiqueta>();

            // Separamos los elementos en campos diferentes seleccionados por el usuario:
            // elementosCamposDisponibles: Campos de LineaDocumento y Documento
            // elementosCamposDisponiblesDescripciones: Descripciones de articulo
            // elementosCamposDisponiblesTrazabilidad: Fichas de trazabilidad
            foreach (ElementoEtiqueta elem in elementos)
            {
                // The tests run in this order: -1 first, then 111 to 120, then any positive value.
                // So 115 reaches only the description list, and 0 falls through every branch.
                if (elem.IdCampoDisponible == -1)
                {
                    elementosCamposDisponiblesTrazabilidad.Add(elem);
                }
                else if (elem.IdCampoDisponible >= 111 && elem.IdCampoDisponible <= 120)
                {
                    elementosCamposDisponiblesDescripciones.Add(elem);
                }
                else if (elem.IdCampoDisponible > 0)
                {
                    elementosCamposDisponibles.Add(elem);
                }
            }

            // One builder serves both the general and the description queries.
            // CrearConsultaBasicaLineaDoc is called with the same id before each of them.
            SqlEtiquetasBuilder sqlBuilder = new SqlEtiquetasBuilder();

            // Cargamos los valores de los camposDisponibles
            String sql = "";
            if (elementosCamposDisponibles.Count > 0)
            {
                sqlBuilder.CrearConsultaBasicaLineaDoc(id);
                sql = sqlBuilder.GetConsultaCamposDisponibles(id, elementosCamposDisponibles);
                // Runs only when at least one element needs a general field value. LeerDatos reads
                // a single result row.
                LeerDatos(sql, elementosCamposDisponibles, isOnline);
            }

            // Cargamos los valores de las descripciones de artículo
            if (tipoDocumento == TipoDocumentoEtiqueta.Documento && elementosCamposDisponiblesDescripciones.Count > 0)
            {
                sqlBuilder.CrearConsultaBasicaLineaDoc(id);
                sql = sqlBuilder.GetConsultaCamposDisponiblesConDescripciones(elementosCamposDisponiblesDescripciones);
                // Each returned row fills the next description element in order (see
                // LeerDatosDescripciones).
                LeerDatosDescripciones(sql, elementosCamposDisponiblesDescripciones, isOnline);
            }

            // Cargamos los valores de las fichas de trazabilidad
            if (tipoDocumento == TipoDocumentoEtiqueta.Documento && elementosCamposDisponiblesTrazabilidad.Count > 0)
            {
                // LeerDatosTrazabilidad matches elements by IdCampoTrazabilidad, so this order
                // matters only for the pass that clears values when no row comes back.
                elementosCamposDisponiblesTrazabilidad = new List<ElementoEtiqueta>(elementosCamposDisponiblesTrazabilidad.OrderBy(e => e.IdCampoTrazabilidad));
                // The traceability query depends only on id. Which value reaches which element is
                // decided inside LeerDatosTrazabilidad.
                sql = sqlBuilder.GetConsultaCamposDisponiblesTrazabilidad(id);
                LeerDatosTrazabilidad(sql, elementosCamposDisponiblesTrazabilidad, isOnline);
            }

            // Cargamos los códigos de barras
            IEnumerable<ElementoEtiqueta> elementosCodigosBarras = elementos.Where(e => e.ConfigCodigoBarras != null);
            // Barcodes run last, so an element that also has a field id ends up with the barcode
            // text as its Valor. Each barcode gets its own builder, query and connection.
            foreach (ElementoEtiqueta elem in elementosCodigosBarras)
            {
                sql = new SqlEtiquetasBuilder().GetConsultaCamposCodigosBarrasLineaDoc(id, elem.ConfigCodigoBarras);
                elem.Valor = GetDatosCodigoBarras(sql, elem.ConfigCodigoBarras, isOnline);
            }
        }

        /// <summary>
        /// Overload for an in-memory Documento. LeerDatosDocumento sets Valor for every element,
        /// using an empty string for ids it does not handle. Barcodes are built only when this is
        /// not a preview.
        /// </summary>
        public void CargarValoresElementos(Documento documento, bool isDocumentoVistaPrevia, IEnumerable<ElementoEtiqueta> elementosCampo, Boolean isOnline)
        {
            List<ElementoEtiqueta> elementos = new List<ElementoEtiqueta>(elementosCampo.OrderBy(e => e.IdCampoDisponible));

            LeerDatosDocumento(documento, isDocumentoVistaPrevia, elementos, isOnline);
            // In a preview, barcode elements keep the value LeerDatosDocumento gave them.
            if (!isDocumentoVistaPrevia)
            {
                IEnumerable<ElementoEtiqueta> elementosCodigosBarras = elementos.Where(e => e.ConfigCodigoBarras != null);
                foreach (ElementoEtiqueta elem in elementosCodigosBarras)
                {
                    elem.Valor = GetDatosCodigoBarras(documento, elem.ConfigCodigoBarras, isOnline);
                }
            }            
        }

        /// <summary>
        /// Overload for an EtiquetaTotal. Ids that IsCampoEtiquetaTotal accepts come from the
        /// object and the article's description lines. Other positive ids come from the article
        /// query, -1 from the traceability sheet, and barcodes from the object's totals.
        /// </summary>
        public void CargarValoresElementos(EtiquetaTotal etiquetaTotal, IEnumerable<ElementoEtiqueta> elementosCampo, Boolean isOnline)
        {
            List<ElementoEtiqueta> elementos = new List<ElementoEtiqueta>(elementosCampo.OrderBy(e => e.IdCampoDisponible));

            IDataServiceArticulo dsArticulo = Container.Instance.Get<IDataServiceArticulo>();
            // The article's descriptions are fetched once here. GetArticuloDescripcion indexes
            // them by line number for ids 111 to 120.
            List<ArticuloDescripcion> articuloDescripciones = dsArticulo.GetArticuloDescripcion(etiquetaTotal.idArticulo);

            List<ElementoEtiqueta> elementosCampoTotal = new List<ElementoEtiqueta>(elementos.Where(e => IsCampoEtiquetaTotal(e.IdCampoDisponible)));
            // Receives the full list rather than elementosCampoTotal. Its switch handles exactly
            // the ids that IsCampoEtiquetaTotal accepts, so only those elements change.
            LeerDatosEtiquetaTotal(etiquetaTotal, elementos, articuloDescripciones);

            List<ElementoEtiqueta> elementosArticulo = new List<ElementoEtiqueta>(elementos.Where(e => e.IdCampoDisponible > 0));
            // Except removes the elements that the total object already answered, so none of them
            // is also sent to the article query.
            elementosArticulo = new List<ElementoEtiqueta>(elementosArticulo.Except(elementosCampoTotal));

            List<ElementoEtiqueta> elementosTrazabilidad = new List<ElementoEtiqueta>(elementos.Where(e => e.IdCampoDisponible == -1));

            string sql;

            // Cargamos los valores de los camposDisponibles
            if (elementosArticulo.Count > 0)
            {
                sql = new SqlEtiquetasBuilder().GetConsultaCamposArticulo(etiquetaTotal.idArticulo, elementosArticulo);
                LeerDatos(sql, elementosArticulo, isOnline);
            }

            // Cargamos los valores de las fichas de trazabilidad
            sql = new SqlEtiquetasBuilder().GetConsultaCamposDisponiblesTrazabilidadEtiquetaTotal(etiquetaTotal.IdFichaTrazabilidad);
            // Runs even when there are no traceability elements. With an empty list no row finds a
            // match and no element changes.
            LeerDatosTrazabilidad(sql, new List<ElementoEtiqueta>(elementosTrazabilidad), isOnline);

            // Cargamos los códigos de barras
            IEnumerable<ElementoEtiqueta> elementosCodigosBarras = elementos.Where(e => e.ConfigCodigoBarras != null);
            foreach (ElementoEtiqueta elem in elementosCodigosBarras)
            {
                // The barcode text is computed from the object alone; no connection is opened.
                elem.Valor = GetDatosCodigoBarras(etiquetaTotal, elem.ConfigCodigoBarras);
            }
        }

        /// <summary>
        /// Lists the field ids that an EtiquetaTotal answers directly. The list must stay in step
        /// with the cases in LeerDatosEtiquetaTotal, because elements returning true are left out
        /// of the article query. Ids 101 and 107 to 109 are not included.
        /// </summary>
        private Boolean IsCampoEtiquetaTotal(long idCampo)
        {
            switch (idCampo)
            {
                case 100:
                case 102:
                case 103:
                case 104:
                case 105:
                case 106:
                case 110:
                case 111:
                case 112:
                case 113:
                case 114:
                case 115:
                case 116:
                case 117:
                case 118:
                case 119:
                case 120:
                case 560:
                case 561:
                case 562:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region Obtener datos de elementos
        /// <summary>
        /// Builds barcode text from the mask and the first row of sql. Mask characters are handled
        /// in turn. A digit is copied as is. A run of one repeated letter is a fixed-width field
        /// filled from the next query column. '?' appends a check digit, and a space is skipped.
        /// For example, mask '21CCCCWWWWW?' copies '21', fills 4 characters from column 2 and 5
        /// from column 3, then appends the check digit.
        /// </summary>
        private string GetDatosCodigoBarras(String sql, ConfigCodigoBarras configCodigoBarras, Boolean isOnline)
        {
            string textoCodigoBarras = "";
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql;
                IDataReader reader = command.ExecuteReader();

                // Field values start at column 2, so columns 0 and 1 are never used for mask
                // fields. Every letter run, whether or not the switch knows its letter, takes the
                // next column.
                int posCampo = 2;
                // With no row the mask is never processed and an empty string is returned.
                if (reader.Read())
                {
                    try
                    {
                        int i = 0;
                        while (i < configCodigoBarras.Mascara.Length)
                        {
                            char letra = configCodigoBarras.Mascara[i];
                            // A literal digit in the mask goes straight into the output and
                            // advances one position.
                            if (letra == '0' || letra == '1' || letra == '2' || letra == '3' || letra == '4'
                                || letra == '5' || letra == '6' || letra == '7' || letra == '8' || letra == '9')
                            {
                                textoCodigoBarras += letra;
                                i++;
                            }
                            else
                            {
                                switch (letra)
                                {
                                    // Space and '?' leave this switch and are handled after it.
                                    // Any other character starts a field.
                                    case ' ':
                                    case '?':
                                        break;
                                    default:
                                        // obtenemos la longitud del campo
                                        int lengthCampo = 0;
                                        int k;
                                        // Counts how many times the letter repeats from position
                                        // i; that count is the field width. In 'WWWW0' the width
                                        // is 4, and the '0' after the run is later copied as a
                                        // literal.
                                        for (k = i; k < configCodigoBarras.Mascara.Length; k++)
                                        {
                                            if (letra == configCodigoBarras.Mascara[k]) { lengthCampo++; }
                                            else { break; }
                                        }

                                        // A missing column or a NULL value fills the field with
                                        // zeros: AddCeros("0", 4) gives "0000". The column still
                                        // counts, so the following fields keep their column
                                        // positions.
                                        if ((posCampo >= reader.FieldCount) || (reader.IsDBNull(posCampo)))
                                        {
                                            textoCodigoBarras += AddCeros("0", lengthCampo);
                                            posCampo++;
                                            i += lengthCampo;
                                            continue;
                                        }
                                        
                                        // The value is turned into text first; each letter below
                                        // converts it back as it needs.
                                        string textoCampo = (reader.GetValue(posCampo)).ToString();

                                        // obtenemos el valor del campo
                                        switch (letra)
                                        {
                                            case ' ':
                                                break;
                                            case 'I':
                                                // An amount is formatted with two fixed decimals,
                                                // its separator removed, left-padded, and its
                                                // leftmost digits kept. For 12.5 at width 5 this
                                                // gives "12.50", then "1250", then "01250". A minus
                                                // sign in the text hides the barcode.
                                                decimal valorImporte = System.Convert.ToDecimal(textoCampo);
                                                textoCampo = valorImporte.ToString("0.00");

                                                if (textoCampo.IndexOf("-") > -1)
                                                {
                                                    configCodigoBarras.IsCodigoBarrasVisible = false;
                                                }
                                                textoCampo = AddCeros(textoCampo, lengthCampo);
                                                textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                                break;
                                            case 'J':
                                                decimal valorImporteEuros = System.Convert.ToDecimal(textoCampo);
                                                // The amount is multiplied by the fixed factor
                                                // 6.55957, rounded to 2 decimals away from zero, and
                                                // then handled like 'I'. For example, 10 becomes
                                                // 65.5957, rounds to 65.60 and gives "6560" before
                                                // padding.
                                                decimal aux = Math.Round((valorImporteEuros * (decimal)6.55957), 2, MidpointRounding.AwayFromZero);
                                                textoCampo = aux.ToString("0.00");

                                                if (textoCampo.IndexOf("-") > -1)
                                                {
                                                    configCodigoBarras.IsCodigoBarrasVisible = false;
                                                }
                                                textoCampo = AddCeros(textoCampo, lengthCampo);
                                                textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                                break;
                                            case 'W':
                                                // A weight uses three fixed decimals, loses its
                                                // separator and keeps its rightmost digits. At width
                                                // 5, 1.25 gives "1.250", "1250" and then "01250". At
                                                // width 3 it would still be "1250"; the width check
                                                // below then hides the barcode and "250" is
                                                // appended.
                                                decimal valorPeso = System.Convert.ToDecimal(textoCampo);
                                                textoCampo = valorPeso.ToString("0.000");
                                                textoCampo = AddCeros(textoCampo, lengthCampo);
                                                textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                                break;
                                            case 'D':
                                                decimal valorPesoDecimal = System.Convert.ToDecimal(textoCampo);
                                                // Weight with two decimals and no separator: 1.25
                                                // becomes "125". It is padded by the loop below, not
                                                // by AddCeros, and then cut to its rightmost width
                                                // digits.
                                                textoCampo = valorPesoDecimal.ToString("0.00");
                                                textoCampo = textoCampo.Replace(".", "").Replace(",", "");
                                                if (textoCampo.Length < lengthCampo)
                                                {
                                                    // The bound uses the length measured before padding,
                                                    // so exactly width minus length zeros are added:
                                                    // "125" at width 5 becomes "00125".
                                                    for (int length = textoCampo.Length, z = 0; z < lengthCampo - length; z++)
                                                    {
                                                        textoCampo = "0" + textoCampo;
                                                    }
                                                }
                                                textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                                break;
                                            case 'U':
                                                // Units are rounded to a whole number by the "0"
                                                // format, then padded and cut from the left: 3.6
                                                // becomes "4".
                                                decimal valorUnidades = System.Convert.ToDecimal(textoCampo);
                                                textoCampo = valorUnidades.ToString("0");
                                                textoCampo = AddCeros(textoCampo, lengthCampo);
                                                textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                                break;
                                            case 'C':
                                            case 'N':
                                            case 'T':
                                            case 'V':
                                            case 'X':
                                            case 'Y':
                                                // These values must parse as a decimal. If one does
                                                // not, the exception ends the mask and the text
                                                // built so far is returned. Otherwise the default
                                                // text is padded and its rightmost width characters
                                                // kept: 123 at width 5 gives "00123", and 1234567 at
                                                // width 5 gives "34567".
                                                textoCampo = System.Convert.ToDecimal(textoCampo).ToString();
                                                textoCampo = AddCeros(textoCampo, lengthCampo);
                                                textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                                break;
                                            case 'L':
                                            case 'O':
                                                // The lot or order text is used as stored, padded
                                                // with zeros, and cut from the left.
                                                textoCampo = AddCeros(textoCampo, lengthCampo);
                                                textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                                break;
                                            case 'E':
                                                // For EAN-13, text longer than 12 characters is cut
                                                // to 12 before padding. The leftmost width
                                                // characters are then kept.
                                                if (configCodigoBarras.Tipo == "EAN-13" && textoCampo.Length > 12)
                                                {
                                                    textoCampo = textoCampo.Substring(0, 12);
                                                }
                                                textoCampo = AddCeros(textoCampo, lengthCampo);
                                                textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                                break;
                                            case 'F':
                                            case 'G':
                                            case 'H':
                                            case 'K':
                                            case 'M':
                                            case 'P':
                                            case 'Q':
                                            case 'R':
                                            case 'S':
                                                // These letters, like any letter with no case, take
                                                // a column and skip their width but append nothing.
                                                // The output is then shorter than the mask.
                                                break;
                                        }
                                        // Only W and D are checked. Text longer than the width
                                        // means some digits were dropped, so the barcode is
                                        // hidden. For the other letters an overlong value is
                                        // simply cut.
                                        if (letra == 'W' || letra == 'D')
                                        {
                                            if (textoCampo.Length > lengthCampo)
                                            {
                                                configCodigoBarras.IsCodigoBarrasVisible = false;
                                            }
                                        }

                                        // Moves to the next column and past the whole run.
                                        posCampo++;
                                        i += lengthCampo;
                                        continue;
                                }

                                // caracter de control de cb
                                if (letra == '?')
                                {
                                    // One check digit is computed by BarcodeLib over all the text
                                    // built so far, with the type chosen from
                                    // configCodigoBarras.Tipo. An unrecognised type uses EAN13,
                                    // while "EAN-128" leaves the type UNSPECIFIED.
                                    BarcodeLib.Barcode b = new BarcodeLib.Barcode();
                                    BarcodeLib.BarcodeType tipoCodBar = BarcodeLib.BarcodeType.UNSPECIFIED;
                                    switch (configCodigoBarras.Tipo)
                                    {
                                        case "EAN-128":
                                            break;
                                        case "EAN-13":
                                            tipoCodBar = BarcodeLib.BarcodeType.EAN13;
                                            break;
                                        case "CODE-128":
                                            tipoCodBar = BarcodeLib.BarcodeType.CODE128;
                                            break;
                                        case "GTIN-14":
                                            tipoCodBar = BarcodeLib.BarcodeType.ITF14;
                                            break;
                                        default:
                                            tipoCodBar = BarcodeLib.BarcodeType.EAN13;
                                            break;
                                    }

                                    // A barcode already marked hidden gets no check digit. It may
                                    // have been hidden by a negative amount or an overlong weight
                                    // earlier in this mask, or before this call.
                                    // IsCodigoBarrasVisible lives on the configuration object
                                    // passed in, and nothing in this file sets it back to true.
                                    if (configCodigoBarras.IsCodigoBarrasVisible)
                                    {
                                        textoCodigoBarras += b.GetChecksumDigit(tipoCodBar, textoCodigoBarras);
                                    }

                                    i++;
                                }
                                else
                                {
                                    // Reached only for a space, which is skipped without output.
                                    i++;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // posible causa: los datos en la select no tienen el formato correcto 
                        // (como para validar el código de barras)
                        // obviamos el error y saldrá un código de barras vacío.
                    }
                }

                con.Close();
            }

            // The catch swallows any exception from the mask loop. What is returned is the text
            // built up to that point, which is empty only if the failure came before the first
            // character was added.
            return textoCodigoBarras;
        }

        /// <summary>
        /// Obtiene el valor de un código de barras de una etiqueta a partir de un documento
        /// </summary>
        /// <param name="documento">Documento del que obtendremos los datos para generar el código de barras</param>
        /// <param name="configCodigoBarras">Configuracion del código de barras a partir del que generaremos el texto</param>
        /// <returns>El texto del código de barras a partir de los datos de los documentos de venta</returns>
        public string GetDatosCodigoBarras(Documento documento, ConfigCodigoBarras configCodigoBarras, Boolean isOnline)
        {
            // Follows the same mask rules as the query-based overload, but the values come from
            // the Documento. Line fields come from Lineas[0] only; totals and numbers come from
            // the document itself. Letters without a case append nothing but still skip their
            // width, so mask "12EEE?" gives "12" plus a check digit. isOnline is used only by the
            // Y, V and X lookups.
            string textoCodigoBarras = "";
            // Any exception, including one raised while reading Lineas[0], is caught at the end,
            // and the text built so far is returned.
            try
            {
                int i = 0;
                while (i < configCodigoBarras.Mascara.Length)
                {
                    char letra = configCodigoBarras.Mascara[i];
                    if (letra == '0' || letra == '1' || letra == '2' || letra == '3' || letra == '4'
                        || letra == '5' || letra == '6' || letra == '7' || letra == '8' || letra == '9')
                    {
                        textoCodigoBarras += letra;
                        i++;
                    }
                    else
                    {
                        switch (letra)
                        {
                            case ' ':
                            case '?':
                                break;
                            default:
                                // obtenemos la longitud del campo
                                int lengthCampo = 0;
                                int k;
                                for (k = i; k < configCodigoBarras.Mascara.Length; k++)
                                {
                                    if (letra == configCodigoBarras.Mascara[k]) { lengthCampo++; }
                                    else { break; }
                                }
                                string textoCampo = "";
                                    
                                // obtenemos el valor del campo
                                switch (letra)
                                {
                                    case 'W':   // Peso de la 1ª línea
                                        textoCampo = documento.Lineas[0].Peso.ToString("0.000");
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;
                                        
                                    case 'C':   // Código del artículo de la 1ª línea
                                        // The article id itself fills C here, keeping its
                                        // rightmost digits: 4567 at width 3 gives "567".
                                        textoCampo = documento.Lineas[0].IdArticulo.ToString();
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;

                                    case 'D':   // Peso convertido a decimal "0.00"
                                        textoCampo = documento.Lineas[0].Peso.ToString("0.00");
                                        textoCampo = textoCampo.Replace(".", "").Replace(",", "");
                                        if (textoCampo.Length < lengthCampo)
                                        {
                                            for (int length = textoCampo.Length, z = 0; z < lengthCampo - length; z++)
                                            {
                                                textoCampo = "0" + textoCampo;
                                            }
                                        }
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;

                                    case 'L':   // Lote de la 1ª línea
                                        // The lot text is padded and cut from the left, so a long
                                        // lot keeps its first characters.
                                        textoCampo = documento.Lineas[0].Lote.ToString();
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                        break;

                                    case 'O':   // Orden de la 1ª línea
                                        textoCampo = documento.Lineas[0].Orden.ToString();
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                        break;

                                    case 'U':   // Unidades de la 1ª línea
                                        // The "0" format rounds the units to a whole number before
                                        // padding, and the leftmost width digits are kept.
                                        textoCampo = documento.Lineas[0].Unidades.ToString("0");
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                        break;

                                    case 'I':   // Total neto del documento
                                        // This is the total of the whole document, not of its
                                        // first line. 12.5 at width 5 gives "01250"; a negative
                                        // total hides the barcode.
                                        textoCampo = documento.TotalNeto.ToString("0.00");

                                        if (textoCampo.IndexOf("-") > -1)
                                        {
                                            configCodigoBarras.IsCodigoBarrasVisible = false;
                                        }
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                        break;

                                    case 'J':   // Total neto del documento convertido
                                        // Uses the same fixed factor and rounding as the
                                        // query-based overload, applied to TotalNeto.
                                        decimal aux = Math.Round(documento.TotalNeto * (decimal)6.55957, 2, MidpointRounding.AwayFromZero);
                                        textoCampo = aux.ToString("0.00");

                                        if (textoCampo.IndexOf("-") > -1)
                                        {
                                            configCodigoBarras.IsCodigoBarrasVisible = false;
                                        }
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(0, lengthCampo);
                                        break;

                                    case 'T':   // Número del documento
                                        textoCampo = documento.Numero.ToString();
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;

                                    case 'N':   // Número del terminal
                                        textoCampo = documento.NumeroTerminal.ToString();
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;

                                    case 'Y':   // Código de la sección
                                        // Without a loaded Mostrador, the section code is read
                                        // from Seccion by IdSeccion. If no row matches, textoCampo
                                        // stays "" and the field becomes all zeros, e.g. "000" at
                                        // width 3.
                                        if (documento.Mostrador == null)
                                        {
                                            string sqlMostrador = "SELECT Codigo FROM Seccion WHERE IdSeccion=@IdSeccion";
                                            using (SqlConnection con = GetConnection(isOnline))
                                            {
                                                con.Open();

                                                SqlCommand command = con.CreateCommand();
                                                command.CommandText = sqlMostrador;
                                                command.Parameters.AddWithValue("IdSeccion", documento.IdSeccion);
                                                object scalarMostrador = command.ExecuteScalar();
                                                if (scalarMostrador != null && scalarMostrador != DBNull.Value)
                                                {
                                                    textoCampo = scalarMostrador.ToString();
                                                }

                                                con.Close();
                                            }
                                        }
                                        else
                                        {
                                            textoCampo = documento.Mostrador.Codigo.ToString();
                                        }
                                        
                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;

                                    case 'V':   // Codigo del vendedor
                                        // Without a loaded Vendedor, the user code is read from
                                        // Usuario by IdUsuario. An empty result becomes zeros, as
                                        // with Y.
                                        if (documento.Vendedor == null)
                                        {
                                            string sqlUsuario = "SELECT Codigo FROM Usuario WHERE IdUsuario=@IdUsuario";
                                            using (SqlConnection con = GetConnection(isOnline))
                                            {
                                                con.Open();

                                                SqlCommand command = con.CreateCommand();
                                                command.CommandText = sqlUsuario;
                                                command.Parameters.AddWithValue("IdUsuario", documento.IdUsuario);
                                                object scalarUsuario = command.ExecuteScalar();
                                                if (scalarUsuario != null && scalarUsuario != DBNull.Value)
                                                {
                                                    textoCampo = scalarUsuario.ToString();
                                                }

                                                con.Close();
                                            }
                                        }
                                        else
                                        {
                                            textoCampo = documento.Vendedor.Codigo.ToString();
                                        }

                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;
                                        
                                    case 'X':   // Codigo del cliente
                                        // Without a loaded Contacto, the customer code is read
                                        // from Cliente by IdContacto. If Contacto.Codigo is null,
                                        // AddCeros throws and the catch returns the text built so
                                        // far.
                                        if (documento.Contacto == null)
                                        {
                                            string sqlCliente = "SELECT Codigo FROM Cliente WHERE IdCliente=@IdCliente";
                                            using (SqlConnection con = GetConnection(isOnline))
                                            {
                                                con.Open();

                                                SqlCommand command = new SqlCommand(sqlCliente, con);
                                                command.Parameters.AddWithValue("IdCliente", documento.IdContacto);
                                                object scalarCliente = command.ExecuteScalar();
                                                if (scalarCliente != null && scalarCliente != DBNull.Value)
                                                {
                                                    textoCampo = scalarCliente.ToString();
                                                }

                                                con.Close();
                                            }
                                        }
                                        else
                                        {
                                            textoCampo = documento.Contacto.Codigo;
                                        }

                                        textoCampo = AddCeros(textoCampo, lengthCampo);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampo, lengthCampo);
                                        break;

                                    default:
                                        // El resto de campos no están implementados
                                        break;
                                }

                                if (letra == 'W' || letra == 'D')
                                {
                                    if (textoCampo.Length > lengthCampo)
                                    {
                                        configCodigoBarras.IsCodigoBarrasVisible = false;
                                    }
                                }
                                // This overload keeps no column counter; a field only advances the
                                // mask position.
                                i += lengthCampo;
                                continue;
                        }

                        // caracter de control de cb
                        if (letra == '?')
                        {
                            BarcodeLib.Barcode b = new BarcodeLib.Barcode();
                            BarcodeLib.BarcodeType tipoCodBar = BarcodeLib.BarcodeType.UNSPECIFIED;
                            switch (configCodigoBarras.Tipo)
                            {
                                case "EAN-128":
                                    break;
                                case "EAN-13":
                                    tipoCodBar = BarcodeLib.BarcodeType.EAN13;
                                    break;
                                case "CODE-128":
                                    tipoCodBar = BarcodeLib.BarcodeType.CODE128;
                                    break;
                                case "GTIN-14":
                                    tipoCodBar = BarcodeLib.BarcodeType.ITF14;
                                    break;
                                default:
                                    tipoCodBar = BarcodeLib.BarcodeType.EAN13;
                                    break;
                            }

                            if (configCodigoBarras.IsCodigoBarrasVisible)
                            {
                                textoCodigoBarras += b.GetChecksumDigit(tipoCodBar, textoCodigoBarras);
                            }

                            i++;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // posible causa: los datos no tienen el formato correcto 
                // (como para validar el código de barras)
                // obviamos el error y saldrá un código de barras vacío.
            }
            
            return textoCodigoBarras;
        }

        /// <summary>
        /// Follows the same mask rules as the other overloads, with values taken from the
        /// EtiquetaTotal totals and no database access. Unlike the Documento overload, letters
        /// without a case fill their width with zeros, and U keeps the rightmost digits of
        /// TotalPaquetes.
        /// </summary>
        private string GetDatosCodigoBarras(EtiquetaTotal etiquetaTotal, ConfigCodigoBarras configCodigoBarras)
        {
            string textoCodigoBarras = "";
            try
            {
                int i = 0;
                while (i < configCodigoBarras.Mascara.Length)
                {
                    char letra = configCodigoBarras.Mascara[i];
                    if (letra == '0' || letra == '1' || letra == '2' || letra == '3' || letra == '4'
                        || letra == '5' || letra == '6' || letra == '7' || letra == '8' || letra == '9')
                    {
                        textoCodigoBarras += letra;
                        i++;
                    }
                    else
                    {
                        switch (letra)
                        {
                            case ' ':
                            case '?':
                                break;
                            default:
                                // obtenemos la longitud del campo
                                int lengthCampoPropiedad = 0;
                                for (int k = i; k < configCodigoBarras.Mascara.Length; k++)
                                {
                                    if (letra == configCodigoBarras.Mascara[k]) 
                                    { 
                                        lengthCampoPropiedad++; 
                                    }
                                    else { 
                                        break; 
                                    }
                                }
                                string textoCampo = "";

                                // obtenemos el valor del campo
                                switch (letra)
                                {
                                    case 'I':   // Importe total
                                        // A TotalImporte of 7.5 at width 4 gives "7.50", then
                                        // "750", then "0750". A negative total hides the barcode.
                                        decimal importe = etiquetaTotal.TotalImporte;
                                        textoCampo = importe.ToString("0.00");

                                        if (textoCampo.IndexOf("-") > -1)
                                        {
                                            configCodigoBarras.IsCodigoBarrasVisible = false;
                                        }
                                        textoCampo = AddCeros(textoCampo, lengthCampoPropiedad);
                                        textoCodigoBarras += textoCampo.Substring(0, lengthCampoPropiedad);
                                        break;

                                    case 'J':   // Importe total convertido
                                        decimal aux = Math.Round(etiquetaTotal.TotalImporte * (decimal)6.55957, 2, MidpointRounding.AwayFromZero);
                                        textoCampo = aux.ToString("0.00");

                                        if (textoCampo.IndexOf("-") > -1)
                                        {
                                            configCodigoBarras.IsCodigoBarrasVisible = false;
                                        }
                                        textoCampo = AddCeros(textoCampo, lengthCampoPropiedad);
                                        textoCodigoBarras += textoCampo.Substring(0, lengthCampoPropiedad);
                                        break;

                                    case 'W':   // Peso de la etiqueta total
                                        decimal peso = etiquetaTotal.TotalPeso;
                                        // W is formatted with three fixed decimals, so
                                        // 1.5 becomes "1500".
                                        textoCampo = peso.ToString("0.000");
                                        // The rightmost digits are kept. At width 4, 12.345 gives
                                        // "12345" and is appended as "2345", and the check below
                                        // hides the barcode.
                                        textoCampo = AddCeros(textoCampo, lengthCampoPropiedad);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampoPropiedad, lengthCampoPropiedad);
                                        break;
                                        
                                    case 'D':   // Peso convertido a decimal "0.00"
                                        // Two decimals without a separator, then zero-padded and
                                        // cut from the right, as in the other overloads.
                                        textoCampo = etiquetaTotal.TotalPeso.ToString("0.00");
                                        textoCampo = textoCampo.Replace(".", "").Replace(",", "");
                                        if (textoCampo.Length < lengthCampoPropiedad)
                                        {
                                            for (int length = textoCampo.Length, z = 0; z < lengthCampoPropiedad - length; z++)
                                            {
                                                textoCampo = "0" + textoCampo;
                                            }
                                        }
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampoPropiedad, lengthCampoPropiedad);
                                        break;

                                    case 'U':   // Unidades de la etiqueta total
                                        // TotalPaquetes in its default text, padded and cut from
                                        // the right: 7 at width 3 gives "007".
                                        textoCampo = etiquetaTotal.TotalPaquetes.ToString();
                                        textoCampo = AddCeros(textoCampo, lengthCampoPropiedad);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampoPropiedad, lengthCampoPropiedad);
                                        break;

                                    case 'C':   // Codigo del articulo de la etiqueta total
                                        // The article code, padded and cut to its rightmost width
                                        // characters.
                                        textoCampo = etiquetaTotal.CodigoArticulo.ToString();
                                        textoCampo = AddCeros(textoCampo, lengthCampoPropiedad);
                                        textoCodigoBarras += textoCampo.Substring(textoCampo.Length - lengthCampoPropiedad, lengthCampoPropiedad);
                                        break;

                                    default:
                                        // enviamos la longitud de la máscara a '0'
                                        textoCampo = HelperString.Repeat("0", lengthCampoPropiedad);
                                        textoCodigoBarras += textoCampo;
                                        break;
                                }

                                if (letra == 'W' || letra == 'D')
                                {
                                    if (textoCampo.Length > lengthCampoPropiedad)
                                    {
                                        configCodigoBarras.IsCodigoBarrasVisible = false;
                                    }
                                }
                                i += lengthCampoPropiedad;
                                continue;
                        }

                        // caracter de control de cb
                        if (letra == '?')
                        {
                            BarcodeLib.Barcode b = new BarcodeLib.Barcode();
                            BarcodeLib.BarcodeType tipoCodBar = BarcodeLib.BarcodeType.UNSPECIFIED;
                            switch (configCodigoBarras.Tipo)
                            {
                                case "EAN-128":
                                    break;
                                case "EAN-13":
                                    tipoCodBar = BarcodeLib.BarcodeType.EAN13;
                                    break;
                                case "CODE-128":
                                    tipoCodBar = BarcodeLib.BarcodeType.CODE128;
                                    break;
                                case "GTIN-14":
                                    tipoCodBar = BarcodeLib.BarcodeType.ITF14;
                                    break;
                                default:
                                    tipoCodBar = BarcodeLib.BarcodeType.EAN13;
                                    break;
                            }

                            if (configCodigoBarras.IsCodigoBarrasVisible)
                            {
                                textoCodigoBarras += b.GetChecksumDigit(tipoCodBar, textoCodigoBarras);
                            }

                            i++;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // posible causa: los datos no tienen el formato correcto 
                // (como para validar el código de barras)
                // obviamos el error y saldrá un código de barras vacío.
            }

            return textoCodigoBarras;
        }

        /// <summary>
        /// Obtiene el valor de los elementos cuyo campo disponible es referente a datos del documento actual
        /// </summary>
        /// <param name="documento">Documento del que se obtendrán los datos</param>
        private void LeerDatosDocumento(Documento documento, bool isDocumentoVistaPrevia, List<ElementoEtiqueta> elementos, Boolean isOnline)
        {
            // Every element gets a value from this switch. Ids not listed are set to an empty
            // string, so any value they held before is replaced.
            foreach (ElementoEtiqueta elemento in elementos)
            {
                switch(elemento.IdCampoDisponible)
                {
                    // In a preview, 156 shows a fixed 12-digit literal. Otherwise its Valor is
                    // left as it was.
                    case 156:
                        if (isDocumentoVistaPrevia)
                        {
                            elemento.Valor = "123456789012";
                        }
                        break;
                    case 500:
                        elemento.Valor = documento.NumeroTerminal.ToString();
                        break;
                    case 501:
                        // The section code comes from Mostrador when it is loaded, otherwise from
                        // the database by IdSeccion; the lookup gives an empty string when nothing
                        // is found or on any error.
                        if (documento.Mostrador == null)
                        {
                            elemento.Valor = GetCodigoSeccion(documento.IdSeccion, isOnline);
                        }
                        else
                        {
                            elemento.Valor = documento.Mostrador.Codigo.ToString();
                        }
                        break;
                    case 502:
                        elemento.Valor = documento.Numero.ToString();
                        break;
                    case 503:
                        // ToShortDateString follows the current culture's short date pattern.
                        elemento.Valor = documento.Fecha.ToShortDateString();
                        break;
                    case 504:
                        elemento.Valor = HelperHora.GetIdHoraAsString(documento.Hora);
                        break;
                    case 530:
                        // Ids 530 to 534 take the document's label texts as they are. LeerDatos
                        // instead formats raw numbers for the same ids.
                        elemento.Valor = documento.LabelTotalBruto;
                        break;
                    case 531:
                        elemento.Valor = documento.LabelPorcentajeDescuento;
                        break;
                    case 532:
                        elemento.Valor = documento.LabelTotalDescuento;
                        break;
                    case 533:
                        elemento.Valor = documento.LabelTotalImpuestos;
                        break;
                    case 534:
                        elemento.Valor = documento.LabelTotalNeto;
                        break;
                    case 550:
                        // The seller code comes from Vendedor when it is loaded, otherwise from
                        // Usuario by IdUsuario.
                        if (documento.Vendedor == null)
                        {
                            elemento.Valor = GetCodigoVendedor(documento.IdUsuario, isOnline);
                        }
                        else
                        {
                            elemento.Valor = documento.Vendedor.Codigo.ToString();
                        }
                        break;
                    case 551:
                        // The seller name follows the same rule as 550, reading the Nombre column
                        // instead.
                        if (documento.Vendedor == null)
                        {
                            elemento.Valor = GetNombreVendedor(documento.IdUsuario, isOnline);
                        }
                        else
                        {
                            elemento.Valor = documento.Vendedor.Nombre;
                        }
                        break;
                    default:
                        elemento.Valor = "";
                        break;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the user has no row, when the code is NULL, or when any
        /// exception occurs, including a failed connection.
        /// </summary>
        private string GetCodigoVendedor(Int32 idUsuario, Boolean isOnline)
        {
            string codigo = "";
            try
            {
                string sql = "SELECT Codigo FROM Usuario WHERE IdUsuario=@IdUsuario";
                using (SqlConnection con = GetConnection(isOnline))
                {
                    con.Open();

                    SqlCommand command = new SqlCommand(sql, con);
                    command.Parameters.AddWithValue("@IdUsuario", idUsuario);
                    object scalar = command.ExecuteScalar();
                    if (scalar != null && scalar != DBNull.Value)
                    {
                        codigo = scalar.ToString();
                    }

                    con.Close();
                }
            }
            catch 
            { 
                codigo = ""; 
            }
            return codigo;
        }

        /// <summary>
        /// Same contract as GetCodigoVendedor, for the Nombre column.
        /// </summary>
        private string GetNombreVendedor(Int32 idUsuario, Boolean isOnline)
        {
            string nombre = "";
            try
            {
                string sql = "SELECT Nombre FROM Usuario WHERE IdUsuario=@IdUsuario";
                using (SqlConnection con = GetConnection(isOnline))
                {
                    con.Open();

                    SqlCommand command = new SqlCommand(sql, con);
                    command.Parameters.AddWithValue("@IdUsuario", idUsuario);
                    object scalar = command.ExecuteScalar();
                    if (scalar != null && scalar != DBNull.Value)
                    {
                        nombre = scalar.ToString();
                    }

                    con.Close();
                }
            }
            catch 
            { 
                nombre = ""; 
            }

            return nombre;
        }

        /// <summary>
        /// Same contract as GetCodigoVendedor, reading Codigo from Seccion.
        /// </summary>
        private string GetCodigoSeccion(Int32 idSeccion, Boolean isOnline)
        {
            string codigo = "";
            try
            {
                string sql = "SELECT Codigo FROM Seccion WHERE IdSeccion=@IdSeccion";
                using (SqlConnection con = GetConnection(isOnline))
                {
                    con.Open();

                    SqlCommand command = con.CreateCommand();
                    command.CommandText = sql;
                    command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                    object scalar = command.ExecuteScalar();
                    if (scalar != null && scalar != DBNull.Value)
                    {
                        codigo = scalar.ToString();
                    }

                    con.Close();
                }
            }
            catch 
            { 
                codigo = ""; 
            }
            return codigo;
        }

        /// <summary>
        /// Obtiene el valor de los elementos cuyo campo disponible es referente a datos de una etiqueta total
        /// </summary>
        /// <param name="etiquetaTotal">Etiqueta total</param>
        private void LeerDatosEtiquetaTotal(EtiquetaTotal etiquetaTotal, List<ElementoEtiqueta> elementos, List<ArticuloDescripcion> articuloDescripciones)
        {
            // Ids not listed keep their Valor unchanged, unlike in LeerDatosDocumento, which
            // clears them.
            foreach (ElementoEtiqueta elem in elementos)
            {
                switch (elem.IdCampoDisponible)
                {
                    case 100:
                        elem.Valor = etiquetaTotal.CodigoArticulo;
                        break;

                    case 102:
                        elem.Valor = etiquetaTotal.LabelTara;
                        break;

                    case 103:
                        elem.Valor = etiquetaTotal.LabelConsumoPreferente;
                        break;

                    case 104:
                        elem.Valor = etiquetaTotal.LabelFechaCaducidad;
                        break;

                    case 105:
                        elem.Valor = etiquetaTotal.DescripcionArticulo;
                        break;

                    case 106:
                        elem.Valor = etiquetaTotal.LabelFechaEnvasado;
                        break;

                    case 110:
                        elem.Valor = etiquetaTotal.LabelIngredientes;
                        break;

                    case 111:
                    case 112:
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                    case 117:
                    case 118:
                    case 119:
                    case 120:
                        elem.Valor = GetArticuloDescripcion(articuloDescripciones, (int)elem.IdCampoDisponible - 110);
                        break;
                    case 560:
                        elem.Valor = etiquetaTotal.LabelTotalImporte;
                        break;
                    case 561:
                        elem.Valor = etiquetaTotal.LabelTotalPaquetes;
                        break;
                    case 562:
                        elem.Valor = etiquetaTotal.LabelTotalPeso;
                        break;
                    default:
                        break;
                }
            }
        }

        private string GetArticuloDescripcion(List<ArticuloDescripcion> articuloDescripciones, int numeroLinea)
        {
            string descripcion = "";
            if (articuloDescripciones != null && numeroLinea >= 1 && articuloDescripciones.Count >= numeroLinea)
            {
                descripcion = articuloDescripciones[numeroLinea - 1].Descripcion;
                descripcion = descripcion ?? "";
            }
            return descripcion;
        }

        /// <summary>
        /// Ejecuta una select existente en el DataServiceEtiqueta para leer los datos del elemento de etiqueta
        /// </summary>
        /// <param name="sql">sentencia Select que obtiene los datos</param>
        /// <param name="elementos">Lista de elementos a leer</param>
        private void LeerDatos(String sql, List<ElementoEtiqueta> elementos, Boolean isOnline)
        {
            // Reads only the first row of sql. Columns from 2 onward are paired in order with the
            // elements, but some ids take more or fewer columns. Id 150 takes three (value,
            // drained weight, flag). Ids 156 and 157 take none and are filled afterwards by their
            // own queries, keyed by the line id in column 0. The system currency is fetched once
            // for every amount field.
            Moneda monedaSistema = Container.Instance.Get<IDataServiceSistema>().GetMonedaSistema();
            
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql;
                IDataReader reader = command.ExecuteReader();

                // posCampo walks the columns and posCampoElem walks the elements. Both advance
                // together at the end of each pass unless a case moves one of them on its own.
                int posCampo = 2;
                int posCampoElem = 0;
                
                if (reader.Read())
                {
                    while (posCampo < reader.FieldCount)
                    {
                        try
                        {
                            if (!reader.IsDBNull(posCampo))
                            {
                                // The raw text is stored first and each case then reformats it. If
                                // a conversion throws, the catch leaves the raw text in Valor and
                                // moves to the next column.
                                elementos[posCampoElem].Valor = reader.GetValue(posCampo).ToString();
                                switch (elementos[posCampoElem].IdCampoDisponible)
                                {
                                    case 103:
                                    case 104:

                                        // Ids 103 and 104 hold a number of days counted from
                                        // today. "5" becomes today plus 5 days, formatted
                                        // dd-MM-yyyy with the element's FormatoFecha. An empty
                                        // value or "0" clears the field.
                                        if ((!String.IsNullOrEmpty(elementos[posCampoElem].Valor)) && (elementos[posCampoElem].Valor != "0"))
                                        {
                                            DateTime hoy = DateTime.Today;
                                            DateTime dia = hoy.AddDays(Convert.ToInt32(elementos[posCampoElem].Valor));
                                            elementos[posCampoElem].Valor = dia.ToString("dd-MM-yyyy", elementos[posCampoElem].FormatoFecha);
                                        }
                                        else
                                        {
                                            elementos[posCampoElem].Valor = "";
                                        }

                                        break;
                                    
                                    case 102:
                                        // A weight with three decimals and a kg suffix: 0.25 gives
                                        // "0.250 kg".
                                        elementos[posCampoElem].Valor = Convert.ToDecimal(elementos[posCampoElem].Valor).ToString("0.000");
                                        elementos[posCampoElem].Valor += " kg";
                                        break;
                                    
                                    case 155:
                                        elementos[posCampoElem].Valor = Convert.ToDecimal(elementos[posCampoElem].Valor).ToString("0.000");
                                        elementos[posCampoElem].Valor += " kg";
                                        break;
                                    
                                    case 150:

                                        // Id 150 also owns the next two columns: the drained
                                        // weight and a flag. With the flag set, the quantity is
                                        // shown (1.2 gives "1.200 kg"); otherwise the drained
                                        // weight is shown as whole units (3 gives "3 u").
                                        decimal cantidad = Convert.ToDecimal(elementos[posCampoElem].Valor);
                                        posCampo++;
                                        decimal pesoEscurrido = DataReaderHelper.GetDecimal(reader, posCampo);
                                        posCampo++;
                                        bool pesoDocumento = DataReaderHelper.GetBoolean(reader, posCampo);
                                        elementos[posCampoElem].Valor = pesoDocumento ? cantidad.ToString("0.000") : pesoEscurrido.ToString("0");
                                        elementos[posCampoElem].Valor += pesoDocumento ? " kg" : " u";
                                        break;
                                    
                                    case 152:
                                    case 531:
                                        // The % format multiplies by 100: 0.15 gives "15%" and
                                        // 0.125 gives "12.5%".
                                        elementos[posCampoElem].Valor = Convert.ToDecimal(elementos[posCampoElem].Valor).ToString("0.##%");
                                        break;
                                    
                                    case 106:
                                    case 503:
                                        // The value is parsed as a date and rewritten as
                                        // dd-MM-yyyy using the element's FormatoFecha.
                                        elementos[posCampoElem].Valor = Convert.ToDateTime(elementos[posCampoElem].Valor).ToString("dd-MM-yyyy", elementos[posCampoElem].FormatoFecha);
                                        break;
                                    
                                    case 151:
                                    case 153:
                                    case 154:
                                    case 530:
                                    case 532:
                                    case 533:
                                    case 534:
                                        // Amounts are formatted through FormatearImporte of the
                                        // system currency.
                                        elementos[posCampoElem].Valor = monedaSistema.FormatearImporte(Convert.ToDecimal(elementos[posCampoElem].Valor), true, true);
                                        break;
                                    
                                    case 156:
                                    case 157:
                                        // Ids 156 and 157 own no column. The element index moves
                                        // on but posCampo does not, so the same column is read
                                        // again for the next element.
                                        posCampoElem++;
                                        continue;
                                }
                            }
                            else if (elementos[posCampoElem].IdCampoDisponible == 156 || elementos[posCampoElem].IdCampoDisponible == 157)
                            {
                                posCampoElem++;
                                continue;
                            }
                            else if (elementos[posCampoElem].IdCampoDisponible == 150)
                            {
                                // A NULL 150 still skips its two extra columns, so the following
                                // elements stay aligned with their columns.
                                posCampo = posCampo + 2;
                                elementos[posCampoElem].Valor = "";
                            }
                            else
                            {
                                elementos[posCampoElem].Valor = "";
                            }
                        }
                        catch (Exception)
                        {
                        }

                        posCampoElem++;
                        posCampo++;
                    }

                    // A second pass fills the elements that have no column. Both cases read the
                    // line id from column 0 of the first row, which is still current, and query on
                    // a separate connection.
                    foreach (ElementoEtiqueta elem in elementos) 
                    {
                        switch (elem.IdCampoDisponible)
                        {
                            case 156:
                                using (SqlConnection conCb = GetConnection(isOnline))
                                {
                                    conCb.Open();

                                    int idLineaDocumento = Convert.ToInt32(reader.GetValue(0));
                                    StringBuilder sqlCb = new StringBuilder();

                                    // Takes the first barcode of the line's article. If the
                                    // article has several, whichever the server returns first is
                                    // used; if it has none, the value is an empty string.
                                    sqlCb.AppendLine(" SELECT CodigoBarra FROM LineaDocumento ld ");
                                    sqlCb.AppendLine(" INNER JOIN CodigoBarra cb ON ld.IdArticulo=cb.IdArticulo ");
                                    sqlCb.AppendLine(" WHERE ld.IdLineaDocumento=@IdLineaDocumento ");

                                    SqlCommand commandCb = conCb.CreateCommand();
                                    commandCb.CommandText = sqlCb.ToString();
                                    commandCb.Parameters.AddWithValue("IdLineaDocumento", idLineaDocumento);

                                    using (IDataReader readerCb = commandCb.ExecuteReader())
                                    {
                                        if (readerCb.Read())
                                        {
                                            elem.Valor = DataReaderHelper.GetString(readerCb, 0);
                                        }
                                        else
                                        {
                                            elem.Valor = "";
                                        }
                                    }

                                    conCb.Close();
                                }
                                break;
                            case 157:
                                
                                decimal precio = 0;
                                decimal peso = 0;
                                decimal descuento = 0;

                                using (SqlConnection conCb = GetConnection(isOnline))
                                {
                                    conCb.Open();
                                    
                                    int idLineaDocumento = Convert.ToInt32(reader.GetValue(0));
                                    StringBuilder sqlCb = new StringBuilder();

                                    sqlCb.AppendLine("SELECT PesoEscurrido, Precio, Descuento ");
                                    sqlCb.AppendLine("FROM LineaDocumento ld");
                                    sqlCb.AppendLine("WHERE ld.IdLineaDocumento=@IdLineaDocumento");

                                    SqlCommand commandCb = conCb.CreateCommand();
                                    commandCb.CommandText = sqlCb.ToString();
                                    commandCb.Parameters.AddWithValue("IdLineaDocumento", idLineaDocumento);
                                    using (IDataReader readerCb = commandCb.ExecuteReader())
                                    {
                                        if (readerCb.Read())
                                        {
                                            peso = DataReaderHelper.GetDecimal(readerCb, 0);
                                            precio = DataReaderHelper.GetDecimal(readerCb, 1);
                                            descuento = DataReaderHelper.GetDecimal(readerCb, 2);
                                        }
                                    }

                                    conCb.Close();
                                }

                                // Importe de la línea con el descuento aplicado
                                if (peso == 0)
                                {
                                    // A zero weight gives the plain text "0", not a formatted
                                    // amount.
                                    elem.Valor = "0";
                                }
                                else
                                {
                                    int decimales = 2;
                                    // The line amount after discount, rounded to 2 decimals away
                                    // from zero. Weight 1.5, price 2.35 and no discount give
                                    // 3.525, rounded to 3.53; weight 2, price 10 and a 25 discount
                                    // give 15.00.
                                    decimal importe = Math.Round(peso * precio * (1 - descuento / 100), decimales, MidpointRounding.AwayFromZero);
                                    elem.Valor = monedaSistema.FormatearImporte(importe, true, true);
                                }

                                break;
                        }
                    }
                }
                else
                {
                    // When no row comes back, every element is cleared.
                    for (int i = 0; i < elementos.Count; i++)
                    {
                        elementos[i].Valor = "";
                    }
                }

                con.Close();
            }
        }
            
        /// <summary>
        /// Expects one row per description. Column 2 of row k fills element k, so the rows must
        /// come in the elements' order. With no rows every element is cleared; with fewer rows than
        /// elements, the remaining elements keep their earlier Valor.
        /// </summary>
        private void LeerDatosDescripciones(String sql, List<ElementoEtiqueta> elementos, Boolean isOnline)
        {
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql;
                IDataReader reader = command.ExecuteReader();

                int posCampo = 2;
                int posCampoElem = 0;

                while (reader.Read())
                {
                    if (!reader.IsDBNull(posCampo))
                    {
                        elementos[posCampoElem].Valor = reader.GetValue(posCampo).ToString();
                    }
                    else
                    {
                        elementos[posCampoElem].Valor = "";
                    }
                    
                    posCampoElem++;
                }
                
                if (posCampoElem == 0)
                {
                    for (; posCampoElem < elementos.Count; posCampoElem++)
                    {
                        elementos[posCampoElem].Valor = "";
                    }
                }

                con.Close();
            }
        }

        /// <summary>
        /// Each row gives a traceability field id in column 2 and its value in column 3, and the
        /// element with that IdCampoTrazabilidad receives the value. SingleOrDefault throws if two
        /// elements share an id. Rows with no matching element are skipped.
        /// </summary>
        private void LeerDatosTrazabilidad(String sql, List<ElementoEtiqueta> elementos, Boolean isOnline)
        {
            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();

                SqlCommand command = con.CreateCommand();
                command.CommandText = sql;
                IDataReader reader = command.ExecuteReader();

                int posCampoElem = 0;

                ElementoEtiqueta elem;
                int idCampoTipoFicha;
                while (reader.Read())
                {
                    idCampoTipoFicha = DataReaderHelper.GetInt(reader, 2);
                    elem = elementos.SingleOrDefault(e => e.IdCampoTrazabilidad == idCampoTipoFicha);
                    if (elem != null)
                    {
                        elem.Valor = DataReaderHelper.GetString(reader, 3);
                    }
                    posCampoElem++;
                }
                // posCampoElem counts rows only. Elements are cleared only when the query returned
                // no rows; otherwise an element without a matching row keeps its Valor.
                if (posCampoElem == 0)
                {
                    for (; posCampoElem < elementos.Count; posCampoElem++)
                    {
                        elementos[posCampoElem].Valor = "";
                    }
                }

                con.Close();
            }
        }

        /// <summary>
        /// Removes every '.' and ',' and left-pads with zeros up to numLetras, but never shortens.
        /// "12.5" with 6 gives "000125", while "123456" with 4 stays "123456", so callers cut the
        /// result to the width themselves.
        /// </summary>
        private string AddCeros(String valorCampo, int numLetras)
        {
            string nuevoValor = valorCampo;
            nuevoValor = nuevoValor.Replace(".", "").Replace(",", "");
            if (numLetras > nuevoValor.Length)
            {
                int numCeros = numLetras - nuevoValor.Length;
                nuevoValor = HelperString.Repeat("0", numCeros) + nuevoValor;
            }

            return nuevoValor;
        }

        /// <summary>
        /// Ordena la lista de elementos por IdCampoDisponible
        /// </summary>
        /// <param name="elementos">Lista de elementos a ordenar</param>
        private void OrdenarElementos(List<ElementoEtiqueta> elementos)
        {
            // Sorts ascending by IdCampoDisponible. List.Sort is not stable, so elements with
            // equal ids may change their relative order.
            elementos.Sort(delegate(ElementoEtiqueta e1, ElementoEtiqueta e2)
            {
                int valueCompare = 0;
                if (e1.IdCampoDisponible == e2.IdCampoDisponible)
                {
                    valueCompare = 0;
                }
                else if (e1.IdCampoDisponible > e2.IdCampoDisponible)
                {
                    valueCompare = 1;
                }
                else if (e1.IdCampoDisponible < e2.IdCampoDisponible)
                {
                    valueCompare = -1;
                }
                return valueCompare;
            });
        }
        #endregion

        #region Otros

        /// <summary>
        /// Gets the max Id of a table field
        /// </summary>
        private int GetMaxId(String nombreColId, String nombreTabla, Boolean isOnline)
        {
            // Overload without a WHERE filter.
            return GetMaxId(nombreColId, nombreTabla, null, isOnline);
        }

        private int GetMaxId(String nombreColId, String nombreTabla, String filtro, Boolean isOnline)
        {
            int result = 0;
            StringBuilder sql = new StringBuilder();
            // The column, table and filter are placed into the SQL text as given. ISNULL turns the
            // MAX of an empty table into 0, so callers that add 1 start at id 1.
            sql.AppendLine(string.Format("SELECT ISNULL(MAX({0}),0) FROM {1} ", nombreColId, nombreTabla));
            if (!String.IsNullOrEmpty(filtro))
            {
                sql.AppendLine(string.Format("WHERE {0}", filtro));
            }
            SqlCommand command = new SqlCommand();
            command.CommandText = sql.ToString();

            using (SqlConnection con = GetConnection(isOnline))
            {
                con.Open();
                command.Connection = con;

                // The scalar is always a single number, because ISNULL replaces the NULL that MAX
                // gives for an empty table.
                result = Convert.ToInt32(command.ExecuteScalar());

                con.Close();
            }

            return result;
        }

        #endregion

        #endregion
    }
}
