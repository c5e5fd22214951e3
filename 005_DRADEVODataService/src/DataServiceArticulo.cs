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
    /// referencias por mostrador, códigos de barras, descripciones, precios, favoritos y artículos
    /// de autoservicio.
    /// </summary>
    public class DataServiceArticulo : DataServiceLocal, IDataServiceArticulo
    {
        #region Métodos de Secciones

        public IList<Seccion> GetSecciones(FiltroSeccion filtro)
        {
            return LeerSecciones(SqlHelperSeccion.GetSelect(filtro), filtro, c =>
            {
                if (!string.IsNullOrEmpty(filtro.Nombre))
                    c.Parameters.AddWithValue("@Nombre", filtro.Nombre);
            });
        }

        /// <summary>
        /// El mostrador del terminal, o null si no tiene.
        /// </summary>
        public Seccion GetSeccionDefecto()
        {
            FiltroSeccion filtro = new FiltroSeccion();
            IList<Seccion> secciones = LeerSecciones(SqlHelperSeccion.GetSelect(filtro) + "WHERE S.IdSeccion = (SELECT TOP(1) IdSeccion FROM Terminal)", filtro, c => { });
            return secciones.Count > 0 ? secciones[0] : null;
        }

        public int GetIdPrimeraSeccion()
        {
            return ScalarInt("SELECT TOP(1) IdSeccion FROM Seccion ORDER BY IdSeccion");
        }

        public List<int> GetIdSeccionesUsuario(int idUsuario)
        {
            return LeerIds("SELECT IdSeccion FROM UsuariosSeccion WHERE IdUsuario = @IdUsuario ORDER BY Posicion", c => c.Parameters.AddWithValue("@IdUsuario", idUsuario));
        }

        public void SaveSeccion(Seccion seccion)
        {
            EnTransaccion(transaction =>
            {
                string sql = SqlHelperSeccion.GetUpdate();
                if (seccion.IsNew)
                {
                    seccion.IdSeccion = GetMaxId("Seccion", "IdSeccion", transaction) + 1;
                    sql = SqlHelperSeccion.GetInsert();
                }
                SqlCommand command = new SqlCommand(sql, transaction.Connection, transaction);
                SqlHelperSeccion.SetParametrosCommand(command, seccion);
                command.ExecuteNonQuery();
                // Los vendedores se guardan solo si la ficha los cargó.
                if (seccion.AreUsuariosLoaded)
                {
                    Ejecutar("DELETE FROM UsuariosSeccion WHERE IdSeccion = @IdSeccion", transaction, c => c.Parameters.AddWithValue("@IdSeccion", seccion.IdSeccion));
                    foreach (Usuario usuario in seccion.Usuarios)
                        Ejecutar("INSERT INTO UsuariosSeccion(IdUsuario, IdSeccion, Posicion) VALUES(@IdUsuario, @IdSeccion, @Posicion)", transaction, c =>
                        {
                            c.Parameters.AddWithValue("@IdUsuario", usuario.IdUsuario);
                            c.Parameters.AddWithValue("@IdSeccion", seccion.IdSeccion);
                            c.Parameters.AddWithValue("@Posicion", usuario.Posicion);
                        });
                }
            });
            seccion.ClearState();
        }

        public void DeleteSeccion(Seccion seccion)
        {
            EnTransaccion(transaction =>
            {
                foreach (string tabla in new[] { "FamiliasSeccion", "UsuariosSeccion", "EstiloFamilia", "Favorito", "ArticuloReferencia", "Seccion" })
                    Ejecutar("DELETE FROM " + tabla + " WHERE IdSeccion = @IdSeccion", transaction, c => c.Parameters.AddWithValue("@IdSeccion", seccion.IdSeccion));
            });
        }

        /// <summary>
        /// La familia entra al final del mostrador.
        /// </summary>
        public void AddFamiliaToSeccion(int idSeccion, int idFamilia)
        {
            Ejecutar("INSERT INTO FamiliasSeccion (IdSeccion, IdFamilia, Posicion) SELECT @IdSeccion, @IdFamilia, ISNULL(MAX(Posicion), 0) + 1 FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion",
                null, c => { c.Parameters.AddWithValue("@IdSeccion", idSeccion); c.Parameters.AddWithValue("@IdFamilia", idFamilia); });
        }

        public void RemoveFamiliaFromSeccion(int idSeccion, int idFamilia)
        {
            EnTransaccion(transaction =>
            {
                foreach (string tabla in new[] { "FamiliasSeccion", "EstiloFamilia" })
                    Ejecutar("DELETE FROM " + tabla + " WHERE IdSeccion = @IdSeccion AND IdFamilia = @IdFamilia", transaction,
                        c => { c.Parameters.AddWithValue("@IdSeccion", idSeccion); c.Parameters.AddWithValue("@IdFamilia", idFamilia); });
            });
        }

        public bool IsSeccionConFamilias(int idSeccion)
        {
            return ScalarInt("SELECT COUNT(IdFamilia) FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion", c => c.Parameters.AddWithValue("@IdSeccion", idSeccion)) > 0;
        }

        public List<Seccion> GetSeccionesContainsFamilia(int idFamilia)
        {
            FiltroSeccion filtro = new FiltroSeccion();
            return LeerSecciones(SqlHelperSeccion.GetSelect(filtro) + "WHERE S.IdSeccion IN (SELECT IdSeccion FROM FamiliasSeccion WHERE IdFamilia = @IdFamilia)",
                filtro, c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
        }

        public Dictionary<int, List<string>> GetReferenciasSeccion(int idSeccion)
        {
            Dictionary<int, List<string>> referencias = new Dictionary<int, List<string>>();
            Leer("SELECT IdArticulo, Referencia FROM ArticuloReferencia WHERE IdSeccion = @IdSeccion", c => c.Parameters.AddWithValue("@IdSeccion", idSeccion), dr =>
            {
                int idArticulo = DataReaderHelper.GetInt(dr, 0);
                if (!referencias.ContainsKey(idArticulo))
                    referencias.Add(idArticulo, new List<string>());
                referencias[idArticulo].Add(DataReaderHelper.GetString(dr, 1));
            });
            return referencias;
        }

        /// <summary>
        /// Cada artículo queda con la referencia dada en el mostrador (ninguna si está vacía).
        /// </summary>
        public void SaveReferenciasSeccion(int idSeccion, Dictionary<int, string> articuloReferencia)
        {
            EnTransaccion(transaction =>
            {
                foreach (KeyValuePair<int, string> par in articuloReferencia)
                    GuardarReferencia(idSeccion, par.Key, par.Value, transaction);
            });
        }

        public bool ExisteCodigoSeccion(int idSeccion, int codigo)
        {
            return ScalarInt("SELECT COUNT(IdSeccion) FROM Seccion WHERE Codigo = @Codigo AND IdSeccion <> @IdSeccion",
                c => { c.Parameters.AddWithValue("@Codigo", codigo); c.Parameters.AddWithValue("@IdSeccion", idSeccion); }) > 0;
        }

        public int GetNextCodigoSeccion()
        {
            return ScalarInt("SELECT ISNULL(MAX(Codigo), 0) + 1 FROM Seccion");
        }

        #endregion

        #region Métodos de Familias

        public IList<Familia> GetFamilias(FiltroFamilia filtro)
        {
            return LeerFamilias(SqlHelperFamilia.GetSelect(filtro), filtro, c => { });
        }

        public Familia GetFamiliaById(int idFamilia)
        {
            IList<Familia> familias = LeerFamilias(SqlHelperFamilia.GetSelectPorId(), null, c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
            return familias.Count > 0 ? familias[0] : null;
        }

        public IList<Familia> GetFamiliasPorDescripcion(string textoABuscar)
        {
            bool isFiltroVacio = string.IsNullOrEmpty(textoABuscar);
            return LeerFamilias(SqlHelperFamilia.GetSelectPorDescripcion(isFiltroVacio), null, c =>
            {
                if (!isFiltroVacio)
                    c.Parameters.AddWithValue("@descripcion", "%" + textoABuscar + "%");
            });
        }

        public IList<Familia> GetFamiliasSinSeccion()
        {
            string sql = string.Format("SELECT {0} FROM Familia F WHERE F.IdFamilia NOT IN (SELECT IdFamilia FROM FamiliasSeccion) ORDER BY F.Descripcion",
                SqlHelperFamilia.GetDataMap().GetSelectFields("F"));
            return LeerFamilias(sql, null, c => { });
        }

        /// <summary>
        /// -1 cuando no hay ninguna familia (en la sección).
        /// </summary>
        public int GetIdPrimeraFamilia(int? idSeccion)
        {
            object id = idSeccion == null ? Scalar("SELECT TOP(1) IdFamilia FROM Familia ORDER BY Descripcion", c => { })
                : Scalar("SELECT TOP(1) IdFamilia FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion ORDER BY Posicion", c => c.Parameters.AddWithValue("@IdSeccion", idSeccion.Value));
            return id == null || id == DBNull.Value ? -1 : Convert.ToInt32(id);
        }

        public Familia GetFamiliaContainsArticulo(int idArticulo)
        {
            string sql = string.Format("SELECT TOP(1) {0} FROM Familia F INNER JOIN ArticulosFamilia AF ON AF.IdFamilia = F.IdFamilia WHERE AF.IdArticulo = @IdArticulo",
                SqlHelperFamilia.GetDataMap().GetSelectFields("F"));
            IList<Familia> familias = LeerFamilias(sql, null, c => c.Parameters.AddWithValue("@IdArticulo", idArticulo));
            return familias.Count > 0 ? familias[0] : null;
        }

        public void SaveFamilia(Familia familia)
        {
            EnTransaccion(transaction =>
            {
                string sql = SqlHelperFamilia.GetUpdate();
                if (familia.IsNew)
                {
                    familia.IdFamilia = GetMaxId("Familia", "IdFamilia", transaction) + 1;
                    sql = SqlHelperFamilia.GetInsert();
                }
                SqlCommand command = new SqlCommand(sql, transaction.Connection, transaction);
                SqlHelperFamilia.SetParametrosCommand(command, familia);
                command.ExecuteNonQuery();
            });
            familia.ClearState();
        }

        public void DeleteFamilia(int idFamilia)
        {
            EnTransaccion(transaction =>
            {
                foreach (string tabla in new[] { "ArticulosFamilia", "FamiliasSeccion", "EstiloFamilia", "Familia" })
                    Ejecutar("DELETE FROM " + tabla + " WHERE IdFamilia = @IdFamilia", transaction, c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
            });
        }

        /// <summary>
        /// Lleva la familia de la posición inicial a la final y desplaza las de en medio.
        /// </summary>
        public void ChangePosicionFamilia(int idSeccion, int idFamilia, int posicionInicial, int posicionFinal)
        {
            EnTransaccion(transaction => CambiarPosicion("FamiliasSeccion", "IdSeccion", idSeccion, "IdFamilia", idFamilia, posicionInicial, posicionFinal, transaction));
        }

        public void MoveFamiliaToSeccion(int idFamilia, int idOldSeccion, int idNewSeccion)
        {
            EnTransaccion(transaction =>
            {
                Action<SqlCommand> parametros = c =>
                {
                    c.Parameters.AddWithValue("@IdFamilia", idFamilia);
                    c.Parameters.AddWithValue("@IdOldSeccion", idOldSeccion);
                    c.Parameters.AddWithValue("@IdNewSeccion", idNewSeccion);
                };
                Ejecutar("UPDATE FamiliasSeccion SET IdSeccion = @IdNewSeccion, Posicion = (SELECT ISNULL(MAX(Posicion), 0) + 1 FROM FamiliasSeccion WHERE IdSeccion = @IdNewSeccion)"
                    + " WHERE IdSeccion = @IdOldSeccion AND IdFamilia = @IdFamilia", transaction, parametros);
                Ejecutar("DELETE FROM EstiloFamilia WHERE IdSeccion = @IdOldSeccion AND IdFamilia = @IdFamilia", transaction, parametros);
            });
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
            Ejecutar(sql.ToString(), null, c =>
            {
                c.Parameters.AddWithValue("@IdSeccion", idSeccion);
                c.Parameters.AddWithValue("@IdFamilia", idFamilia);
                c.Parameters.AddWithValue("@IdEstiloFamilia", idEstiloFamilia);
            });
        }

        public List<int> GetIdSeccionesFamilia(int idFamilia)
        {
            return LeerIds("SELECT IdSeccion FROM FamiliasSeccion WHERE IdFamilia = @IdFamilia", c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
        }

        /// <summary>
        /// El mayor código numérico más uno.
        /// </summary>
        public string GetNextCodigoFamilia()
        {
            return ScalarLong("SELECT ISNULL(MAX(CAST(Codigo AS bigint)), 0) + 1 FROM Familia WHERE Codigo <> '' AND Codigo NOT LIKE '%[^0-9]%'").ToString();
        }

        public bool ExisteCodigoFamilia(int? idFamilia, string codigo)
        {
            return ScalarInt("SELECT COUNT(IdFamilia) FROM Familia WHERE Codigo = @Codigo AND IdFamilia <> @IdFamilia",
                c => { c.Parameters.AddWithValue("@Codigo", codigo ?? ""); c.Parameters.AddWithValue("@IdFamilia", idFamilia ?? -1); }) > 0;
        }

        public int GetIdPlantillaEtiquetaFamilia(int idArticulo)
        {
            return ScalarInt("SELECT TOP(1) F.IdPlantillaEtiqueta FROM Familia F INNER JOIN ArticulosFamilia AF ON AF.IdFamilia = F.IdFamilia WHERE AF.IdArticulo = @IdArticulo",
                c => c.Parameters.AddWithValue("@IdArticulo", idArticulo));
        }

        public int GetNumeroArticulosFamilia(int idFamilia)
        {
            return ScalarInt("SELECT COUNT(IdArticulo) FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia", c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
        }

        public List<int> GetIdsArticulosFamilia(int idFamilia, bool ordenarPorPosicion)
        {
            return LeerIds("SELECT IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia" + (ordenarPorPosicion ? " ORDER BY Posicion" : ""),
                c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
        }

        public short GetEstiloFamilia(int idSeccion, int idFamilia)
        {
            return (short)ScalarInt("SELECT IdEstiloFamilia FROM EstiloFamilia WHERE IdSeccion = @IdSeccion AND IdFamilia = @IdFamilia",
                c => { c.Parameters.AddWithValue("@IdSeccion", idSeccion); c.Parameters.AddWithValue("@IdFamilia", idFamilia); });
        }

        #endregion

        #region Métodos de Articulos

        /// <summary>
        /// Con IncluirReferencias se cargan también sus referencias (de un mostrador si se indica).
        /// </summary>
        public IList<Articulo> GetArticulos(FiltroArticulo filtro)
        {
            List<Articulo> articulos = new List<Articulo>();
            Leer(SqlHelperArticulo.GetSelect(filtro), c => { }, dr => articulos.Add(SqlHelperArticulo.Build(dr, filtro)));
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
            Leer(sql.ToString(), c =>
            {
                c.Parameters.AddWithValue("@IdSeccion", filtro.IdSeccionFamilia);
                c.Parameters.AddWithValue("@IdFamilia", filtro.IdFamilia);
            }, dr =>
            {
                Articulo articulo = SqlHelperArticulo.BuildArticuloAutoservicio(dr);
                if (filtro.IdEstilo.HasValue)
                    articulo.IdEstilo = filtro.IdEstilo.Value;
                articulos.Add(articulo);
            });
            return articulos;
        }

        public IList<ArticuloImagen> GetImagenesArticulos(FiltroArticulo filtro)
        {
            List<ArticuloImagen> imagenes = new List<ArticuloImagen>();
            Leer(SqlHelperArticuloImagen.GetSelect(filtro), c => { }, dr => imagenes.Add(SqlHelperArticuloImagen.Build(dr)));
            return imagenes;
        }

        public ArticuloImagen GetImagenArticulo(int idArticulo)
        {
            ArticuloImagen imagen = null;
            Leer(SqlHelperArticuloImagen.GetSelect(idArticulo), c => c.Parameters.AddWithValue("@IdArticulo", idArticulo), dr => imagen = SqlHelperArticuloImagen.Build(dr));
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

            Leer(sql.ToString(), c =>
            {
                c.Parameters.AddWithValue("@IdSeccion", idSeccion);
                c.Parameters.AddWithValue("@Texto", textoABuscar ?? "");
            }, dr =>
            {
                result.IsArticuloEncontrado = true;
                result.IdArticulo = DataReaderHelper.GetInt(dr, 0);
                result.Descripcion = DataReaderHelper.GetString(dr, 1);
                result.Referencia = DataReaderHelper.GetString(dr, 2);
            });
            return result;
        }

        public ResultBusquedaDescripcionArticulo BuscarArticuloPorDescripcion(string textoABuscar, int maxNumeroResultados)
        {
            ResultBusquedaDescripcionArticulo result = new ResultBusquedaDescripcionArticulo();
            Leer("SELECT TOP(@Max) IdArticulo, Descripcion FROM Articulo WHERE IsNull(IsDescatalogado,'False') = 'False' AND Descripcion LIKE '%' + @Texto + '%' ORDER BY Descripcion",
                c => { c.Parameters.AddWithValue("@Max", maxNumeroResultados); c.Parameters.AddWithValue("@Texto", textoABuscar ?? ""); },
                dr =>
                {
                    ArticuloDescripcion descripcion = new ArticuloDescripcion();
                    descripcion.IdArticulo = DataReaderHelper.GetInt(dr, 0);
                    descripcion.Descripcion = DataReaderHelper.GetString(dr, 1);
                    descripcion.ClearState();
                    result.Descripciones.Add(descripcion);
                });
            return result;
        }

        public List<int> GetIdArticulos(int? idFamilia)
        {
            if (idFamilia == null)
                return LeerIds("SELECT IdArticulo FROM Articulo ORDER BY IdArticulo", c => { });
            return GetIdsArticulosFamilia(idFamilia.Value, true);
        }

        /// <summary>
        /// Guarda el artículo y lo que se edita con él: imagen, códigos de barras, descripciones,
        /// referencias y precios. Un artículo nuevo entra en la familia dada.
        /// </summary>
        public void SaveArticulo(Articulo articulo, Familia familia)
        {
            EnTransaccion(transaction =>
            {
                string sql = SqlHelperArticulo.GetUpdate();
                bool isNew = articulo.IsNew;
                if (isNew)
                {
                    articulo.IdArticulo = GetMaxId("Articulo", "IdArticulo", transaction) + 1;
                    sql = SqlHelperArticulo.GetInsert();
                }
                SqlCommand command = new SqlCommand(sql, transaction.Connection, transaction);
                SqlHelperArticulo.SetParametrosCommand(command, articulo);
                command.ExecuteNonQuery();

                if (isNew && familia != null)
                {
                    Ejecutar("INSERT INTO ArticulosFamilia (IdFamilia, IdArticulo, Posicion) VALUES (@IdFamilia, @IdArticulo, @Posicion)", transaction, c =>
                    {
                        c.Parameters.AddWithValue("@IdFamilia", familia.IdFamilia);
                        c.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                        c.Parameters.AddWithValue("@Posicion", articulo.Posicion);
                    });
                }

                if (articulo.ArticuloImagen != null && (isNew || articulo.ArticuloImagen.IsModified || articulo.ArticuloImagen.IsNew))
                {
                    articulo.ArticuloImagen.IdArticulo = articulo.IdArticulo;
                    GuardarImagen(articulo.ArticuloImagen, transaction);
                }

                if (articulo.IsInfoEdicionLoaded || isNew)
                {
                    Action<SqlCommand> idArticulo = c => c.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                    Ejecutar("DELETE FROM CodigoBarra WHERE IdArticulo = @IdArticulo", transaction, idArticulo);
                    foreach (CodigoBarra codigo in articulo.CodigosBarra)
                    {
                        if (!string.IsNullOrEmpty(codigo.Codigo))
                            Ejecutar("INSERT INTO CodigoBarra (IdArticulo, CodigoBarra) VALUES (@IdArticulo, @CodigoBarra)", transaction,
                                c => { idArticulo(c); c.Parameters.AddWithValue("@CodigoBarra", codigo.Codigo); });
                    }

                    Ejecutar("DELETE FROM ArticuloDescripcion WHERE IdArticulo = @IdArticulo", transaction, idArticulo);
                    foreach (ArticuloDescripcion descripcion in articulo.DescripcionExtendida)
                    {
                        if (!string.IsNullOrEmpty(descripcion.Descripcion))
                            Ejecutar("INSERT INTO ArticuloDescripcion (IdArticulo, NumLinea, Descripcion) VALUES (@IdArticulo, @NumLinea, @Descripcion)", transaction,
                                c => { idArticulo(c); c.Parameters.AddWithValue("@NumLinea", descripcion.NumLinea); c.Parameters.AddWithValue("@Descripcion", descripcion.Descripcion); });
                    }

                    foreach (ArticuloReferencia referencia in articulo.Referencias)
                    {
                        referencia.IdArticulo = articulo.IdArticulo;
                        GuardarReferencia(referencia.IdSeccion, articulo.IdArticulo, referencia.Referencia, transaction);
                    }

                    GuardarPrecios(articulo, transaction);
                }
            });
        }

        public void DeleteArticulo(int idArticulo)
        {
            EnTransaccion(transaction =>
            {
                foreach (string tabla in new[] { "ArticulosFamilia", "ArticuloImagen", "ArticuloReferencia", "ArticuloDescripcion", "CodigoBarra", "Precio", "Favorito", "ArticuloAutoservicio", "Stock", "Articulo" })
                    Ejecutar("DELETE FROM " + tabla + " WHERE IdArticulo = @IdArticulo", transaction, c => c.Parameters.AddWithValue("@IdArticulo", idArticulo));
            });
        }

        public void ChangePosicionArticulo(Familia familia, int posicionInicial, int posicionFinal)
        {
            EnTransaccion(transaction =>
            {
                int idArticulo = 0;
                SqlCommand command = new SqlCommand("SELECT TOP(1) IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia AND Posicion = @Posicion", transaction.Connection, transaction);
                command.Parameters.AddWithValue("@IdFamilia", familia.IdFamilia);
                command.Parameters.AddWithValue("@Posicion", posicionInicial);
                idArticulo = ScalarHelper.GetInt(command.ExecuteScalar());
                CambiarPosicion("ArticulosFamilia", "IdFamilia", familia.IdFamilia, "IdArticulo", idArticulo, posicionInicial, posicionFinal, transaction);
            });
        }

        /// <summary>
        /// Guarda la posición de cada artículo de la lista en la familia.
        /// </summary>
        public void ChangePosicionArticulo(int idFamilia, List<Articulo> articulos)
        {
            EnTransaccion(transaction =>
            {
                foreach (Articulo articulo in articulos)
                    Ejecutar("UPDATE ArticulosFamilia SET Posicion = @Posicion WHERE IdFamilia = @IdFamilia AND IdArticulo = @IdArticulo", transaction, c =>
                    {
                        c.Parameters.AddWithValue("@Posicion", articulo.Posicion);
                        c.Parameters.AddWithValue("@IdFamilia", idFamilia);
                        c.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                    });
            });
        }

        public void MoveArticuloToFamilia(int idNewFamilia, int idOldFamilia, int idArticulo)
        {
            Ejecutar("UPDATE ArticulosFamilia SET IdFamilia = @IdNewFamilia, Posicion = (SELECT ISNULL(MAX(Posicion), 0) + 1 FROM ArticulosFamilia WHERE IdFamilia = @IdNewFamilia)"
                + " WHERE IdFamilia = @IdOldFamilia AND IdArticulo = @IdArticulo", null, c =>
                {
                    c.Parameters.AddWithValue("@IdNewFamilia", idNewFamilia);
                    c.Parameters.AddWithValue("@IdOldFamilia", idOldFamilia);
                    c.Parameters.AddWithValue("@IdArticulo", idArticulo);
                });
        }

        /// <summary>
        /// El mayor código numérico más uno.
        /// </summary>
        public string GetNextCodigoArticulo()
        {
            return ScalarLong("SELECT ISNULL(MAX(CAST(Codigo AS bigint)), 0) + 1 FROM Articulo WHERE Codigo <> '' AND Codigo NOT LIKE '%[^0-9]%'").ToString();
        }

        public int GetNextPosicionArticulo(int idFamilia)
        {
            return ScalarInt("SELECT ISNULL(MAX(Posicion), 0) + 1 FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia", c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
        }

        public Articulo GetLastArticuloFamilia(int idFamilia)
        {
            int idArticulo = ScalarInt("SELECT TOP(1) IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia ORDER BY Posicion DESC", c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
            return idArticulo == 0 ? null : GetArticulo(idArticulo);
        }

        public bool ExisteCodigoArticulo(int? idArticulo, string codigo)
        {
            return ScalarInt("SELECT COUNT(IdArticulo) FROM Articulo WHERE Codigo = @Codigo AND IdArticulo <> @IdArticulo",
                c => { c.Parameters.AddWithValue("@Codigo", codigo ?? ""); c.Parameters.AddWithValue("@IdArticulo", idArticulo ?? -1); }) > 0;
        }

        public bool ExisteCodigoBarra(int? idArticulo, string codigoBarra)
        {
            return ScalarInt("SELECT COUNT(IdArticulo) FROM CodigoBarra WHERE CodigoBarra = @CodigoBarra AND IdArticulo <> @IdArticulo",
                c => { c.Parameters.AddWithValue("@CodigoBarra", codigoBarra ?? ""); c.Parameters.AddWithValue("@IdArticulo", idArticulo ?? -1); }) > 0;
        }

        public bool ExisteIdArticulo(int idArticulo)
        {
            return ScalarInt("SELECT COUNT(IdArticulo) FROM Articulo WHERE IdArticulo = @IdArticulo", c => c.Parameters.AddWithValue("@IdArticulo", idArticulo)) > 0;
        }

        public bool ExisteReferenciaArticulo(int idSeccion, string referencia, int idArticulo)
        {
            return ScalarInt("SELECT COUNT(IdArticulo) FROM ArticuloReferencia WHERE IdSeccion = @IdSeccion AND Referencia = @Referencia AND IdArticulo <> @IdArticulo",
                c =>
                {
                    c.Parameters.AddWithValue("@IdSeccion", idSeccion);
                    c.Parameters.AddWithValue("@Referencia", referencia ?? "");
                    c.Parameters.AddWithValue("@IdArticulo", idArticulo);
                }) > 0;
        }

        /// <summary>
        /// Carga lo que se edita con el artículo: imagen, códigos de barras, descripciones,
        /// referencias y precios.
        /// </summary>
        public void LoadInfoEdicion(Articulo articulo)
        {
            int idArticulo = articulo.IdArticulo;
            Action<SqlCommand> parametro = c => c.Parameters.AddWithValue("@IdArticulo", idArticulo);

            ArticuloImagen imagen = GetImagenArticulo(idArticulo);
            if (imagen != null)
                articulo.ArticuloImagen = imagen;

            articulo.CodigosBarra.Clear();
            Leer("SELECT CodigoBarra FROM CodigoBarra WHERE IdArticulo = @IdArticulo", parametro, dr =>
            {
                CodigoBarra codigo = new CodigoBarra(DataReaderHelper.GetString(dr, 0));
                codigo.ClearState();
                articulo.CodigosBarra.Add(codigo);
            });

            articulo.DescripcionExtendida.Clear();
            foreach (ArticuloDescripcion descripcion in GetArticuloDescripcion(idArticulo))
                articulo.DescripcionExtendida.Add(descripcion);

            CargarReferencias(articulo, null);

            articulo.Precios.Clear();
            Leer("SELECT P.IdPrecio, P.UnidadesMinimo, P.UnidadesMaximo, P.PrecioDefecto, P.FechaInicioOferta, P.FechaFinOferta, P.PrecioOferta, P.IdTarifa, T.Descripcion"
                + " FROM Precio P LEFT JOIN Tarifa T ON T.IdTarifa = P.IdTarifa WHERE P.IdArticulo = @IdArticulo ORDER BY P.IdTarifa, P.UnidadesMinimo",
                parametro, dr =>
                {
                    Precio precio = SqlHelperPrecio.BuildPrecio(dr);
                    precio.IdTarifa = DataReaderHelper.GetInt(dr, 7);
                    precio.DescripcionTarifa = DataReaderHelper.GetString(dr, 8);
                    precio.IdArticulo = idArticulo;
                    precio.ClearState();
                    articulo.Precios.Add(precio);
                });
        }

        public void AsignarColorArticulo(int idArticulo, string color)
        {
            Ejecutar("UPDATE Articulo SET Color = @Color WHERE IdArticulo = @IdArticulo", null, c =>
            {
                c.Parameters.AddWithValue("@Color", (object)color ?? DBNull.Value);
                c.Parameters.AddWithValue("@IdArticulo", idArticulo);
            });
        }

        public void SaveArticuloImagen(ArticuloImagen articuloImagen)
        {
            EnTransaccion(transaction => GuardarImagen(articuloImagen, transaction));
        }

        public List<ArticuloDescripcion> GetArticuloDescripcion(int idArticulo)
        {
            List<ArticuloDescripcion> descripciones = new List<ArticuloDescripcion>();
            Leer("SELECT NumLinea, Descripcion FROM ArticuloDescripcion WHERE IdArticulo = @IdArticulo ORDER BY NumLinea", c => c.Parameters.AddWithValue("@IdArticulo", idArticulo), dr =>
            {
                ArticuloDescripcion descripcion = new ArticuloDescripcion();
                descripcion.IdArticulo = idArticulo;
                descripcion.NumLinea = (short)DataReaderHelper.GetInt(dr, 0);
                descripcion.Descripcion = DataReaderHelper.GetString(dr, 1);
                descripcion.ClearState();
                descripciones.Add(descripcion);
            });
            return descripciones;
        }

        #endregion

        #region Métodos de Autoservicio

        public void ImportarArticulosAutoservicio(List<int> idArticulos, short idEstilo)
        {
            Dictionary<int, int> articulos = new Dictionary<int, int>();
            int posicion = ScalarInt("SELECT ISNULL(MAX(Posicion), 0) FROM ArticuloAutoservicio");
            foreach (int idArticulo in idArticulos)
            {
                if (!articulos.ContainsKey(idArticulo))
                    articulos.Add(idArticulo, ++posicion);
            }
            AddArticuloAutoservicio(articulos, idEstilo);
        }

        public List<Articulo> GetArticulosAutoservicio(int idSeccion)
        {
            return LeerBotones("ArticuloAutoservicio X", "1 = 1", idSeccion, c => { });
        }

        public Articulo GetArticuloAutoservicio(int idArticulo, int idSeccion)
        {
            List<Articulo> articulos = LeerBotones("ArticuloAutoservicio X", "X.IdArticulo = @IdArticulo", idSeccion, c => c.Parameters.AddWithValue("@IdArticulo", idArticulo));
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
            EnTransaccion(transaction =>
            {
                foreach (KeyValuePair<int, int> articulo in articulos)
                    Ejecutar(sql.ToString(), transaction, c =>
                    {
                        c.Parameters.AddWithValue("@IdArticulo", articulo.Key);
                        c.Parameters.AddWithValue("@Posicion", (short)articulo.Value);
                        c.Parameters.AddWithValue("@IdEstilo", idEstilo);
                    });
            });
        }

        public void RemoveArticuloAutoservicio(Articulo articulo)
        {
            Ejecutar("DELETE FROM ArticuloAutoservicio WHERE IdArticulo = @IdArticulo", null, c => c.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo));
        }

        public void RemoveAllArticulosAutoservicio()
        {
            Ejecutar("DELETE FROM ArticuloAutoservicio", null, c => { });
        }

        public void UpdateEstiloArticulosAutoservicio(short idEstilo)
        {
            Ejecutar("UPDATE ArticuloAutoservicio SET IdEstilo = @IdEstilo", null, c => c.Parameters.AddWithValue("@IdEstilo", idEstilo));
        }

        public void UpdatePosicionArticuloAutoservicio(Dictionary<int, int> posiciones)
        {
            EnTransaccion(transaction =>
            {
                foreach (KeyValuePair<int, int> posicion in posiciones)
                    Ejecutar("UPDATE ArticuloAutoservicio SET Posicion = @Posicion WHERE IdArticulo = @IdArticulo", transaction, c =>
                    {
                        c.Parameters.AddWithValue("@Posicion", (short)posicion.Value);
                        c.Parameters.AddWithValue("@IdArticulo", posicion.Key);
                    });
            });
        }

        #endregion

        #region Métodos de Favoritos

        public List<Articulo> GetFavoritos(int idSeccion)
        {
            return LeerBotones("Favorito X", "X.IdSeccion = @IdSeccion", idSeccion, c => { });
        }

        public Articulo GetFavorito(int idArticulo, int idSeccion)
        {
            List<Articulo> articulos = LeerBotones("Favorito X", "X.IdSeccion = @IdSeccion AND X.IdArticulo = @IdArticulo", idSeccion, c => c.Parameters.AddWithValue("@IdArticulo", idArticulo));
            return articulos.Count > 0 ? articulos[0] : null;
        }

        public void RemoveFavorito(int idSeccion, Articulo articulo)
        {
            Ejecutar("DELETE FROM Favorito WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo", null, c =>
            {
                c.Parameters.AddWithValue("@IdSeccion", idSeccion);
                c.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
            });
        }

        public void AddFavorito(int idSeccion, int idArticulo, int posicion, short idEstilo)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("IF EXISTS (SELECT IdArticulo FROM Favorito WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo)");
            sql.AppendLine("  UPDATE Favorito SET Posicion = @Posicion, IdEstilo = @IdEstilo WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo");
            sql.AppendLine("ELSE");
            sql.AppendLine("  INSERT INTO Favorito (IdSeccion, IdArticulo, Posicion, IdEstilo) VALUES (@IdSeccion, @IdArticulo, @Posicion, @IdEstilo)");
            Ejecutar(sql.ToString(), null, c =>
            {
                c.Parameters.AddWithValue("@IdSeccion", idSeccion);
                c.Parameters.AddWithValue("@IdArticulo", idArticulo);
                c.Parameters.AddWithValue("@Posicion", (short)posicion);
                c.Parameters.AddWithValue("@IdEstilo", idEstilo);
            });
        }

        public void UpdateEstiloFavoritos(short idEstilo, int idSeccion)
        {
            Ejecutar("UPDATE Favorito SET IdEstilo = @IdEstilo WHERE IdSeccion = @IdSeccion", null, c =>
            {
                c.Parameters.AddWithValue("@IdEstilo", idEstilo);
                c.Parameters.AddWithValue("@IdSeccion", idSeccion);
            });
        }

        public void UpdatePosicionFavoritos(int idSeccion, Dictionary<int, int> posiciones)
        {
            EnTransaccion(transaction =>
            {
                foreach (KeyValuePair<int, int> posicion in posiciones)
                    Ejecutar("UPDATE Favorito SET Posicion = @Posicion WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo", transaction, c =>
                    {
                        c.Parameters.AddWithValue("@Posicion", (short)posicion.Value);
                        c.Parameters.AddWithValue("@IdSeccion", idSeccion);
                        c.Parameters.AddWithValue("@IdArticulo", posicion.Key);
                    });
            });
        }

        public bool IsFavoritosDirty(long oldAnchor, long idSeccion)
        {
            return Cambios("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.Favorito, @OldAnchor) CT WHERE CT.IdSeccion = @IdSeccion",
                oldAnchor, c => c.Parameters.AddWithValue("@IdSeccion", (int)idSeccion));
        }

        public bool ExistenFavoritos(int idSeccion)
        {
            return ScalarInt("SELECT COUNT(IdArticulo) FROM Favorito WHERE IdSeccion = @IdSeccion", c => c.Parameters.AddWithValue("@IdSeccion", idSeccion)) > 0;
        }

        #endregion

        #region Otros Métodos

        public PrecioArticulo GetPrecioArticulo(int idArticulo, int idTarifa)
        {
            PrecioArticulo precioArticulo = new PrecioArticulo();
            precioArticulo.IdTarifa = idTarifa;
            List<Precio> precios = precioArticulo.Precios;
            Leer(SqlHelperPrecio.GetSelectPreciosArticulo(), c =>
            {
                c.Parameters.AddWithValue("@IdTarifa", idTarifa);
                c.Parameters.AddWithValue("@IdArticulo", idArticulo);
            }, dr =>
            {
                Precio precio = SqlHelperPrecio.BuildPrecio(dr);
                precio.IdTarifa = idTarifa;
                precio.IdArticulo = idArticulo;
                precio.ClearState();
                precios.Add(precio);
            });
            return precioArticulo;
        }

        /// <summary>
        /// Precios de una tarifa para los artículos de una familia (o de todos); un artículo sin
        /// precio en la tarifa sale con un precio en blanco (IdPrecio 0).
        /// </summary>
        public List<Precio> GetPreciosFamilia(int? idFamilia, int idTarifa)
        {
            List<Precio> precios = new List<Precio>();
            Leer(SqlHelperPrecio.GetSelectPreciosFamilia(idFamilia != null), c =>
            {
                c.Parameters.AddWithValue("@IdTarifa", idTarifa);
                if (idFamilia != null)
                    c.Parameters.AddWithValue("@IdFamilia", idFamilia.Value);
            }, dr =>
            {
                Precio precio = SqlHelperPrecio.BuildPrecio(dr);
                precio.IdTarifa = idTarifa;
                precio.IdArticulo = DataReaderHelper.GetInt(dr, 7);
                precio.CodigoArticulo = DataReaderHelper.GetString(dr, 8);
                precio.DescripcionArticulo = DataReaderHelper.GetString(dr, 9);
                precio.TipoVenta = DataReaderHelper.GetSmallInt(dr, 10);
                precio.ClearState();
                precios.Add(precio);
            });
            return precios;
        }

        public short GetTipoEtiquetaArticulo(long idArticulo)
        {
            return (short)ScalarInt("SELECT TipoEtiqueta FROM Articulo WHERE IdArticulo = @IdArticulo", c => c.Parameters.AddWithValue("@IdArticulo", (int)idArticulo));
        }

        public bool IsCacheFamiliaDirty(int idFamilia, long oldAnchor)
        {
            return Cambios("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.ArticulosFamilia, @OldAnchor) CT WHERE CT.IdFamilia = @IdFamilia", oldAnchor,
                       c => c.Parameters.AddWithValue("@IdFamilia", idFamilia))
                || Cambios("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.Articulo, @OldAnchor) CT WHERE CT.IdArticulo IN (SELECT IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia)", oldAnchor,
                       c => c.Parameters.AddWithValue("@IdFamilia", idFamilia));
        }

        public bool IsListaFamiliasDirty(int idSeccion, long oldAnchor)
        {
            return Cambios("SELECT COUNT(CT.IdFamilia) FROM CHANGETABLE(CHANGES dbo.FamiliasSeccion, @OldAnchor) CT WHERE CT.IdSeccion = @IdSeccion", oldAnchor,
                       c => c.Parameters.AddWithValue("@IdSeccion", idSeccion))
                || Cambios("SELECT COUNT(CT.IdFamilia) FROM CHANGETABLE(CHANGES dbo.Familia, @OldAnchor) CT WHERE CT.IdFamilia IN (SELECT IdFamilia FROM FamiliasSeccion WHERE IdSeccion = @IdSeccion)", oldAnchor,
                       c => c.Parameters.AddWithValue("@IdSeccion", idSeccion));
        }

        public bool IsArticulosAutoservicioDirty(long oldAnchor)
        {
            return Cambios("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.ArticuloAutoservicio, @OldAnchor) CT", oldAnchor, c => { });
        }

        /// <summary>
        /// Cambios en los artículos de las familias del mostrador o en sus referencias en él.
        /// </summary>
        public bool IsArticulosSeccionDirty(int idSeccion, long oldAnchor)
        {
            return Cambios("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.Articulo, @OldAnchor) CT WHERE CT.IdArticulo IN"
                           + " (SELECT AF.IdArticulo FROM ArticulosFamilia AF INNER JOIN FamiliasSeccion FS ON FS.IdFamilia = AF.IdFamilia WHERE FS.IdSeccion = @IdSeccion)", oldAnchor,
                       c => c.Parameters.AddWithValue("@IdSeccion", idSeccion))
                || Cambios("SELECT COUNT(CT.IdArticulo) FROM CHANGETABLE(CHANGES dbo.ArticuloReferencia, @OldAnchor) CT WHERE CT.IdSeccion = @IdSeccion", oldAnchor,
                       c => c.Parameters.AddWithValue("@IdSeccion", idSeccion));
        }

        #endregion

        #region Auxiliares

        private void EnTransaccion(Action<SqlTransaction> action)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                try
                {
                    action(transaction);
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Ejecuta la sentencia en la transacción dada o, sin ella, en una conexión propia.
        /// </summary>
        private void Ejecutar(string sql, SqlTransaction transaction, Action<SqlCommand> parametros)
        {
            if (transaction != null)
            {
                SqlCommand command = new SqlCommand(sql, transaction.Connection, transaction);
                parametros(command);
                command.ExecuteNonQuery();
                return;
            }
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql, connection);
                parametros(command);
                command.ExecuteNonQuery();
            }
        }

        private object Scalar(string sql, Action<SqlCommand> parametros)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql, connection);
                parametros(command);
                return command.ExecuteScalar();
            }
        }

        private int ScalarInt(string sql, Action<SqlCommand> parametros = null)
        {
            object result = Scalar(sql, parametros ?? (c => { }));
            return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
        }

        private long ScalarLong(string sql)
        {
            object result = Scalar(sql, c => { });
            return result == null || result == DBNull.Value ? 0 : Convert.ToInt64(result);
        }

        private bool Cambios(string sql, long oldAnchor, Action<SqlCommand> parametros)
        {
            return ScalarInt(sql, c => { c.Parameters.AddWithValue("@OldAnchor", oldAnchor); parametros(c); }) > 0;
        }

        private void Leer(string sql, Action<SqlCommand> parametros, Action<IDataReader> fila)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql, connection);
                parametros(command);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        fila(dr);
                }
            }
        }

        private List<int> LeerIds(string sql, Action<SqlCommand> parametros)
        {
            List<int> ids = new List<int>();
            Leer(sql, parametros, dr => ids.Add(DataReaderHelper.GetInt(dr, 0)));
            return ids;
        }

        private List<Seccion> LeerSecciones(string sql, FiltroSeccion filtro, Action<SqlCommand> parametros)
        {
            List<Seccion> secciones = new List<Seccion>();
            Leer(sql, parametros, dr => secciones.Add(SqlHelperSeccion.Build(dr, filtro)));
            return secciones;
        }

        private List<Familia> LeerFamilias(string sql, FiltroFamilia filtro, Action<SqlCommand> parametros)
        {
            List<Familia> familias = new List<Familia>();
            Leer(sql, parametros, dr => familias.Add(SqlHelperFamilia.Build(dr, filtro)));
            return familias;
        }

        private Articulo LeerCabecera(string sql)
        {
            Articulo articulo = null;
            Leer(sql, c => { }, dr => articulo = SqlHelperArticulo.Build(dr, null));
            return articulo;
        }

        /// <summary>
        /// Botones (favoritos o autoservicio) en el formato de BuildArticuloAutoservicio, con la
        /// referencia del artículo en el mostrador.
        /// </summary>
        private List<Articulo> LeerBotones(string tabla, string condicion, int idSeccion, Action<SqlCommand> parametros)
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
            Leer(sql.ToString(), c => { c.Parameters.AddWithValue("@IdSeccion", idSeccion); parametros(c); },
                dr => articulos.Add(SqlHelperArticulo.BuildArticuloAutoservicio(dr)));
            return articulos;
        }

        private void CargarReferencias(Articulo articulo, int? idSeccion)
        {
            articulo.Referencias.Clear();
            string sql = "SELECT IdSeccion, Referencia FROM ArticuloReferencia WHERE IdArticulo = @IdArticulo" + (idSeccion != null ? " AND IdSeccion = @IdSeccion" : "");
            Leer(sql, c =>
            {
                c.Parameters.AddWithValue("@IdArticulo", articulo.IdArticulo);
                if (idSeccion != null)
                    c.Parameters.AddWithValue("@IdSeccion", idSeccion.Value);
            }, dr =>
            {
                ArticuloReferencia referencia = new ArticuloReferencia(DataReaderHelper.GetString(dr, 1));
                referencia.IdSeccion = DataReaderHelper.GetInt(dr, 0);
                referencia.IdArticulo = articulo.IdArticulo;
                referencia.ClearState();
                articulo.Referencias.Add(referencia);
            });
        }

        private void GuardarReferencia(int idSeccion, int idArticulo, string referencia, SqlTransaction transaction)
        {
            Action<SqlCommand> parametros = c =>
            {
                c.Parameters.AddWithValue("@IdSeccion", idSeccion);
                c.Parameters.AddWithValue("@IdArticulo", idArticulo);
                c.Parameters.AddWithValue("@Referencia", referencia ?? "");
            };
            Ejecutar("DELETE FROM ArticuloReferencia WHERE IdSeccion = @IdSeccion AND IdArticulo = @IdArticulo", transaction, parametros);
            if (!string.IsNullOrEmpty(referencia))
                Ejecutar("INSERT INTO ArticuloReferencia (IdSeccion, IdArticulo, Referencia) VALUES (@IdSeccion, @IdArticulo, @Referencia)", transaction, parametros);
        }

        private void GuardarImagen(ArticuloImagen imagen, SqlTransaction transaction)
        {
            Ejecutar("DELETE FROM ArticuloImagen WHERE IdArticulo = @IdArticulo", transaction, c => c.Parameters.AddWithValue("@IdArticulo", imagen.IdArticulo));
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
                    Ejecutar("DELETE FROM Precio WHERE IdPrecio = @IdPrecio", transaction, c => c.Parameters.AddWithValue("@IdPrecio", precio.IdPrecio));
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
            Action<SqlCommand> parametros = c =>
            {
                c.Parameters.AddWithValue("@IdGrupo", idGrupo);
                c.Parameters.AddWithValue("@IdElemento", idElemento);
                c.Parameters.AddWithValue("@Inicial", posicionInicial);
                c.Parameters.AddWithValue("@Final", posicionFinal);
            };
            string desplazar = posicionInicial < posicionFinal
                ? "Posicion = Posicion - 1 WHERE Posicion > @Inicial AND Posicion <= @Final"
                : "Posicion = Posicion + 1 WHERE Posicion >= @Final AND Posicion < @Inicial";
            Ejecutar(string.Format("UPDATE {0} SET {1} AND {2} = @IdGrupo AND {3} <> @IdElemento", tabla, desplazar, columnaGrupo, columnaElemento), transaction, parametros);
            Ejecutar(string.Format("UPDATE {0} SET Posicion = @Final WHERE {1} = @IdGrupo AND {2} = @IdElemento", tabla, columnaGrupo, columnaElemento), transaction, parametros);
        }

        #endregion
    }
}
