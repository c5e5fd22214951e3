using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.DataService;
using DRADEVO.Entities;
using Xunit;

namespace ScalePos.Tests.DataService
{
    /// <summary>
    /// One row read back through DataTable.CreateDataReader, positioned on the row.
    /// </summary>
    internal static class Fila
    {
        public static IDataReader Leer(params object[] columnas)
        {
            DataTable tabla = new DataTable();
            for (int i = 0; i < columnas.Length; i += 2)
                tabla.Columns.Add("C" + i, (Type)columnas[i]);
            object[] valores = new object[columnas.Length / 2];
            for (int i = 1; i < columnas.Length; i += 2)
                valores[i / 2] = columnas[i] ?? DBNull.Value;
            tabla.Rows.Add(valores);
            IDataReader dr = tabla.CreateDataReader();
            dr.Read();
            return dr;
        }

        public static string[] Parametros(SqlCommand command)
        {
            return command.Parameters.Cast<SqlParameter>().Select(p => p.ParameterName).ToArray();
        }
    }

    public class VentasPorEntidadSqlTests
    {
        [Fact]
        public void BalanzaFilterAddsTerminalClauseAndItsParameter()
        {
            var filtro = new FiltroVentasPorEntidad(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));
            Assert.DoesNotContain("@NumeroBalanza", SqlHelperVentasPorFecha.GetSqlTotalVentasPorFecha(filtro));
            var sinBalanza = new SqlCommand();
            SqlHelperVentasPorFecha.SetParametros(sinBalanza, filtro);
            Assert.DoesNotContain("@NumeroBalanza", Fila.Parametros(sinBalanza));

            filtro.Balanza = new Balanza { Numero = 7 };
            Assert.Contains("AND d.NumeroTerminal = @NumeroBalanza", SqlHelperVentasPorFecha.GetSqlUnidadesAndPesoPorFecha(filtro));
            Assert.Contains("AND d.NumeroTerminal = @NumeroBalanza", SqlHelperVentasPorHora.GetSqlUnidadesAndPesoPorHora(filtro));
            var command = new SqlCommand();
            SqlHelperVentasPorFecha.SetParametros(command, filtro);
            Assert.Equal(7, command.Parameters["@NumeroBalanza"].Value);
        }

        [Theory]
        [InlineData(new int[0], null)]
        [InlineData(new[] { 1 }, "AND D.TipoDocumento = 1")]
        [InlineData(new[] { 1, 3 }, "AND D.TipoDocumento IN (1,3)")]
        [InlineData(new[] { 0, 1, 3 }, "AND D.TipoDocumento IN (0,1,3)")]
        public void DocumentTypesNarrowTheQuery(int[] tipos, string clausula)
        {
            var filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            filtro.TiposDocumento.AddRange(tipos);
            string sql = SqlHelperVentasPorFecha.GetSqlTotalVentasPorFecha(filtro);
            if (clausula == null)
                Assert.DoesNotContain("TipoDocumento", sql);
            else
                Assert.Contains(clausula, sql);
        }

        [Fact]
        public void ArticleSalesFilterBySectionBeforeFamily()
        {
            var filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            filtro.Familia = new Familia { IdFamilia = 4 };
            string sql = SqlHelperVentasPorArticulo.GetSqlVentasPorArticulo(filtro);
            Assert.Contains("INNER JOIN ArticulosFamilia AF", sql);
            Assert.Contains("AND AF.IdFamilia=@IdFamilia", sql);

            filtro.Seccion = new Seccion { IdSeccion = 2 };
            sql = SqlHelperVentasPorArticulo.GetSqlVentasPorArticulo(filtro);
            Assert.Contains("AND D.IdSeccion = @IdSeccion", sql);
            Assert.DoesNotContain("AF.IdFamilia=@IdFamilia", sql);
            var command = new SqlCommand();
            SqlHelperVentasPorArticulo.SetParametrosVentasPorArticulo(command, filtro);
            Assert.Equal(new[] { "@FechaInicio", "@FechaFin", "@ModoTraining", "@IdSeccion" }, Fila.Parametros(command));
        }

        [Fact]
        public void ArticleSalesWithSectionAndFamilyDoNotJoinFamilies()
        {
            var filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
            filtro.Seccion = new Seccion { IdSeccion = 2 };
            filtro.Familia = new Familia { IdFamilia = 4 };
            Assert.DoesNotContain("ArticulosFamilia", SqlHelperVentasPorArticulo.GetSqlVentasPorArticulo(filtro));
        }

