using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    /// <summary>
    /// Estadísticas y listados de ventas. Cada método abre su conexión al servidor (isOnLine) o a
    /// la base de datos local. Las consultas de totales por documento y las de unidades y peso por
    /// línea van separadas y se juntan aquí por su clave.
    /// </summary>
    public class DataServiceEstadistica : DataServiceShared, IDataServiceEstadistica
    {
        #region Métodos para estadísticas basadas en VentasPorEntidad

        public IList<VentasPorEntidad> GetVentasPorArticulo(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorArticulo.GetSqlVentasPorArticulo(filtro), connection);
                SqlHelperVentasPorArticulo.SetParametrosVentasPorArticulo(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorArticulo.BuildRegistro(dr));
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorFamilia(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorFamilia.GetSqlVentasPorFamilia(filtro), connection);
                SqlHelperVentasPorFamilia.SetParametrosVentasPorFamilia(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorFamilia.BuildRegistro(dr));
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorVendedor(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorVendedor.GetSqlVentasPorVendedor(filtro), connection);
                SqlHelperVentasPorVendedor.SetParametrosVentasPorVendedor(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorVendedor.BuildRegistro(dr));
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorFecha(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorFecha.GetSqlTotalVentasPorFecha(filtro), connection);
                SqlHelperVentasPorFecha.SetParametros(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorFecha.BuildRegistroTotalVentasPorFecha(dr));
                }

                command = new SqlCommand(SqlHelperVentasPorFecha.GetSqlUnidadesAndPesoPorFecha(filtro), connection);
                SqlHelperVentasPorFecha.SetParametros(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        VentasPorEntidad unidades = SqlHelperVentasPorFecha.BuildRegistroUnidadesAndPesoPorFecha(dr);
                        VentasPorEntidad venta = ventas.FirstOrDefault(v => v.Fecha == unidades.Fecha);
                        if (venta != null)
                        {
                            venta.Unidades = unidades.Unidades;
                            venta.Peso = unidades.Peso;
                        }
                    }
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorHora(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorHora.GetSqlTotalVentasPorHora(filtro), connection);
                SqlHelperVentasPorHora.SetParametros(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorHora.BuildRegistroTotalVentasPorHora(dr));
                }

                command = new SqlCommand(SqlHelperVentasPorHora.GetSqlUnidadesAndPesoPorHora(filtro), connection);
                SqlHelperVentasPorHora.SetParametros(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        VentasPorEntidad unidades = SqlHelperVentasPorHora.BuildRegistroUnidadesAndPesoPorHora(dr);
                        VentasPorEntidad venta = ventas.FirstOrDefault(v => v.Hora == unidades.Hora);
                        if (venta != null)
                        {
                            venta.Unidades = unidades.Unidades;
                            venta.Peso = unidades.Peso;
                        }
                    }
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorCliente(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorCliente.GetSqlTotalVentasPorCliente(filtro), connection);
                SqlHelperVentasPorCliente.SetParametrosVentasPorCliente(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorCliente.BuildRegistroVentasPorCliente(dr));
                }

                command = new SqlCommand(SqlHelperVentasPorCliente.GetSqlUnidadesAndPesoPorCliente(filtro), connection);
                SqlHelperVentasPorCliente.SetParametrosVentasPorCliente(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        VentasPorEntidad unidades = SqlHelperVentasPorCliente.BuildRegistroUnidadesAndPesoPorCliente(dr);
                        VentasPorEntidad venta = ventas.FirstOrDefault(v => v.Id == unidades.Id);
                        if (venta != null)
                        {
                            venta.Unidades = unidades.Unidades;
                            venta.Peso = unidades.Peso;
                        }
                    }
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorSeccion(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorSeccion.GetSqlTotalesVentaPorSeccion(filtro), connection);
                SqlHelperVentasPorSeccion.SetParametrosVentasPorSeccion(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorSeccion.BuildRegistroTotalesVentaPorSeccion(dr));
                }

                command = new SqlCommand(SqlHelperVentasPorSeccion.GetSqlUnidadesAndPesoPorSeccion(filtro), connection);
                SqlHelperVentasPorSeccion.SetParametrosVentasPorSeccion(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        VentasPorEntidad unidades = SqlHelperVentasPorSeccion.BuildRegistroUnidadesAndPesoPorSeccion(dr);
                        VentasPorEntidad venta = ventas.FirstOrDefault(v => v.Id == unidades.Id);
                        if (venta != null)
                        {
                            venta.Unidades = unidades.Unidades;
                            venta.Peso = unidades.Peso;
                        }
                    }
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorBalanza(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorBalanza.GetSqlTotalesVentasPorBalanza(filtro), connection);
                SqlHelperVentasPorBalanza.SetParametrosVentasPorBalanza(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorBalanza.BuildRegistroTotalesVentasPorBalanza(dr));
                }

                command = new SqlCommand(SqlHelperVentasPorBalanza.GetSqlUnidadesAndPesoPorBalanza(filtro), connection);
                SqlHelperVentasPorBalanza.SetParametrosVentasPorBalanza(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        VentasPorEntidad unidades = SqlHelperVentasPorBalanza.BuildRegistroUnidadesAndPesoPorBalanza(dr);
                        VentasPorEntidad venta = ventas.FirstOrDefault(v => v.Id == unidades.Id);
                        if (venta != null)
                        {
                            venta.Unidades = unidades.Unidades;
                            venta.Peso = unidades.Peso;
                        }
                    }
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetResumenImpuestos(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperResumenImpuestos.GetSelect(filtro), connection);
                SqlHelperResumenImpuestos.SetParametrosResumenImpuestos(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperResumenImpuestos.Build(dr));
                }
            }
            return ventas;
        }

        /// <summary>
        /// Importe por medio de pago y, al final, el sobrepago (cambio) en una fila con Id 0 y sin
        /// descripción.
        /// </summary>
        public IList<VentasPorEntidad> GetVentasPorMedioPago(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasPorMedioPago.GetSqlVentasPorMedioPago(filtro), connection);
                SqlHelperVentasPorMedioPago.SetCommandParameters(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorMedioPago.BuildRegistroVentaMedioPago(dr));
                }

                command = new SqlCommand(SqlHelperVentasPorMedioPago.GetSqlSobrePago(filtro), connection);
                SqlHelperVentasPorMedioPago.SetCommandParameters(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasPorMedioPago.BuildRegistroSobrePago(dr));
                }
            }
            return ventas;
        }

        public IList<VentasPorEntidad> GetVentasPorFichaTrazabilidad(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperVentasFichaTrazabilidad.GetSelect(filtro), connection);
                SqlHelperVentasFichaTrazabilidad.SetParametrosCommando(command, filtro);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(SqlHelperVentasFichaTrazabilidad.Build(dr));
                }
            }
            return ventas;
        }

        /// <summary>
        /// Importe y operaciones de cada vendedor con el tiempo (minutos) de sus registros de
        /// entrada en el periodo, para el importe por hora.
        /// </summary>
        public IList<VentasPorEntidad> GetVentasVendedorPorHora(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT T.IdUsuario, U.Codigo, U.Nombre, T.Importe, T.Operaciones,");
            sql.AppendLine("       (SELECT IsNull(SUM(R.TiempoTotal),0) FROM RegistroEntrada R");
            sql.AppendLine("        WHERE R.IdUsuario = T.IdUsuario AND R.FechaEntrada >= @FechaInicio AND R.FechaEntrada < DATEADD(day, 1, @FechaFin)" + (filtro.Seccion != null ? " AND R.IdSeccion = @IdSeccion" : "") + ")");
            sql.AppendLine("FROM (SELECT D.IdUsuario, SUM(D.TotalNeto) AS Importe, COUNT(D.IdDocumento) AS Operaciones");
            sql.AppendLine("      FROM Documento D");
            sql.AppendLine("      WHERE " + CondicionDocumentos(filtro.TiposDocumento) + (filtro.Seccion != null ? " AND D.IdSeccion = @IdSeccion" : ""));
            sql.AppendLine("      GROUP BY D.IdUsuario) T");
            sql.AppendLine("LEFT JOIN Usuario U ON U.IdUsuario = T.IdUsuario");
            sql.AppendLine("ORDER BY U.Nombre");

            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                SetParametrosDocumentos(command, filtro.FechaInicio, filtro.FechaFin, filtro.ModoTraining, filtro.TiposDocumento);
                if (filtro.Seccion != null)
                    command.Parameters.AddWithValue("@IdSeccion", filtro.Seccion.IdSeccion);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(new VentasPorEntidad
                        {
                            Id = DataReaderHelper.GetInt(dr, 0),
                            Codigo = dr.IsDBNull(1) ? "" : DataReaderHelper.GetInt(dr, 1).ToString(),
                            Descripcion = DataReaderHelper.GetString(dr, 2),
                            Importe = DataReaderHelper.GetDecimal(dr, 3),
                            Operaciones = DataReaderHelper.GetInt(dr, 4),
                            TiempoVenta = DataReaderHelper.GetLong(dr, 5)
                        });
                }
            }
            return ventas;
        }

        /// <summary>
        /// Líneas devueltas (importe negativo) agrupadas por artículo.
        /// </summary>
        public IList<VentasPorEntidad> GetAbonosPorArticulo(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            return LeerPorArticulo(filtro, "LD.ImporteConImpuestos < 0", isOnLine);
        }

        /// <summary>
        /// Líneas con descuento de línea o de cabecera agrupadas por artículo.
        /// </summary>
        public IList<VentasPorEntidad> GetDescuentosPorArticulo(FiltroVentasPorEntidad filtro, bool isOnLine)
        {
            return LeerPorArticulo(filtro, "(IsNull(LD.DtosLineaConImpuestos,0) + IsNull(LD.DtosCabeceraConImpuestos,0)) <> 0", isOnLine);
        }

        private IList<VentasPorEntidad> LeerPorArticulo(FiltroVentasPorEntidad filtro, string condicionLinea, bool isOnLine)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT LD.IdArticulo, A.Codigo, LD.Descripcion,");
            sql.AppendLine("       COUNT(LD.IdLineaDocumento), SUM(LD.Unidades), SUM(LD.Peso),");
            sql.AppendLine("       IsNull(SUM(LD.ImporteConImpuestos),0) - IsNull(SUM(LD.DtosCabeceraConImpuestos),0),");
            sql.AppendLine("       IsNull(SUM(LD.DtosLineaConImpuestos),0) + IsNull(SUM(LD.DtosCabeceraConImpuestos),0)");
            sql.AppendLine("FROM LineaDocumento LD");
            sql.AppendLine("INNER JOIN Documento D ON D.IdDocumento = LD.IdDocumento");
            sql.AppendLine("LEFT JOIN Articulo A ON A.IdArticulo = LD.IdArticulo");
            sql.AppendLine("WHERE " + CondicionDocumentos(filtro.TiposDocumento));
            sql.AppendLine("      AND " + condicionLinea);
            if (filtro.Vendedor != null)
                sql.AppendLine("      AND LD.IdUsuario = @IdUsuario");
            sql.AppendLine("GROUP BY LD.IdArticulo, A.Codigo, LD.Descripcion");
            sql.AppendLine("ORDER BY LD.Descripcion");

            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                SetParametrosDocumentos(command, filtro.FechaInicio, filtro.FechaFin, filtro.ModoTraining, filtro.TiposDocumento);
                if (filtro.Vendedor != null)
                    command.Parameters.AddWithValue("@IdUsuario", filtro.Vendedor.IdUsuario);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(new VentasPorEntidad
                        {
                            Id = DataReaderHelper.GetInt(dr, 0),
                            Codigo = DataReaderHelper.GetString(dr, 1),
                            Descripcion = DataReaderHelper.GetString(dr, 2),
                            Operaciones = DataReaderHelper.GetInt(dr, 3),
                            Unidades = DataReaderHelper.GetDecimal(dr, 4),
                            Peso = DataReaderHelper.GetDecimal(dr, 5),
                            Importe = DataReaderHelper.GetDecimal(dr, 6),
                            Descuento = DataReaderHelper.GetDecimal(dr, 7)
                        });
                }
            }
            return ventas;
        }

        #endregion

        #region Métodos para listados, que retornan objetos de datos

        public IList<Cliente> GetListadoCliente(FiltroListadoCliente filtro, bool isOnLine)
        {
            List<Cliente> clientes = new List<Cliente>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand();
                command.Connection = connection;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine(string.Format("SELECT {0} FROM Cliente C", SqlHelperCliente.GetDataMap().GetSelectFields("C")));
                sql.AppendLine("WHERE 1 = 1");
                if (!string.IsNullOrEmpty(filtro.NIF))
                {
                    sql.AppendLine("AND C.NIF LIKE @NIF + '%'");
                    command.Parameters.AddWithValue("@NIF", filtro.NIF);
                }
                if (!string.IsNullOrEmpty(filtro.Telefono))
                {
                    sql.AppendLine("AND C.Telefono LIKE @Telefono + '%'");
                    command.Parameters.AddWithValue("@Telefono", filtro.Telefono);
                }
                if (!string.IsNullOrEmpty(filtro.CodigoPostal))
                {
                    sql.AppendLine("AND C.CodigoPostal LIKE @CodigoPostal + '%'");
                    command.Parameters.AddWithValue("@CodigoPostal", filtro.CodigoPostal);
                }
                sql.AppendLine("ORDER BY C.Nombre");
                command.CommandText = sql.ToString();

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        clientes.Add(SqlHelperCliente.Build(dr));
                }
            }
            return clientes;
        }

        public IList<Usuario> GetListadoVendedor(FiltroListadoVendedor filtro, bool isOnLine)
        {
            List<Usuario> vendedores = new List<Usuario>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(SqlHelperUsuario.GetSelect(filtro), connection);
                if (!string.IsNullOrEmpty(filtro.Nombre))
                    command.Parameters.AddWithValue("@Nombre", filtro.Nombre);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        vendedores.Add(SqlHelperUsuario.BuildUsuarioListaVendedores(dr));
                }
            }
            return vendedores;
        }

        /// <summary>
        /// Artículos no descatalogados de una familia o de las familias de un mostrador.
        /// </summary>
        public IList<Articulo> GetListadoArticulo(FiltroListadoArticulos filtro, bool isOnLine)
        {
            List<Articulo> articulos = new List<Articulo>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand();
                command.Connection = connection;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine(string.Format("SELECT {0},", SqlHelperArticulo.GetDataMapArticulo().GetSelectFields("A")));
                sql.AppendLine("       (SELECT TOP(1) F.Descripcion FROM ArticulosFamilia AF INNER JOIN Familia F ON F.IdFamilia = AF.IdFamilia WHERE AF.IdArticulo = A.IdArticulo),");
                sql.AppendLine("       (SELECT TOP(1) CB.CodigoBarra FROM CodigoBarra CB WHERE CB.IdArticulo = A.IdArticulo)");
                sql.AppendLine("FROM Articulo A");
                sql.AppendLine("WHERE IsNull(A.IsDescatalogado,'False') = 'False'");
                if (filtro.Familia != null)
                {
                    sql.AppendLine("AND A.IdArticulo IN (SELECT AF.IdArticulo FROM ArticulosFamilia AF WHERE AF.IdFamilia = @IdFamilia)");
                    command.Parameters.AddWithValue("@IdFamilia", filtro.Familia.IdFamilia);
                }
                else if (filtro.Seccion != null)
                {
                    sql.AppendLine("AND A.IdArticulo IN (SELECT AF.IdArticulo FROM ArticulosFamilia AF");
                    sql.AppendLine("                     INNER JOIN FamiliasSeccion FS ON FS.IdFamilia = AF.IdFamilia WHERE FS.IdSeccion = @IdSeccion)");
                    command.Parameters.AddWithValue("@IdSeccion", filtro.Seccion.IdSeccion);
                }
                sql.AppendLine("ORDER BY A.Descripcion");
                command.CommandText = sql.ToString();

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        articulos.Add(BuildArticuloListado(dr, SqlHelperArticulo.Build(dr, null)));
                }
            }
            return articulos;
        }

        /// <summary>
        /// Completa el artículo leído con la descripción de su familia (columna 22) y su código de
        /// barras (23).
        /// </summary>
        public static Articulo BuildArticuloListado(IDataReader dr, Articulo articulo)
        {
            articulo.DescripcionFamilia = DataReaderHelper.GetString(dr, 22);
            if (!dr.IsDBNull(23))
                articulo.CodigosBarra.Add(new CodigoBarra(DataReaderHelper.GetString(dr, 23)));
            return articulo;
        }

        /// <summary>
        /// Stock de los artículos no descatalogados, de una familia si se indica, y sólo los de
        /// stock positivo si el filtro lo pide.
        /// </summary>
        public IList<Stock> GetListadoInventario(FiltroListadoInventario filtro, bool isOnLine)
        {
            List<Stock> stocks = new List<Stock>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand();
                command.Connection = connection;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT A.IdArticulo, A.Descripcion, A.TipoVenta, S.Unidades, A.Codigo,");
                sql.AppendLine("       (SELECT TOP(1) F.Descripcion FROM ArticulosFamilia AF INNER JOIN Familia F ON F.IdFamilia = AF.IdFamilia WHERE AF.IdArticulo = A.IdArticulo)");
                sql.AppendLine("FROM Articulo A");
                sql.AppendLine("LEFT JOIN Stock S ON S.IdArticulo = A.IdArticulo");
                sql.AppendLine("WHERE IsNull(A.IsDescatalogado,'False') = 'False'");
                if (filtro.Familia != null)
                {
                    sql.AppendLine("AND A.IdArticulo IN (SELECT AF.IdArticulo FROM ArticulosFamilia AF WHERE AF.IdFamilia = @IdFamilia)");
                    command.Parameters.AddWithValue("@IdFamilia", filtro.Familia.IdFamilia);
                }
                if (filtro.MostrarArticulosConStockPositivo)
                {
                    sql.AppendLine("AND S.Unidades > 0");
                }
                sql.AppendLine("ORDER BY A.Descripcion");
                command.CommandText = sql.ToString();

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        Stock stock = SqlHelperStock.BuildStock(dr);
                        stock.CodigoArticulo = DataReaderHelper.GetString(dr, 4);
                        stock.DescripcionFamilia = DataReaderHelper.GetString(dr, 5);
                        stocks.Add(stock);
                    }
                }
            }
            return stocks;
        }

        /// <summary>
        /// Precios de una tarifa (o de todas) para los artículos de una familia o de un mostrador.
        /// </summary>
        public IList<Precio> GetListadoPrecio(FiltroListadoPrecios filtro, bool isOnLine)
        {
            List<Precio> precios = new List<Precio>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand();
                command.Connection = connection;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT P.IdPrecio, P.UnidadesMinimo, P.UnidadesMaximo, P.PrecioDefecto,");
                sql.AppendLine("       P.FechaInicioOferta, P.FechaFinOferta, P.PrecioOferta,");
                sql.AppendLine("       P.IdTarifa, P.IdArticulo, A.Codigo, A.Descripcion, T.Descripcion, A.TipoVenta");
                sql.AppendLine("FROM Precio P");
                sql.AppendLine("INNER JOIN Articulo A ON A.IdArticulo = P.IdArticulo");
                sql.AppendLine("LEFT JOIN Tarifa T ON T.IdTarifa = P.IdTarifa");
                sql.AppendLine("WHERE IsNull(A.IsDescatalogado,'False') = 'False'");
                if (filtro.Tarifa != null)
                {
                    sql.AppendLine("AND P.IdTarifa = @IdTarifa");
                    command.Parameters.AddWithValue("@IdTarifa", filtro.Tarifa.IdTarifa);
                }
                if (filtro.Familia != null)
                {
                    sql.AppendLine("AND A.IdArticulo IN (SELECT AF.IdArticulo FROM ArticulosFamilia AF WHERE AF.IdFamilia = @IdFamilia)");
                    command.Parameters.AddWithValue("@IdFamilia", filtro.Familia.IdFamilia);
                }
                else if (filtro.Seccion != null)
                {
                    sql.AppendLine("AND A.IdArticulo IN (SELECT AF.IdArticulo FROM ArticulosFamilia AF");
                    sql.AppendLine("                     INNER JOIN FamiliasSeccion FS ON FS.IdFamilia = AF.IdFamilia WHERE FS.IdSeccion = @IdSeccion)");
                    command.Parameters.AddWithValue("@IdSeccion", filtro.Seccion.IdSeccion);
                }
                sql.AppendLine("ORDER BY T.Descripcion, A.Descripcion, P.UnidadesMinimo");
                command.CommandText = sql.ToString();

                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        Precio precio = SqlHelperPrecio.BuildPrecio(dr);
                        precio.IdTarifa = DataReaderHelper.GetInt(dr, 7);
                        precio.IdArticulo = DataReaderHelper.GetInt(dr, 8);
                        precio.CodigoArticulo = DataReaderHelper.GetString(dr, 9);
                        precio.DescripcionArticulo = DataReaderHelper.GetString(dr, 10);
                        precio.DescripcionTarifa = DataReaderHelper.GetString(dr, 11);
                        precio.TipoVenta = DataReaderHelper.GetSmallInt(dr, 12);
                        precios.Add(precio);
                    }
                }
            }
            return precios;
        }

        #endregion

        /// <summary>
        /// Totales por balanza: los documentos que quedan más los acumulados de las ventas borradas.
        /// </summary>
        public IList<AcumuladoVenta> GetVentasTotales(FiltroVentasTotales filtro, bool isOnLine)
        {
            List<AcumuladoVenta> resultado = new List<AcumuladoVenta>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(GetSqlVentasTotales(filtro), connection);
                command.Parameters.AddWithValue("@ModoTraining", filtro.ModoTraining);
                SetParametrosTipos(command, filtro.TiposDocumento);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        resultado.Add(BuildVentaTotal(dr));
                }
            }
            return resultado;
        }

        /// <summary>
        /// Una fila por balanza (IdBalanza y su número: el de Balanza o, si no está allí, como la
        /// balanza autónoma, el de Terminal), ordenadas por número.
        /// </summary>
        public static string GetSqlVentasTotales(FiltroVentasTotales filtro)
        {
            string documentos = "D.IsFinalizado = 'True' AND IsNull(D.ModoTraining,'False') = @ModoTraining AND IsNull(D.IsCancelado,'False') = 'False'"
                + CondicionTipos("D", filtro.TiposDocumento);

            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT T.IdBalanza, IsNull(B.Numero,IsNull(TE.Numero,0)), SUM(T.Importe), SUM(T.Operaciones), SUM(T.Unidades), SUM(T.Peso) FROM (");
            sql.AppendLine("  SELECT D.IdBalanza, SUM(D.TotalNeto) AS Importe, COUNT(D.IdDocumento) AS Operaciones, 0 AS Unidades, 0 AS Peso");
            sql.AppendLine("  FROM Documento D WHERE " + documentos + " GROUP BY D.IdBalanza");
            sql.AppendLine("  UNION ALL");
            sql.AppendLine("  SELECT D.IdBalanza, 0, 0, SUM(LD.Unidades), SUM(LD.Peso)");
            sql.AppendLine("  FROM Documento D INNER JOIN LineaDocumento LD ON LD.IdDocumento = D.IdDocumento");
            sql.AppendLine("  WHERE " + documentos + " GROUP BY D.IdBalanza");
            if (!filtro.ModoTraining)
            {
                sql.AppendLine("  UNION ALL");
                sql.AppendLine("  SELECT AV.IdBalanza, SUM(AV.Importe), SUM(AV.Operaciones), SUM(AV.Unidades), SUM(AV.Peso)");
                sql.AppendLine("  FROM AcumuladoVentas AV WHERE 1 = 1" + CondicionTipos("AV", filtro.TiposDocumento) + " GROUP BY AV.IdBalanza");
            }
            sql.AppendLine(") T LEFT JOIN Balanza B ON B.IdBalanza = T.IdBalanza");
            sql.AppendLine("LEFT JOIN Terminal TE ON TE.IdBalanza = T.IdBalanza");
            sql.AppendLine("GROUP BY T.IdBalanza, B.Numero, TE.Numero ORDER BY IsNull(B.Numero,TE.Numero)");
            return sql.ToString();
        }

        public static AcumuladoVenta BuildVentaTotal(IDataReader dr)
        {
            return new AcumuladoVenta
            {
                IdBalanza = DataReaderHelper.GetGuid(dr, 0),
                NumeroBalanza = DataReaderHelper.GetInt(dr, 1),
                Importe = DataReaderHelper.GetDecimal(dr, 2),
                Operaciones = DataReaderHelper.GetInt(dr, 3),
                Unidades = DataReaderHelper.GetDecimal(dr, 4),
                Peso = DataReaderHelper.GetDecimal(dr, 5)
            };
        }

        #region Métodos para las estadísticas de menú Estadísticas

        public IList<VentasPorEntidad> GetEstadisticaArticulo(FiltroEstadisticaEntidad filtro, bool isOnLine)
        {
            return LeerEstadistica(filtro, "LD.IdArticulo = @IdEntidad", filtro.IdArticulo, isOnLine);
        }

        public IList<VentasPorEntidad> GetEstadisticaCliente(FiltroEstadisticaEntidad filtro, bool isOnLine)
        {
            return LeerEstadistica(filtro, "D.IdContacto = @IdEntidad", filtro.IdCliente, isOnLine);
        }

        public IList<VentasPorEntidad> GetEstadisticaVendedor(FiltroEstadisticaEntidad filtro, bool isOnLine)
        {
            return LeerEstadistica(filtro, "LD.IdUsuario = @IdEntidad", filtro.IdVendedor, isOnLine);
        }

        /// <summary>
        /// Ventas diarias (importe, unidades, peso, operaciones) de una entidad entre las fechas
        /// del filtro.
        /// </summary>
        private IList<VentasPorEntidad> LeerEstadistica(FiltroEstadisticaEntidad filtro, string condicionEntidad, int idEntidad, bool isOnLine)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine("SELECT D.Fecha, COUNT(DISTINCT D.IdDocumento), SUM(LD.Unidades), SUM(LD.Peso),");
            sql.AppendLine("       IsNull(SUM(LD.ImporteConImpuestos),0) - IsNull(SUM(LD.DtosCabeceraConImpuestos),0)");
            sql.AppendLine("FROM LineaDocumento LD");
            sql.AppendLine("INNER JOIN Documento D ON D.IdDocumento = LD.IdDocumento");
            sql.AppendLine("WHERE " + CondicionDocumentos(filtro.TiposDocumento));
            sql.AppendLine("      AND " + condicionEntidad);
            sql.AppendLine("GROUP BY D.Fecha");
            sql.AppendLine("ORDER BY D.Fecha");

            List<VentasPorEntidad> ventas = new List<VentasPorEntidad>();
            using (SqlConnection connection = GetConnection(isOnLine))
            {
                connection.Open();
                SqlCommand command = new SqlCommand(sql.ToString(), connection);
                SetParametrosDocumentos(command, filtro.FechaInicio, filtro.FechaFin, filtro.ModoTraining, filtro.TiposDocumento);
                command.Parameters.AddWithValue("@IdEntidad", idEntidad);
                using (IDataReader dr = command.ExecuteReader())
                {
                    while (dr.Read())
                        ventas.Add(new VentasPorEntidad
                        {
                            Id = idEntidad,
                            Fecha = DataReaderHelper.GetDateTime(dr, 0),
                            Operaciones = DataReaderHelper.GetInt(dr, 1),
                            Unidades = DataReaderHelper.GetDecimal(dr, 2),
                            Peso = DataReaderHelper.GetDecimal(dr, 3),
                            Importe = DataReaderHelper.GetDecimal(dr, 4)
                        });
                }
            }
            return ventas;
        }

        #endregion

        #region Auxiliares

        /// <summary>
        /// Documentos finalizados, no cancelados, del modo indicado, entre @FechaInicio y @FechaFin.
        /// </summary>
        private static string CondicionDocumentos(IList<int> tiposDocumento)
        {
            return "D.IsFinalizado = 'True' AND D.Fecha >= @FechaInicio AND D.Fecha <= @FechaFin"
                + " AND IsNull(D.ModoTraining,'False') = @ModoTraining AND IsNull(D.IsCancelado,'False') = 'False'"
                + CondicionTipos("D", tiposDocumento);
        }

        private static string CondicionTipos(string alias, IList<int> tiposDocumento)
        {
            if (tiposDocumento == null || tiposDocumento.Count == 0)
                return "";
            List<string> nombres = new List<string>();
            for (int i = 0; i < tiposDocumento.Count; i++)
                nombres.Add("@TipoDocumento" + i);
            return string.Format(" AND {0}.TipoDocumento IN ({1})", alias, string.Join(",", nombres.ToArray()));
        }

        private static void SetParametrosTipos(SqlCommand command, IList<int> tiposDocumento)
        {
            if (tiposDocumento == null)
                return;
            for (int i = 0; i < tiposDocumento.Count; i++)
                command.Parameters.AddWithValue("@TipoDocumento" + i, tiposDocumento[i]);
        }

        private static void SetParametrosDocumentos(SqlCommand command, DateTime fechaInicio, DateTime fechaFin, bool modoTraining, IList<int> tiposDocumento)
        {
            command.Parameters.AddWithValue("@FechaInicio", fechaInicio);
            command.Parameters.AddWithValue("@FechaFin", fechaFin);
            command.Parameters.AddWithValue("@ModoTraining", modoTraining);
            SetParametrosTipos(command, tiposDocumento);
        }

        #endregion
    }
}
