using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Mostradores (secciones), familias y artículos de la base de datos local, con sus imágenes,
    /// referencias por mostrador, códigos de barras, descripciones, precios, stock, favoritos y
    /// artículos de autoservicio.
    /// </summary>
    public class DataServiceArticulo : DataServiceLocal, IDataServiceArticulo
    {
        #region Métodos de Secciones

        public IList<Seccion> GetSecciones(FiltroSeccion filtro)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperSeccion.GetSelect(filtro), connection);
                if (!string.IsNullOrEmpty(filtro.Nombre))
                    command.Parameters.AddWithValue("@Nombre", filtro.Nombre);

                return LeerSecciones(command, filtro);
            }
        }

        /// <summary>
        /// El mostrador del terminal, o null si no tiene.
        /// </summary>
        public Seccion GetSeccionDefecto()
        {
            FiltroSeccion filtro = new FiltroSeccion();
            List<Seccion> secciones;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperSeccion.GetSelect(filtro) + "WHERE S.IdSeccion = (SELECT TOP(1) IdSeccion FROM Terminal)", connection);
                secciones = LeerSecciones(command, filtro);
            }

            return secciones.Count > 0 ? secciones[0] : null;
        }

        public int GetIdPrimeraSeccion()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT TOP(1) IdSeccion FROM Seccion ORDER BY IdSeccion", connection);
                return GetInt(command.ExecuteScalar());
            }
        }

        public List<int> GetIdSeccionesUsuario(int idUsuario)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT IdSeccion FROM UsuariosSeccion WHERE IdUsuario = @IdUsuario ORDER BY Posicion", connection);
                command.Parameters.AddWithValue("@IdUsuario", idUsuario);
                return LeerIds(command);
            }
        }

        public void SaveSeccion(Seccion seccion)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    string sql = SqlHelperSeccion.GetUpdate();
                    if (seccion.IsNew)
                    {
                        seccion.IdSeccion = GetMaxId("Seccion", "IdSeccion", transaction) + 1;
                        sql = SqlHelperSeccion.GetInsert();
                    }
                    SqlCommand command = new SqlCommand(sql, connection, transaction);
                    SqlHelperSeccion.SetParametrosCommand(command, seccion);
                    command.ExecuteNonQuery();

                    // Los vendedores se guardan solo si la ficha los cargó.
                    if (seccion.AreUsuariosLoaded)
                    {
                        SqlCommand cmDelete = new SqlCommand("DELETE FROM UsuariosSeccion WHERE IdSeccion = @IdSeccion", connection, transaction);
                        cmDelete.Parameters.AddWithValue("@IdSeccion", seccion.IdSeccion);
                        cmDelete.ExecuteNonQuery();

                        foreach (Usuario usuario in seccion.Usuarios)
                        {
                            SqlCommand cmInsert = new SqlCommand("INSERT INTO UsuariosSeccion(IdUsuario, IdSeccion, Posicion) VALUES(@IdUsuario, @IdSeccion, @Posicion)", connection, transaction);
                            cmInsert.Parameters.AddWithValue("@IdUsuario", usuario.IdUsuario);
                            cmInsert.Parameters.AddWithValue("@IdSeccion", seccion.IdSeccion);
                            cmInsert.Parameters.AddWithValue("@Posicion", usuario.Posicion);
                            cmInsert.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }

            seccion.ClearState();
        }

        public void DeleteSeccion(Seccion seccion)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    SqlCommand command = new SqlCommand();
                    command.Connection = connection;
                    command.Transaction = transaction;
                    command.Parameters.AddWithValue("@IdSeccion", seccion.IdSeccion);
                    foreach (string tabla in new[] { "FamiliasSeccion", "UsuariosSeccion", "EstiloFamilia", "Favorito", "ArticuloReferencia", "Seccion" })
                    {
                        command.CommandText = "DELETE FROM " + tabla + " WHERE IdSeccion = @IdSeccion";
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// La familia entra al final del mostrador.
        /// </summary>
        public void AddFamiliaToSeccion(int idSeccion, int idFamilia)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("INSERT INTO FamiliasSeccion (IdSeccion, IdFamilia, Posicion) SELECT @IdSeccion, @IdFamilia, ISNULL(MAX(Posicion), 0) + 1 FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion", connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                command.ExecuteNonQuery();
            }
        }

        public void RemoveFamiliaFromSeccion(int idSeccion, int idFamilia)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    SqlCommand command = new SqlCommand();
                    command.Connection = connection;
                    command.Transaction = transaction;
                    command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                    command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                    foreach (string tabla in new[] { "FamiliasSeccion", "EstiloFamilia" })
                    {
                        command.CommandText = "DELETE FROM " + tabla + " WHERE IdSeccion = @IdSeccion AND IdFamilia = @IdFamilia";
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public bool IsSeccionConFamilias(int idSeccion)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdFamilia) FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion", connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public List<Seccion> GetSeccionesContainsFamilia(int idFamilia)
        {
            FiltroSeccion filtro = new FiltroSeccion();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperSeccion.GetSelect(filtro) + "WHERE S.IdSeccion IN (SELECT IdSeccion FROM FamiliasSeccion WHERE IdFamilia = @IdFamilia)", connection);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                return LeerSecciones(command, filtro);
            }
        }

        public Dictionary<int, List<string>> GetReferenciasSeccion(int idSeccion)
        {
            Dictionary<int, List<string>> referencias = new Dictionary<int, List<string>>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT IdArticulo, Referencia FROM ArticuloReferencia WHERE IdSeccion = @IdSeccion", connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        int idArticulo = DataReaderHelper.GetInt(dr, 0);
                        if (!referencias.ContainsKey(idArticulo))
                            referencias.Add(idArticulo, new List<string>());
                        referencias[idArticulo].Add(DataReaderHelper.GetString(dr, 1));
                    }
                }
            }

            return referencias;
        }

        /// <summary>
        /// Cada artículo queda con la referencia dada en el mostrador (ninguna si está vacía).
        /// </summary>
        public void SaveReferenciasSeccion(int idSeccion, Dictionary<int, string> articuloReferencia)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    foreach (KeyValuePair<int, string> par in articuloReferencia)
                        GuardarReferencia(idSeccion, par.Key, par.Value, transaction);

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public bool ExisteCodigoSeccion(int idSeccion, int codigo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdSeccion) FROM Seccion WHERE Codigo = @Codigo AND IdSeccion <> @IdSeccion", connection);
                command.Parameters.AddWithValue("@Codigo", codigo);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public int GetNextCodigoSeccion()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT ISNULL(MAX(Codigo), 0) + 1 FROM Seccion", connection);
                return GetInt(command.ExecuteScalar());
            }
        }

        #endregion

        #region Métodos de Familias

        public IList<Familia> GetFamilias(FiltroFamilia filtro)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperFamilia.GetSelect(filtro), connection);
                return LeerFamilias(command, filtro);
            }
        }

        public Familia GetFamiliaById(int idFamilia)
        {
            List<Familia> familias;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperFamilia.GetSelectPorId(), connection);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                familias = LeerFamilias(command, null);
            }

            return familias.Count > 0 ? familias[0] : null;
        }

        public IList<Familia> GetFamiliasPorDescripcion(string textoABuscar)
        {
            bool isFiltroVacio = string.IsNullOrEmpty(textoABuscar);

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperFamilia.GetSelectPorDescripcion(isFiltroVacio), connection);
                if (!isFiltroVacio)
                    command.Parameters.AddWithValue("@descripcion", "%" + textoABuscar + "%");
                return LeerFamilias(command, null);
            }
        }

        public IList<Familia> GetFamiliasSinSeccion()
        {
            string sql = string.Format("SELECT {0} FROM Familia F WHERE F.IdFamilia NOT IN (SELECT IdFamilia FROM FamiliasSeccion) ORDER BY F.Descripcion",
                SqlHelperFamilia.GetDataMap().GetSelectFields("F"));

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql, connection);
                return LeerFamilias(command, null);
            }
        }

        /// <summary>
        /// -1 cuando no hay ninguna familia (en la sección).
        /// </summary>
        public int GetIdPrimeraFamilia(int? idSeccion)
        {
            object id;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT TOP(1) IdFamilia FROM Familia ORDER BY Descripcion", connection);
                if (idSeccion != null)
                {
                    command.CommandText = "SELECT TOP(1) IdFamilia FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion ORDER BY Posicion";
                    command.Parameters.AddWithValue("@IdSeccion", idSeccion.Value);
                }
                id = command.ExecuteScalar();
            }

            return id == null || id == DBNull.Value ? -1 : Convert.ToInt32(id);
        }

        public Familia GetFamiliaContainsArticulo(int idArticulo)
        {
            string sql = string.Format("SELECT TOP(1) {0} FROM Familia F INNER JOIN ArticulosFamilia AF ON AF.IdFamilia = F.IdFamilia WHERE AF.IdArticulo = @IdArticulo",
                SqlHelperFamilia.GetDataMap().GetSelectFields("F"));
            List<Familia> familias;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                familias = LeerFamilias(command, null);
            }

            return familias.Count > 0 ? familias[0] : null;
        }

        public void SaveFamilia(Familia familia)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    string sql = SqlHelperFamilia.GetUpdate();
                    if (familia.IsNew)
                    {
                        familia.IdFamilia = GetMaxId("Familia", "IdFamilia", transaction) + 1;
                        sql = SqlHelperFamilia.GetInsert();
                    }
                    SqlCommand command = new SqlCommand(sql, connection, transaction);
                    SqlHelperFamilia.SetParametrosCommand(command, familia);
                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }

            familia.ClearState();
        }

        public void DeleteFamilia(int idFamilia)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    SqlCommand command = new SqlCommand();
                    command.Connection = connection;
                    command.Transaction = transaction;
                    command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                    foreach (string tabla in new[] { "ArticulosFamilia", "FamiliasSeccion", "EstiloFamilia", "Familia" })
                    {
                        command.CommandText = "DELETE FROM " + tabla + " WHERE IdFamilia = @IdFamilia";
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Lleva la familia de la posición inicial a la final y desplaza las de en medio.
        /// </summary>
        public void ChangePosicionFamilia(int idSeccion, int idFamilia, int posicionInicial, int posicionFinal)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    CambiarPosicion("FamiliasSeccion", "IdSeccion", idSeccion, "IdFamilia", idFamilia, posicionInicial, posicionFinal, transaction);

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public void MoveFamiliaToSeccion(int idFamilia, int idOldSeccion, int idNewSeccion)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    SqlCommand command = new SqlCommand("UPDATE FamiliasSeccion SET IdSeccion = @IdNewSeccion, Posicion = (SELECT ISNULL(MAX(Posicion), 0) + 1 FROM FamiliasSeccion WHERE IdSeccion = @IdNewSeccion)"
                        + " WHERE IdSeccion = @IdOldSeccion AND IdFamilia = @IdFamilia", connection, transaction);
                    command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                    command.Parameters.AddWithValue("@IdOldSeccion", idOldSeccion);
                    command.Parameters.AddWithValue("@IdNewSeccion", idNewSeccion);
                    command.ExecuteNonQuery();

                    command.CommandText = "DELETE FROM EstiloFamilia WHERE IdSeccion = @IdOldSeccion AND IdFamilia = @IdFamilia";
                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public bool IsFamiliaConArticulos(int idFamilia)
        {
            return GetNumeroArticulosFamilia(idFamilia) > 0;
        }

        public void SaveEstiloFamilia(int idSeccion, int idFamilia, short idEstiloFamilia)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("IF EXISTS (SELECT IdFamilia FROM EstiloFamilia WHERE IdSeccion = @IdSeccion AND IdFamilia = @IdFamilia)");
            sql.AppendLine("  UPDATE EstiloFamilia SET IdEstiloFamilia = @IdEstiloFamilia WHERE IdSeccion = @IdSeccion AND IdFamilia = @IdFamilia");
            sql.AppendLine("ELSE");
            sql.AppendLine("  INSERT INTO EstiloFamilia (IdSeccion, IdFamilia, IdEstiloFamilia) VALUES (@IdSeccion, @IdFamilia, @IdEstiloFamilia)");

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                command.Parameters.AddWithValue("@IdEstiloFamilia", idEstiloFamilia);
                command.ExecuteNonQuery();
            }
        }

        public List<int> GetIdSeccionesFamilia(int idFamilia)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT IdSeccion FROM FamiliasSeccion WHERE IdFamilia = @IdFamilia", connection);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                return LeerIds(command);
            }
        }

        /// <summary>
        /// El mayor código numérico más uno.
        /// </summary>
        public string GetNextCodigoFamilia()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT ISNULL(MAX(CAST(Codigo AS bigint)), 0) + 1 FROM Familia WHERE Codigo <> '' AND Codigo NOT LIKE '%[^0-9]%'", connection);
                return GetLong(command.ExecuteScalar()).ToString();
            }
        }

        public bool ExisteCodigoFamilia(int? idFamilia, string codigo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdFamilia) FROM Familia WHERE Codigo = @Codigo AND IdFamilia <> @IdFamilia", connection);
                command.Parameters.AddWithValue("@Codigo", codigo ?? "");
                command.Parameters.AddWithValue("@IdFamilia", idFamilia ?? -1);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public int GetIdPlantillaEtiquetaFamilia(int idArticulo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT TOP(1) F.IdPlantillaEtiqueta FROM Familia F INNER JOIN ArticulosFamilia AF ON AF.IdFamilia = F.IdFamilia WHERE AF.IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                return GetInt(command.ExecuteScalar());
            }
        }

        public int GetNumeroArticulosFamilia(int idFamilia)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdArticulo) FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia", connection);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                return GetInt(command.ExecuteScalar());
            }
        }

        public List<int> GetIdsArticulosFamilia(int idFamilia, bool ordenarPorPosicion)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia" + (ordenarPorPosicion ? " ORDER BY Posicion" : ""), connection);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                return LeerIds(command);
            }
        }

        public short GetEstiloFamilia(int idSeccion, int idFamilia)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT IdEstiloFamilia FROM EstiloFamilia WHERE IdSeccion = @IdSeccion AND IdFamilia = @IdFamilia", connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                return (short)GetInt(command.ExecuteScalar());
            }
        }

        #endregion

        #region Métodos de Articulos

        /// <summary>
        /// Con IncluirReferencias se cargan también sus referencias (de un mostrador si se indica).
        /// </summary>
        public IList<Articulo> GetArticulos(FiltroArticulo filtro)
        {
            List<Articulo> articulos = new List<Articulo>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperArticulo.GetSelect(filtro), connection);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                        articulos.Add(SqlHelperArticulo.Build(dr, filtro));
                }
            }

            if (filtro.IncluirReferencias)
            {
                foreach (Articulo articulo in articulos)
                    CargarReferencias(articulo, filtro.IdSeccionFamilia);
            }
            return articulos;
        }

        /// <summary>
        /// Botones de venta de una familia, en su orden, con el estilo de la familia en el mostrador
        /// (o el del filtro) y la referencia del artículo en ese mostrador.
        /// </summary>
        public IList<Articulo> GetArticulosVenta(FiltroArticuloVenta filtro)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT A.IdArticulo, CAST(ISNULL(EF.IdEstiloFamilia, 0) AS smallint), CAST(AF.Posicion AS smallint), A.Descripcion, A.Color, AI.Imagen,");
            sql.AppendLine("       (SELECT TOP(1) AR.Referencia FROM ArticuloReferencia AR WHERE AR.IdArticulo = A.IdArticulo AND AR.IdSeccion = @IdSeccion)");
            sql.AppendLine("FROM ArticulosFamilia AF");
            sql.AppendLine("INNER JOIN Articulo A ON A.IdArticulo = AF.IdArticulo");
            sql.AppendLine("LEFT JOIN ArticuloImagen AI ON AI.IdArticulo = A.IdArticulo");
            sql.AppendLine("LEFT JOIN EstiloFamilia EF ON EF.IdFamilia = AF.IdFamilia AND EF.IdSeccion = @IdSeccion");
            sql.AppendLine("WHERE AF.IdFamilia = @IdFamilia AND IsNull(A.IsDescatalogado,'False') = 'False'");
            sql.AppendLine("ORDER BY AF.Posicion");

            List<Articulo> articulos = new List<Articulo>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@IdSeccion", filtro.IdSeccionFamilia);
                command.Parameters.AddWithValue("@IdFamilia", filtro.IdFamilia);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        Articulo articulo = SqlHelperArticulo.BuildArticuloAutoservicio(dr);
                        if (filtro.IdEstilo.HasValue)
                            articulo.IdEstilo = filtro.IdEstilo.Value;
                        articulos.Add(articulo);
                    }
                }
            }

            return articulos;
        }

        public IList<ArticuloImagen> GetImagenesArticulos(FiltroArticulo filtro)
        {
            List<ArticuloImagen> imagenes = new List<ArticuloImagen>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperArticuloImagen.GetSelect(filtro), connection);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                        imagenes.Add(SqlHelperArticuloImagen.Build(dr));
                }
            }

            return imagenes;
        }

        public ArticuloImagen GetImagenArticulo(int idArticulo)
        {
            ArticuloImagen imagen = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperArticuloImagen.GetSelect(idArticulo), connection);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                        imagen = SqlHelperArticuloImagen.Build(dr);
                }
            }

            return imagen;
        }

        public Articulo GetCabeceraArticulo(int idArticulo)
        {
            return LeerCabecera(SqlHelperArticulo.GetSelectCabecera(idArticulo));
        }

        public Articulo GetCabeceraArticulo(string codigoArticulo)
        {
            return LeerCabecera(SqlHelperArticulo.GetSelectCabecera(codigoArticulo));
        }

        public Articulo GetArticulo(int idArticulo)
        {
            Articulo articulo = GetCabeceraArticulo(idArticulo);
            if (articulo != null)
            {
                LoadInfoEdicion(articulo);
                articulo.ClearState();
            }
            return articulo;
        }

        /// <summary>
        /// Busca un artículo no descatalogado por código, por referencia en el mostrador o por
        /// código de barras.
        /// </summary>
        public ResultBusquedaArticulo BuscarArticulo(TipoBusquedaArticulo tipoBusqueda, string textoABuscar, int idSeccion)
        {
            ResultBusquedaArticulo result = new ResultBusquedaArticulo();
            result.TipoBusqueda = tipoBusqueda;
            result.TextoABuscar = textoABuscar;

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT TOP(1) A.IdArticulo, A.Descripcion,");
            sql.AppendLine("       (SELECT TOP(1) R.Referencia FROM ArticuloReferencia R WHERE R.IdArticulo = A.IdArticulo AND R.IdSeccion = @IdSeccion)");
            sql.AppendLine("FROM Articulo A");
            switch (tipoBusqueda)
            {
                case TipoBusquedaArticulo.Referencia:
                    sql.AppendLine("INNER JOIN ArticuloReferencia AR ON AR.IdArticulo = A.IdArticulo AND AR.IdSeccion = @IdSeccion AND AR.Referencia = @Texto");
                    break;
                case TipoBusquedaArticulo.CodigoBarras:
                    sql.AppendLine("INNER JOIN CodigoBarra CB ON CB.IdArticulo = A.IdArticulo AND CB.CodigoBarra = @Texto");
                    break;
                case TipoBusquedaArticulo.Descripcion:
                    sql.AppendLine("WHERE A.Descripcion LIKE '%' + @Texto + '%'");
                    break;
                default:
                    sql.AppendLine("WHERE A.Codigo = @Texto");
                    break;
            }
            sql.AppendLine(tipoBusqueda == TipoBusquedaArticulo.Codigo || tipoBusqueda == TipoBusquedaArticulo.Descripcion ? "AND " : "WHERE ");
            sql.AppendLine("IsNull(A.IsDescatalogado,'False') = 'False'");

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.Parameters.AddWithValue("@Texto", textoABuscar ?? "");
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        result.IsArticuloEncontrado = true;
                        result.IdArticulo = DataReaderHelper.GetInt(dr, 0);
                        result.Descripcion = DataReaderHelper.GetString(dr, 1);
                        result.Referencia = DataReaderHelper.GetString(dr, 2);
                    }
                }
            }

            return result;
        }

        public ResultBusquedaDescripcionArticulo BuscarArticuloPorDescripcion(string textoABuscar, int maxNumeroResultados)
        {
            ResultBusquedaDescripcionArticulo result = new ResultBusquedaDescripcionArticulo();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT TOP(@Max) IdArticulo, Descripcion FROM Articulo WHERE IsNull(IsDescatalogado,'False') = 'False' AND Descripcion LIKE '%' + @Texto + '%' ORDER BY Descripcion", connection);
                command.Parameters.AddWithValue("@Max", maxNumeroResultados);
                command.Parameters.AddWithValue("@Texto", textoABuscar ?? "");
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        ArticuloDescripcion descripcion = new ArticuloDescripcion();
                        descripcion.IdArticulo = DataReaderHelper.GetInt(dr, 0);
                        descripcion.Descripcion = DataReaderHelper.GetString(dr, 1);
                        descripcion.ClearState();
                        result.Descripciones.Add(descripcion);
                    }
                }
            }

            return result;
        }

        public List<int> GetIdArticulos(int? idFamilia)
        {
            if (idFamilia != null)
                return GetIdsArticulosFamilia(idFamilia.Value, true);

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT IdArticulo FROM Articulo ORDER BY IdArticulo", connection);
                return LeerIds(command);
            }
        }

        /// <summary>
        /// Guarda el artículo y lo que se edita con él: imagen, stock, códigos de barras,
        /// descripciones, referencias y precios. Un artículo nuevo entra en la familia dada.
        /// </summary>
        public void SaveArticulo(Articulo articulo, Familia familia)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    string sql = SqlHelperArticulo.GetUpdate();
                    bool isNew = articulo.IsNew;
                    if (isNew)
                    {
                        articulo.IdArticulo = GetMaxId("Articulo", "IdArticulo", transaction) + 1;
                        sql = SqlHelperArticulo.GetInsert();
                    }
                    SqlCommand command = new SqlCommand(sql, connection, transaction);
                    SqlHelperArticulo.SetParametrosCommand(command, articulo);
                    command.ExecuteNonQuery();

                    if (isNew && familia != null)
                    {
                        SqlCommand cmFamilia = new SqlCommand("INSERT INTO ArticulosFamilia (IdFamilia, IdArticulo, Posicion) VALUES (@IdFamilia, @IdArticulo, @Posicion)", connection, transaction);
                        cmFamilia.Parameters.AddWithValue("@IdFamilia", familia.IdFamilia);
                        cmFamilia.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                        cmFamilia.Parameters.AddWithValue("@Posicion", articulo.Posicion);
                        cmFamilia.ExecuteNonQuery();
                    }

                    if (articulo.ArticuloImagen != null && (isNew || articulo.ArticuloImagen.IsModified || articulo.ArticuloImagen.IsNew))
                    {
                        articulo.ArticuloImagen.IdArticulo = articulo.IdArticulo;
                        GuardarImagen(articulo.ArticuloImagen, transaction);
                    }

                    // El stock tecleado en la ficha va a la fila del artículo en la tabla Stock del
                    // inventario; sin tocarlo, esa fila queda como la dejan las ventas.
                    if (articulo.Stock.IsModified)
                    {
                        SqlCommand cmStock = new SqlCommand(SqlHelperStock.GetInsertOrUpdate(), connection, transaction);
                        SqlHelperStock.SetParametrosCommand(cmStock, articulo);
                        cmStock.ExecuteNonQuery();
                    }

                    if (articulo.IsInfoEdicionLoaded || isNew)
                    {
                        SqlCommand cmCodigos = new SqlCommand("DELETE FROM CodigoBarra WHERE IdArticulo = @IdArticulo", connection, transaction);
                        cmCodigos.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                        cmCodigos.ExecuteNonQuery();
                        foreach (CodigoBarra codigo in articulo.CodigosBarra)
                        {
                            if (!string.IsNullOrEmpty(codigo.Codigo))
                            {
                                SqlCommand cmInsert = new SqlCommand("INSERT INTO CodigoBarra (IdArticulo, CodigoBarra) VALUES (@IdArticulo, @CodigoBarra)", connection, transaction);
                                cmInsert.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                                cmInsert.Parameters.AddWithValue("@CodigoBarra", codigo.Codigo);
                                cmInsert.ExecuteNonQuery();
                            }
                        }

                        SqlCommand cmDescripciones = new SqlCommand("DELETE FROM ArticuloDescripcion WHERE IdArticulo = @IdArticulo", connection, transaction);
                        cmDescripciones.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                        cmDescripciones.ExecuteNonQuery();
                        foreach (ArticuloDescripcion descripcion in articulo.DescripcionExtendida)
                        {
                            if (!string.IsNullOrEmpty(descripcion.Descripcion))
                            {
                                SqlCommand cmInsert = new SqlCommand("INSERT INTO ArticuloDescripcion (IdArticulo, NumLinea, Descripcion) VALUES (@IdArticulo, @NumLinea, @Descripcion)", connection, transaction);
                                cmInsert.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                                cmInsert.Parameters.AddWithValue("@NumLinea", descripcion.NumLinea);
                                cmInsert.Parameters.AddWithValue("@Descripcion", descripcion.Descripcion);
                                cmInsert.ExecuteNonQuery();
                            }
                        }

                        foreach (ArticuloReferencia referencia in articulo.Referencias)
                        {
                            referencia.IdArticulo = articulo.IdArticulo;
                            GuardarReferencia(referencia.IdSeccion, articulo.IdArticulo, referencia.Referencia, transaction);
                        }

                        GuardarPrecios(articulo, transaction);
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public void DeleteArticulo(int idArticulo)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    SqlCommand command = new SqlCommand();
                    command.Connection = connection;
                    command.Transaction = transaction;
                    command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                    foreach (string tabla in new[] { "ArticulosFamilia", "ArticuloImagen", "ArticuloReferencia", "ArticuloDescripcion", "CodigoBarra", "Precio", "Favorito", "ArticuloAutoservicio", "Stock", "Articulo" })
                    {
                        command.CommandText = "DELETE FROM " + tabla + " WHERE IdArticulo = @IdArticulo";
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public void ChangePosicionArticulo(Familia familia, int posicionInicial, int posicionFinal)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    int idArticulo = 0;
                    SqlCommand command = new SqlCommand("SELECT TOP(1) IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia AND Posicion = @Posicion", connection, transaction);
                    command.Parameters.AddWithValue("@IdFamilia", familia.IdFamilia);
                    command.Parameters.AddWithValue("@Posicion", posicionInicial);
                    idArticulo = ScalarHelper.GetInt(command.ExecuteScalar());
                    CambiarPosicion("ArticulosFamilia", "IdFamilia", familia.IdFamilia, "IdArticulo", idArticulo, posicionInicial, posicionFinal, transaction);

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Guarda la posición de cada artículo de la lista en la familia.
        /// </summary>
        public void ChangePosicionArticulo(int idFamilia, List<Articulo> articulos)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    foreach (Articulo articulo in articulos)
                    {
                        SqlCommand command = new SqlCommand("UPDATE ArticulosFamilia SET Posicion = @Posicion WHERE IdFamilia = @IdFamilia AND IdArticulo = @IdArticulo", connection, transaction);
                        command.Parameters.AddWithValue("@Posicion", articulo.Posicion);
                        command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                        command.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public void MoveArticuloToFamilia(int idNewFamilia, int idOldFamilia, int idArticulo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("UPDATE ArticulosFamilia SET IdFamilia = @IdNewFamilia, Posicion = (SELECT ISNULL(MAX(Posicion), 0) + 1 FROM ArticulosFamilia WHERE IdFamilia = @IdNewFamilia)"
                    + " WHERE IdFamilia = @IdOldFamilia AND IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdNewFamilia", idNewFamilia);
                command.Parameters.AddWithValue("@IdOldFamilia", idOldFamilia);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// El mayor código numérico más uno.
        /// </summary>
        public string GetNextCodigoArticulo()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT ISNULL(MAX(CAST(Codigo AS bigint)), 0) + 1 FROM Articulo WHERE Codigo <> '' AND Codigo NOT LIKE '%[^0-9]%'", connection);
                return GetLong(command.ExecuteScalar()).ToString();
            }
        }

        public int GetNextPosicionArticulo(int idFamilia)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT ISNULL(MAX(Posicion), 0) + 1 FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia", connection);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                return GetInt(command.ExecuteScalar());
            }
        }

        public Articulo GetLastArticuloFamilia(int idFamilia)
        {
            int idArticulo;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT TOP(1) IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia ORDER BY Posicion DESC", connection);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                idArticulo = GetInt(command.ExecuteScalar());
            }

            return idArticulo == 0 ? null : GetArticulo(idArticulo);
        }

        public bool ExisteCodigoArticulo(int? idArticulo, string codigo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdArticulo) FROM Articulo WHERE Codigo = @Codigo AND IdArticulo <> @IdArticulo", connection);
                command.Parameters.AddWithValue("@Codigo", codigo ?? "");
                command.Parameters.AddWithValue("@IdArticulo", idArticulo ?? -1);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public bool ExisteCodigoBarra(int? idArticulo, string codigoBarra)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdArticulo) FROM CodigoBarra WHERE CodigoBarra = @CodigoBarra AND IdArticulo <> @IdArticulo", connection);
                command.Parameters.AddWithValue("@CodigoBarra", codigoBarra ?? "");
                command.Parameters.AddWithValue("@IdArticulo", idArticulo ?? -1);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public bool ExisteIdArticulo(int idArticulo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdArticulo) FROM Articulo WHERE IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public bool ExisteReferenciaArticulo(int idSeccion, string referencia, int idArticulo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdArticulo) FROM ArticuloReferencia WHERE IdSeccion = @IdSeccion AND Referencia = @Referencia AND IdArticulo <> @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.Parameters.AddWithValue("@Referencia", referencia ?? "");
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Carga lo que se edita con el artículo: imagen, códigos de barras, descripciones,
        /// referencias, precios y stock.
        /// </summary>
        public void LoadInfoEdicion(Articulo articulo)
        {
            int idArticulo = articulo.IdArticulo;

            ArticuloImagen imagen = GetImagenArticulo(idArticulo);
            if (imagen != null)
                articulo.ArticuloImagen = imagen;

            articulo.DescripcionExtendida.Clear();
            foreach (ArticuloDescripcion descripcion in GetArticuloDescripcion(idArticulo))
                articulo.DescripcionExtendida.Add(descripcion);

            CargarReferencias(articulo, null);

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                articulo.CodigosBarra.Clear();
                SqlCommand command = new SqlCommand("SELECT CodigoBarra FROM CodigoBarra WHERE IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        CodigoBarra codigo = new CodigoBarra(DataReaderHelper.GetString(dr, 0));
                        codigo.ClearState();
                        articulo.CodigosBarra.Add(codigo);
                    }
                }

                articulo.Precios.Clear();
                command.CommandText = "SELECT P.IdPrecio, P.UnidadesMinimo, P.UnidadesMaximo, P.PrecioDefecto, P.FechaInicioOferta, P.FechaFinOferta, P.PrecioOferta, P.IdTarifa, T.Descripcion"
                    + " FROM Precio P LEFT JOIN Tarifa T ON T.IdTarifa = P.IdTarifa WHERE P.IdArticulo = @IdArticulo ORDER BY P.IdTarifa, P.UnidadesMinimo";
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        Precio precio = SqlHelperPrecio.BuildPrecio(dr);
                        precio.IdTarifa = DataReaderHelper.GetInt(dr, 7);
                        precio.DescripcionTarifa = DataReaderHelper.GetString(dr, 8);
                        precio.IdArticulo = idArticulo;
                        precio.ClearState();
                        articulo.Precios.Add(precio);
                    }
                }

                // El stock, de la tabla Stock del inventario (0 si el artículo no tiene fila).
                command.CommandText = SqlHelperStock.GetSelectStock(idArticulo);
                using (IDataReader dr = command.ExecuteReader())
                {
                    if (dr != null && dr.Read())
                        SqlHelperStock.BuildStock(dr, articulo);
                }
            }
        }

        public void AsignarColorArticulo(int idArticulo, string color)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("UPDATE Articulo SET Color = @Color WHERE IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@Color", (object)color ?? DBNull.Value);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                command.ExecuteNonQuery();
            }
        }

        public void SaveArticuloImagen(ArticuloImagen articuloImagen)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    GuardarImagen(articuloImagen, transaction);

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public List<ArticuloDescripcion> GetArticuloDescripcion(int idArticulo)
        {
            List<ArticuloDescripcion> descripciones = new List<ArticuloDescripcion>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT NumLinea, Descripcion FROM ArticuloDescripcion WHERE IdArticulo = @IdArticulo ORDER BY NumLinea", connection);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        ArticuloDescripcion descripcion = new ArticuloDescripcion();
                        descripcion.IdArticulo = idArticulo;
                        descripcion.NumLinea = (short)DataReaderHelper.GetInt(dr, 0);
                        descripcion.Descripcion = DataReaderHelper.GetString(dr, 1);
                        descripcion.ClearState();
                        descripciones.Add(descripcion);
                    }
                }
            }

            return descripciones;
        }

        #endregion

        #region Métodos de Autoservicio

        public void ImportarArticulosAutoservicio(List<int> idArticulos, short idEstilo)
        {
            Dictionary<int, int> articulos = new Dictionary<int, int>();
            int posicion;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT ISNULL(MAX(Posicion), 0) FROM ArticuloAutoservicio", connection);
                posicion = GetInt(command.ExecuteScalar());
            }

            foreach (int idArticulo in idArticulos)
            {
                if (!articulos.ContainsKey(idArticulo))
                    articulos.Add(idArticulo, ++posicion);
            }
            AddArticuloAutoservicio(articulos, idEstilo);
        }

        public List<Articulo> GetArticulosAutoservicio(int idSeccion)
        {
            return LeerBotones("ArticuloAutoservicio X", "1 = 1", idSeccion, null);
        }

        public Articulo GetArticuloAutoservicio(int idArticulo, int idSeccion)
        {
            List<Articulo> articulos = LeerBotones("ArticuloAutoservicio X", "X.IdArticulo = @IdArticulo", idSeccion, idArticulo);
            return articulos.Count > 0 ? articulos[0] : null;
        }

        public void AddArticuloAutoservicio(int idArticulo, int posicion, short idEstilo)
        {
            Dictionary<int, int> articulos = new Dictionary<int, int>();
            articulos.Add(idArticulo, posicion);
            AddArticuloAutoservicio(articulos, idEstilo);
        }

        /// <summary>
        /// Añade (o recoloca) cada artículo en su posición con el estilo dado.
        /// </summary>
        public void AddArticuloAutoservicio(Dictionary<int, int> articulos, short idEstilo)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("IF EXISTS (SELECT IdArticulo FROM ArticuloAutoservicio WHERE IdArticulo = @IdArticulo)");
            sql.AppendLine("  UPDATE ArticuloAutoservicio SET Posicion = @Posicion, IdEstilo = @IdEstilo WHERE IdArticulo = @IdArticulo");
            sql.AppendLine("ELSE");
            sql.AppendLine("  INSERT INTO ArticuloAutoservicio (IdArticulo, Posicion, IdEstilo) VALUES (@IdArticulo, @Posicion, @IdEstilo)");

            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    foreach (KeyValuePair<int, int> articulo in articulos)
                    {
                        SqlCommand command = new SqlCommand(sql.ToString(), connection, transaction);
                        command.Parameters.AddWithValue("@IdArticulo", articulo.Key);
                        command.Parameters.AddWithValue("@Posicion", (short)articulo.Value);
                        command.Parameters.AddWithValue("@IdEstilo", idEstilo);
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public void RemoveArticuloAutoservicio(Articulo articulo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("DELETE FROM ArticuloAutoservicio WHERE IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                command.ExecuteNonQuery();
            }
        }

        public void RemoveAllArticulosAutoservicio()
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("DELETE FROM ArticuloAutoservicio", connection);
                command.ExecuteNonQuery();
            }
        }

        public void UpdateEstiloArticulosAutoservicio(short idEstilo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("UPDATE ArticuloAutoservicio SET IdEstilo = @IdEstilo", connection);
                command.Parameters.AddWithValue("@IdEstilo", idEstilo);
                command.ExecuteNonQuery();
            }
        }

        public void UpdatePosicionArticuloAutoservicio(Dictionary<int, int> posiciones)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    foreach (KeyValuePair<int, int> posicion in posiciones)
                    {
                        SqlCommand command = new SqlCommand("UPDATE ArticuloAutoservicio SET Posicion = @Posicion WHERE IdArticulo = @IdArticulo", connection, transaction);
                        command.Parameters.AddWithValue("@Posicion", (short)posicion.Value);
                        command.Parameters.AddWithValue("@IdArticulo", posicion.Key);
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        #endregion

        #region Métodos de Favoritos

        public List<Articulo> GetFavoritos(int idSeccion)
        {
            return LeerBotones("Favorito X", "X.IdSeccion = @IdSeccion", idSeccion, null);
        }

        public Articulo GetFavorito(int idArticulo, int idSeccion)
        {
            List<Articulo> articulos = LeerBotones("Favorito X", "X.IdSeccion = @IdSeccion AND X.IdArticulo = @IdArticulo", idSeccion, idArticulo);
            return articulos.Count > 0 ? articulos[0] : null;
        }

        public void RemoveFavorito(int idSeccion, Articulo articulo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("DELETE FROM Favorito WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                command.ExecuteNonQuery();
            }
        }

        public void AddFavorito(int idSeccion, int idArticulo, int posicion, short idEstilo)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("IF EXISTS (SELECT IdArticulo FROM Favorito WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo)");
            sql.AppendLine("  UPDATE Favorito SET Posicion = @Posicion, IdEstilo = @IdEstilo WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo");
            sql.AppendLine("ELSE");
            sql.AppendLine("  INSERT INTO Favorito (IdSeccion, IdArticulo, Posicion, IdEstilo) VALUES (@IdSeccion, @IdArticulo, @Posicion, @IdEstilo)");

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                command.Parameters.AddWithValue("@Posicion", (short)posicion);
                command.Parameters.AddWithValue("@IdEstilo", idEstilo);
                command.ExecuteNonQuery();
            }
        }

        public void UpdateEstiloFavoritos(short idEstilo, int idSeccion)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("UPDATE Favorito SET IdEstilo = @IdEstilo WHERE IdSeccion = @IdSeccion", connection);
                command.Parameters.AddWithValue("@IdEstilo", idEstilo);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                command.ExecuteNonQuery();
            }
        }

        public void UpdatePosicionFavoritos(int idSeccion, Dictionary<int, int> posiciones)
        {
            SqlTransaction transaction = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                try
                {
                    transaction = connection.BeginTransaction();

                    foreach (KeyValuePair<int, int> posicion in posiciones)
                    {
                        SqlCommand command = new SqlCommand("UPDATE Favorito SET Posicion = @Posicion WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo", connection, transaction);
                        command.Parameters.AddWithValue("@Posicion", (short)posicion.Value);
                        command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                        command.Parameters.AddWithValue("@IdArticulo", posicion.Key);
                        command.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    if (transaction != null)
                        transaction.Rollback();
                    throw;
                }
            }
        }

        public bool IsFavoritosDirty(long oldAnchor, long idSeccion)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.Favorito, @OldAnchor) CT WHERE CT.IdSeccion = @IdSeccion", connection);
                command.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                command.Parameters.AddWithValue("@IdSeccion", (int)idSeccion);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public bool ExistenFavoritos(int idSeccion)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(IdArticulo) FROM Favorito WHERE IdSeccion = @IdSeccion", connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        #endregion

        #region Otros Métodos

        public PrecioArticulo GetPrecioArticulo(int idArticulo, int idTarifa)
        {
            PrecioArticulo precioArticulo = new PrecioArticulo();
            precioArticulo.IdTarifa = idTarifa;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperPrecio.GetSelectPreciosArticulo(), connection);
                command.Parameters.AddWithValue("@IdTarifa", idTarifa);
                command.Parameters.AddWithValue("@IdArticulo", idArticulo);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        Precio precio = SqlHelperPrecio.BuildPrecio(dr);
                        precio.IdTarifa = idTarifa;
                        precio.IdArticulo = idArticulo;
                        precio.ClearState();
                        precioArticulo.Precios.Add(precio);
                    }
                }
            }

            return precioArticulo;
        }

        /// <summary>
        /// Precios de una tarifa para los artículos de una familia (o de todos); un artículo sin
        /// precio en la tarifa sale con un precio en blanco (IdPrecio 0).
        /// </summary>
        public List<Precio> GetPreciosFamilia(int? idFamilia, int idTarifa)
        {
            List<Precio> precios = new List<Precio>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(SqlHelperPrecio.GetSelectPreciosFamilia(idFamilia != null), connection);
                command.Parameters.AddWithValue("@IdTarifa", idTarifa);
                if (idFamilia != null)
                    command.Parameters.AddWithValue("@IdFamilia", idFamilia.Value);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        Precio precio = SqlHelperPrecio.BuildPrecio(dr);
                        precio.IdTarifa = idTarifa;
                        precio.IdArticulo = DataReaderHelper.GetInt(dr, 7);
                        precio.CodigoArticulo = DataReaderHelper.GetString(dr, 8);
                        precio.DescripcionArticulo = DataReaderHelper.GetString(dr, 9);
                        precio.TipoVenta = DataReaderHelper.GetSmallInt(dr, 10);
                        precio.ClearState();
                        precios.Add(precio);
                    }
                }
            }

            return precios;
        }

        public short GetTipoEtiquetaArticulo(long idArticulo)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT TipoEtiqueta FROM Articulo WHERE IdArticulo = @IdArticulo", connection);
                command.Parameters.AddWithValue("@IdArticulo", (int)idArticulo);
                return (short)GetInt(command.ExecuteScalar());
            }
        }

        public bool IsCacheFamiliaDirty(int idFamilia, long oldAnchor)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.ArticulosFamilia, @OldAnchor) CT WHERE CT.IdFamilia = @IdFamilia", connection);
                command.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                command.Parameters.AddWithValue("@IdFamilia", idFamilia);
                if (GetInt(command.ExecuteScalar()) > 0)
                    return true;

                command.CommandText = "SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.Articulo, @OldAnchor) CT WHERE CT.IdArticulo IN (SELECT IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia)";
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public bool IsListaFamiliasDirty(int idSeccion, long oldAnchor)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(CT.IdFamilia) FROM CHANGETABLE(CHANGES dbo.FamiliasSeccion, @OldAnchor) CT WHERE CT.IdSeccion = @IdSeccion", connection);
                command.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                if (GetInt(command.ExecuteScalar()) > 0)
                    return true;

                command.CommandText = "SELECT COUNT(CT.IdFamilia) FROM CHANGETABLE(CHANGES dbo.Familia, @OldAnchor) CT WHERE CT.IdFamilia IN (SELECT IdFamilia FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion)";
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        public bool IsArticulosAutoservicioDirty(long oldAnchor)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.ArticuloAutoservicio, @OldAnchor) CT", connection);
                command.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Cambios en los artículos de las familias del mostrador o en sus referencias en él.
        /// </summary>
        public bool IsArticulosSeccionDirty(int idSeccion, long oldAnchor)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.Articulo, @OldAnchor) CT WHERE CT.IdArticulo IN"
                    + " (SELECT AF.IdArticulo FROM ArticulosFamilia AF INNER JOIN FamiliasSeccion FS ON FS.IdFamilia = AF.IdFamilia WHERE FS.IdSeccion = @IdSeccion)", connection);
                command.Parameters.AddWithValue("@OldAnchor", oldAnchor);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                if (GetInt(command.ExecuteScalar()) > 0)
                    return true;

                command.CommandText = "SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.ArticuloReferencia, @OldAnchor) CT WHERE CT.IdSeccion = @IdSeccion";
                return GetInt(command.ExecuteScalar()) > 0;
            }
        }

        #endregion

        #region Auxiliares

        /// <summary>
        /// Entero de un ExecuteScalar: 0 si no hay fila o el valor es nulo.
        /// </summary>
        private static int GetInt(object valor)
        {
            return valor == null || valor == DBNull.Value ? 0 : Convert.ToInt32(valor);
        }

        private static long GetLong(object valor)
        {
            return valor == null || valor == DBNull.Value ? 0 : Convert.ToInt64(valor);
        }

        /// <summary>
        /// Ids de la primera columna de la consulta.
        /// </summary>
        private List<int> LeerIds(SqlCommand command)
        {
            List<int> ids = new List<int>();
            using (IDataReader dr = command.ExecuteReader())
            {
                while (dr != null && dr.Read())
                    ids.Add(DataReaderHelper.GetInt(dr, 0));
            }
            return ids;
        }

        private List<Seccion> LeerSecciones(SqlCommand command, FiltroSeccion filtro)
        {
            List<Seccion> secciones = new List<Seccion>();
            using (IDataReader dr = command.ExecuteReader())
            {
                while (dr != null && dr.Read())
                    secciones.Add(SqlHelperSeccion.Build(dr, filtro));
            }
            return secciones;
        }

        private List<Familia> LeerFamilias(SqlCommand command, FiltroFamilia filtro)
        {
            List<Familia> familias = new List<Familia>();
            using (IDataReader dr = command.ExecuteReader())
            {
                while (dr != null && dr.Read())
                    familias.Add(SqlHelperFamilia.Build(dr, filtro));
            }
            return familias;
        }

        private Articulo LeerCabecera(string sql)
        {
            Articulo articulo = null;

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql, connection);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                        articulo = SqlHelperArticulo.Build(dr, null);
                }
            }

            return articulo;
        }

        /// <summary>
        /// Botones (favoritos o autoservicio) en el formato de BuildArticuloAutoservicio, con la
        /// referencia del artículo en el mostrador; con idArticulo, la condición lo filtra.
        /// </summary>
        private List<Articulo> LeerBotones(string tabla, string condicion, int idSeccion, int? idArticulo)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT A.IdArticulo, X.IdEstilo, X.Posicion, A.Descripcion, A.Color, AI.Imagen,");
            sql.AppendLine("       (SELECT TOP(1) AR.Referencia FROM ArticuloReferencia AR WHERE AR.IdArticulo = A.IdArticulo AND AR.IdSeccion = @IdSeccion)");
            sql.AppendLine("FROM " + tabla);
            sql.AppendLine("INNER JOIN Articulo A ON A.IdArticulo = X.IdArticulo");
            sql.AppendLine("LEFT JOIN ArticuloImagen AI ON AI.IdArticulo = A.IdArticulo");
            sql.AppendLine("WHERE " + condicion);
            sql.AppendLine("ORDER BY X.Posicion");

            List<Articulo> articulos = new List<Articulo>();

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                command.Parameters.AddWithValue("@IdSeccion", idSeccion);
                if (idArticulo != null)
                    command.Parameters.AddWithValue("@IdArticulo", idArticulo.Value);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                        articulos.Add(SqlHelperArticulo.BuildArticuloAutoservicio(dr));
                }
            }

            return articulos;
        }

        private void CargarReferencias(Articulo articulo, int? idSeccion)
        {
            articulo.Referencias.Clear();
            string sql = "SELECT IdSeccion, Referencia FROM ArticuloReferencia WHERE IdArticulo = @IdArticulo" + (idSeccion != null ? " AND IdSeccion = @IdSeccion" : "");

            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql, connection);
                command.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                if (idSeccion != null)
                    command.Parameters.AddWithValue("@IdSeccion", idSeccion.Value);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr != null && dr.Read())
                    {
                        ArticuloReferencia referencia = new ArticuloReferencia(DataReaderHelper.GetString(dr, 1));
                        referencia.IdSeccion = DataReaderHelper.GetInt(dr, 0);
                        referencia.IdArticulo = articulo.IdArticulo;
                        referencia.ClearState();
                        articulo.Referencias.Add(referencia);
                    }
                }
            }
        }

        private void GuardarReferencia(int idSeccion, int idArticulo, string referencia, SqlTransaction transaction)
        {
            SqlCommand command = new SqlCommand("DELETE FROM ArticuloReferencia WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo", transaction.Connection, transaction);
            command.Parameters.AddWithValue("@IdSeccion", idSeccion);
            command.Parameters.AddWithValue("@IdArticulo", idArticulo);
            command.Parameters.AddWithValue("@Referencia", referencia ?? "");
            command.ExecuteNonQuery();

            if (!string.IsNullOrEmpty(referencia))
            {
                command.CommandText = "INSERT INTO ArticuloReferencia (IdSeccion, IdArticulo, Referencia) VALUES (@IdSeccion, @IdArticulo, @Referencia)";
                command.ExecuteNonQuery();
            }
        }

        private void GuardarImagen(ArticuloImagen imagen, SqlTransaction transaction)
        {
            SqlCommand cmDelete = new SqlCommand("DELETE FROM ArticuloImagen WHERE IdArticulo = @IdArticulo", transaction.Connection, transaction);
            cmDelete.Parameters.AddWithValue("@IdArticulo", imagen.IdArticulo);
            cmDelete.ExecuteNonQuery();

            if (imagen.Imagen != null)
            {
                SqlCommand command = new SqlCommand(SqlHelperArticuloImagen.GetInsert(), transaction.Connection, transaction);
                SqlHelperArticuloImagen.SetParametrosCommand(command, imagen);
                command.ExecuteNonQuery();
            }
            imagen.ClearState();
        }

        /// <summary>
        /// Precios nuevos, modificados y borrados del artículo.
        /// </summary>
        private void GuardarPrecios(Articulo articulo, SqlTransaction transaction)
        {
            foreach (Precio precio in articulo.Precios)
            {
                precio.IdArticulo = articulo.IdArticulo;
                if (precio.IsDeleted)
                {
                    SqlCommand command = new SqlCommand("DELETE FROM Precio WHERE IdPrecio = @IdPrecio", transaction.Connection, transaction);
                    command.Parameters.AddWithValue("@IdPrecio", precio.IdPrecio);
                    command.ExecuteNonQuery();
                }
                else if (precio.IsNew || precio.IdPrecio == 0)
                {
                    precio.IdPrecio = GetMaxId("Precio", "IdPrecio", transaction) + 1;
                    SqlCommand command = new SqlCommand(SqlHelperPrecio.GetInsert(), transaction.Connection, transaction);
                    SqlHelperPrecio.SetParametrosCommand(command, precio);
                    command.ExecuteNonQuery();
                }
                else if (precio.IsModified)
                {
                    SqlCommand command = new SqlCommand(SqlHelperPrecio.GetUpdate(), transaction.Connection, transaction);
                    SqlHelperPrecio.SetParametrosCommand(command, precio);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Mueve un elemento de la posición inicial a la final dentro de su grupo y desplaza los de
        /// en medio una posición.
        /// </summary>
        private void CambiarPosicion(string tabla, string columnaGrupo, int idGrupo, string columnaElemento, int idElemento,
            int posicionInicial, int posicionFinal, SqlTransaction transaction)
        {
            string desplazar = posicionInicial < posicionFinal
                ? "Posicion = Posicion - 1 WHERE Posicion > @Inicial AND Posicion <= @Final"
                : "Posicion = Posicion + 1 WHERE Posicion >= @Final AND Posicion < @Inicial";

            SqlCommand command = new SqlCommand(string.Format("UPDATE {0} SET {1} AND {2} = @IdGrupo AND {3} <> @IdElemento", tabla, desplazar, columnaGrupo, columnaElemento), transaction.Connection, transaction);
            command.Parameters.AddWithValue("@IdGrupo", idGrupo);
            command.Parameters.AddWithValue("@IdElemento", idElemento);
            command.Parameters.AddWithValue("@Inicial", posicionInicial);
            command.Parameters.AddWithValue("@Final", posicionFinal);
            command.ExecuteNonQuery();

            command.CommandText = string.Format("UPDATE {0} SET Posicion = @Final WHERE {1} = @IdGrupo AND {2} = @IdElemento", tabla, columnaGrupo, columnaElemento);
            command.ExecuteNonQuery();
        }

        #endregion
    }
}