        [Fact]
        public void PaymentQueriesBindOnlyTheBoundsAndCurrencyGiven()
        {
            var filtro = new FiltroVentasPorEntidad();
            filtro.FechaFin = new DateTime(2024, 2, 1);
            filtro.Moneda = new Moneda { IdMoneda = 3 };
            string ventas = SqlHelperVentasPorMedioPago.GetSqlVentasPorMedioPago(filtro);
            string sobrePago = SqlHelperVentasPorMedioPago.GetSqlSobrePago(filtro);
            Assert.DoesNotContain("@FechaInicio", ventas + sobrePago);
            Assert.Contains("AND mpd.IdMoneda = @IdMoneda", ventas);
            Assert.Contains("AND mpd.IdMonedaSobrePago = @IdMoneda", sobrePago);

            var command = new SqlCommand();
            SqlHelperVentasPorMedioPago.SetCommandParameters(command, filtro);
            Assert.Equal(new[] { "@FechaFin", "@IdMoneda", "@ModoTraining" }, Fila.Parametros(command));
        }

        [Fact]
        public void RowsBuildSalesEntriesAndTheNoSectionGroup()
        {
            VentasPorEntidad dia = SqlHelperVentasPorFecha.BuildRegistroTotalVentasPorFecha(
                Fila.Leer(typeof(DateTime), new DateTime(2024, 3, 5), typeof(int), 12, typeof(decimal), 99.5m));
            Assert.Equal(new DateTime(2024, 3, 5), dia.Fecha);
            Assert.Equal(12m, dia.Operaciones);
            Assert.Equal(99.5m, dia.Importe);

            VentasPorEntidad sinSeccion = SqlHelperVentasPorSeccion.BuildRegistroTotalesVentaPorSeccion(
                Fila.Leer(typeof(int), null, typeof(int), null, typeof(string), null, typeof(decimal), 10m, typeof(int), 2));
            Assert.Equal(0, sinSeccion.Id);
            Assert.Equal("", sinSeccion.Codigo);
            Assert.Equal(10m, sinSeccion.Importe);

            VentasPorEntidad seccion = SqlHelperVentasPorSeccion.BuildRegistroTotalesVentaPorSeccion(
                Fila.Leer(typeof(int), 5, typeof(int), 51, typeof(string), "Carniceria", typeof(decimal), 1m, typeof(int), 1));
            Assert.Equal("51", seccion.Codigo);
        }
    }

    public class DocumentoSqlTests
    {
        [Fact]
        public void DocumentListFiltersByTypesNumberAndFullDateRange()
        {
            var filtro = new FiltroDocumento();
            string sql = SqlHelperDocumento.GetSelectDocumentos(filtro);
            Assert.DoesNotContain("TipoDocumento =", sql);
            Assert.DoesNotContain("@Numero", sql);
            Assert.DoesNotContain("@FechaInicio", sql);

            filtro.TiposDocumento.Add(1);
            filtro.TiposDocumento.Add(2);
            filtro.Numero = 15;
            filtro.FechaInicio = new DateTime(2024, 1, 1);
            filtro.FechaFin = new DateTime(2024, 1, 31);
            sql = SqlHelperDocumento.GetSelectDocumentos(filtro);
            Assert.Contains("AND D.TipoDocumento IN (@TipoDocumento0,@TipoDocumento1)", sql);
            Assert.Contains("AND D.Numero=@Numero", sql);
            Assert.Contains("AND D.Fecha>=@FechaInicio AND D.Fecha<=@FechaFin", sql);

            var command = new SqlCommand();
            SqlHelperDocumento.SetParametrosFiltroDocumento(command, filtro);
            Assert.Equal(new[] { "@TipoDocumento0", "@TipoDocumento1", "@Numero", "@FechaInicio", "@FechaFin", "@ModoTraining" },
                Fila.Parametros(command));
            Assert.Equal(2, command.Parameters["@TipoDocumento1"].Value);
        }

        [Theory]
        [InlineData(false, false, (short)0, 1, 0, 0)]
        [InlineData(false, false, (short)1, 1, 4, 0)]
        [InlineData(false, false, (short)2, 1, 4, 9)]
        [InlineData(false, true, (short)0, 1, 4, 9)]
        [InlineData(true, false, (short)0, -2, 0, 0)]
        public void NumberingScopeFollowsTheNumberingTypeAndTraining(bool training, bool local, short tipoNumeracion,
            int tipoEsperado, int seccionEsperada, int terminalEsperado)
        {
            var documento = new Documento { TipoDocumento = 1, IdSeccion = 4, NumeroTerminal = 9, ModoTraining = training, IsLocal = local };
            var command = new SqlCommand();
            SqlHelperNumeracion.SetParametrosNumeroDocumento(command, documento, tipoNumeracion);
            Assert.Equal(tipoEsperado, command.Parameters["@TipoDocumento"].Value);
            Assert.Equal(seccionEsperada, command.Parameters["@IdSeccion"].Value);
            Assert.Equal(terminalEsperado, command.Parameters["@NumeroTerminal"].Value);
            Assert.Equal(training, command.Parameters["@ModoTraining"].Value);
        }

        [Fact]
        public void DocumentRowBuildsTheDocumentInMapOrder()
        {
            Guid idGlobal = Guid.NewGuid();
            IDataReader dr = Fila.Leer(
                typeof(int), 10, typeof(Guid), idGlobal, typeof(int), 1, typeof(int), 2, typeof(int), 3, typeof(int), 44,
                typeof(bool), true, typeof(int), 5, typeof(int), 0, typeof(int), 1, typeof(Guid), null,
                typeof(DateTime), new DateTime(2024, 5, 6), typeof(int), 1405, typeof(decimal), 0m, typeof(decimal), 12m,
                typeof(decimal), 0m, typeof(decimal), 2m, typeof(decimal), 12m, typeof(decimal), 0m, typeof(int), 1,
                typeof(decimal), 1m, typeof(bool), true, typeof(int), 0, typeof(Guid), null, typeof(int), 0,
                typeof(bool), false, typeof(bool), false, typeof(short), (short)2, typeof(Guid), null, typeof(bool), null,
                typeof(bool), false, typeof(string), "A", typeof(int), 7);

            Documento documento = SqlHelperDocumento.BuildDocumento(dr);
            Assert.Equal(10, documento.IdDocumento);
            Assert.Equal(idGlobal, documento.IdGlobal);
            Assert.Equal(44, documento.Numero);
            Assert.Equal(1405, documento.Hora);
            Assert.Equal(12m, documento.TotalNeto);
            Assert.Equal(2, documento.NumCopias);
            Assert.Equal(Guid.Empty, documento.IdArqueo);
            Assert.False(documento.ModoTraining);
            Assert.Equal("A", documento.Serie);
            Assert.Equal(7, documento.NumeroSerie);
            Assert.False(documento.IsModified);
        }
    }

    public class MaestrosSqlTests
    {
        [Fact]
        public void CurrencySelectsHideDiscontinuedAndFilterByDescriptionOnlyWhenGiven()
        {
            Assert.Contains("IsNull(M.IsDescatalogada, 'False') = 'False'", SqlHelperMoneda.GetSelectMonedas(false));
            Assert.DoesNotContain("IsDescatalogada, 'False'", SqlHelperMoneda.GetSelectMonedas(true));
            Assert.DoesNotContain("@Descripcion", SqlHelperMoneda.GetSelectMoneda(""));
            Assert.Contains("M.Descripcion LIKE '%'+@Descripcion+'%'", SqlHelperMoneda.GetSelectMoneda("eur"));

            Moneda moneda = SqlHelperMoneda.BuildMoneda(Fila.Leer(typeof(int), 2, typeof(string), "Euro", typeof(short), (short)2,
                typeof(string), "EUR", typeof(bool), null, typeof(byte[]), null, typeof(bool), true));
            Assert.Equal(2, moneda.Decimales);
            Assert.False(moneda.MostrarInicialesDelante);
            Assert.True(moneda.IsDescatalogada);
        }

        [Fact]
        public void SectionSelectFiltersByNameAndSortsOnRequest()
        {
            string sql = SqlHelperSeccion.GetSelect(new FiltroSeccion());
            Assert.DoesNotContain("WHERE", sql);
            Assert.DoesNotContain("ORDER BY", sql);

            sql = SqlHelperSeccion.GetSelect(new FiltroSeccion(true) { Nombre = "Car" });
            Assert.Contains("WHERE S.Nombre LIKE @Nombre+'%'", sql);
            Assert.Contains("ORDER BY Nombre", sql);
        }

        [Theory]
        [InlineData(false, "Ana", true, "WHERE U.IsDescatalogado = 0|AND U.Nombre LIKE @Nombre+'%'")]
        [InlineData(false, "Ana", false, "WHERE U.IsDescatalogado = 0|AND U.Nombre LIKE '%'+@Nombre+'%'")]
        [InlineData(false, null, true, "WHERE U.IsDescatalogado = 0")]
        [InlineData(true, "Ana", true, "WHERE 1 = 1|AND U.Nombre LIKE @Nombre+'%'")]
        [InlineData(true, null, true, "")]
        public void UserSelectCombinesDiscontinuedAndName(bool verDescatalogados, string nombre, bool startsWith, string clausulas)
        {
            string sql = SqlHelperUsuario.GetSelect(new FiltroUsuario { VerDescatalogados = verDescatalogados, FiltroNombre = nombre }, startsWith);
            if (clausulas == "")
                Assert.DoesNotContain("WHERE", sql);
            foreach (string clausula in clausulas.Split('|').Where(c => c != ""))
                Assert.Contains(clausula, sql);
        }

        [Fact]
        public void TerminalUpdateWritesOnlyTheTerminalsOwnRow()
        {
            Assert.Contains("WHERE IdBalanza=@IdBalanza", SqlHelperTerminal.GetUpdate());
        }

        [Fact]
        public void TicketTemplateInsertDeclaresNoVariableItsParametersCarry()
        {
            var command = new SqlCommand(SqlHelperPlantillasTiquet.GetInsert());
            SqlHelperPlantillasTiquet.SetParametrosUpdateInsert(command, new PlantillaTiquet { Descripcion = "Tiquet" });
            foreach (string nombre in Fila.Parametros(command))
                Assert.DoesNotContain("DECLARE " + nombre + " ", command.CommandText, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void ScaleIdChangeReportsAFailedConnection()
        {
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<ILocalConnectionFactory>(new ScalePos.Tests.Model.Fake<ILocalConnectionFactory>()
                .On("GetConnection", a => new SqlConnection("Data Source=localhost,1;Connect Timeout=1")).Object);
            Assert.ThrowsAny<SqlException>(() => new DataServiceSistema().ActualizarIdBalanza(Guid.NewGuid(), Guid.NewGuid()));
        }

        [Fact]
        public void ArticleApproximateWeightIsBoundAsDecimal()
        {
            var command = new SqlCommand();
            SqlHelperArticulo.SetParametrosCommand(command, null);
            Assert.Equal(SqlDbType.Decimal, command.Parameters["@PesoAproximado"].SqlDbType);
            Assert.Equal(4, command.Parameters["@PesoAproximado"].Scale);
        }

        [Fact]
        public void RegisteredUsersAreListedByIdAndAnEmptyListMatchesNone()
        {
            var filtro = new FiltroUsuario { UsarRegistroEntrada = true, VerDescatalogados = true, ListaRegistrados = new List<int>() };
            Assert.Contains("WHERE U.IdUsuario IN (-1)", SqlHelperUsuario.GetSelect(filtro, true));

            filtro.ListaRegistrados = new List<int> { 3, 7 };
            filtro.IncluirImagen = true;
            string sql = SqlHelperUsuario.GetSelect(filtro, true);
            Assert.Contains("WHERE U.IdUsuario IN (3,7)", sql);
            Assert.Contains("LEFT JOIN UsuarioImagen UI", sql);
        }
    }

    public class ScriptTablasTests
    {
        [Fact]
        public void ScriptCreatesEveryTableAndColumnTheDataMapsReadAndWrite()
        {
            string[] sentencias = new ScriptLoader().LoadScripts(Assembly.Load("ScalePos"), "ScalePos.Script.Script.sql",
                "ScalePos", "ScalePos.mdf", "usuario", "clave");
            Dictionary<string, string> tablas = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string sentencia in sentencias)
            {
                Match m = Regex.Match(sentencia, @"CREATE TABLE \[dbo\]\.\[(\w+)\]");
                if (m.Success)
                    tablas[m.Groups[1].Value] = sentencia;
            }

            var mapas = typeof(SqlHelperDocumento).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Where(m => m.ReturnType == typeof(DataMap) && m.GetParameters().Length == 0)
                .Select(m => (DataMap)m.Invoke(null, null)).ToList();
            Assert.True(mapas.Count > 20);
            foreach (DataMap mapa in mapas)
            {
                Assert.True(tablas.ContainsKey(mapa.TableName), mapa.TableName);
                foreach (FieldMap campo in mapa.Fields)
                    Assert.True(tablas[mapa.TableName].Contains("[" + campo.FieldName + "]"), mapa.TableName + "." + campo.FieldName);
            }
        }
    }
}
