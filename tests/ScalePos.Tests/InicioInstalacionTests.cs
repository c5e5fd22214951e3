using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Entities;
using DRADEVO.Model;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Modules
{
    /// <summary>
    /// The start and the installation: the terminals offered when this one is not found, and what
    /// the database creation leaves for the sale (sale types and the default templates of Data\es-ES).
    /// </summary>
    [Collection("Container")]
    public class InicioInstalacionTests
    {
        [Fact]
        public void TerminalNoEncontrado_LaListaLeeTodasLasTerminalesConLasColumnasQueLeeBuild()
        {
            string sql = SqlHelperTerminal.GetSelectTerminales();

            Assert.StartsWith(SqlHelperTerminal.GetSelectTerminal().Replace("TOP(1) ", ""), sql);
            Assert.DoesNotContain("WHERE", sql);
        }

        [Fact]
        public void LaCreacionDeLaBaseDeDatos_DejaLosTiposDeVentaYLasPlantillasPorDefecto()
        {
            List<TipoVenta> tipos = null;
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceInicializacion>(new Fake<IDataServiceInicializacion>()
                .On("InsertTiposVenta", a => { tipos = (List<TipoVenta>)a[0]; return null; }).Object);
            var model = new ModelCreacionBD();

            model.InsertTiposVenta();

            // The terminal starts on sale type 1; the labels step gives type 5 its total label.
            TipoVenta venta = tipos.Single(t => t.IdTipoVenta == TipoVenta.MODO_VENTA);
            Assert.True(venta.CobrarVenta && venta.Total_ImprimirTiquet);
            Assert.Contains(tipos, t => t.IdTipoVenta == TipoVenta.MODO_ENVASADO && t.Venta_ImprimirEtiqueta);

            List<DataTable> tablas = model.GestorData.GetDataTablesTiquets("es-ES");
            int idTiquet = model.GestorData.GetIdDefaultTiquet();
            Assert.Contains(tablas.Single(t => t.TableName == "ElementoTiquet").Rows.Cast<DataRow>(),
                r => (int)r["IdPlantillaTiquet"] == idTiquet && (short)r["TipoElemento"] == ElementoTiquet.TIPO_TOTAL);
            Assert.NotEqual(0, model.GestorData.GetIdDefaultEtiqueta(TipoEtiqueta.EtiquetaArticulo, "es-ES"));
            Assert.NotEqual(0, model.GestorData.GetIdDefaultEtiqueta(TipoEtiqueta.EtiquetaTotalVenta, "es-ES"));

            // The bulk copy maps columns by position: each table has the script's columns, in order.
            string[] script = new ScriptLoader().LoadScripts(Assembly.Load("ScalePos"), "ScalePos.Script.Script.sql",
                "ScalePos", "ScalePos.mdf", "usuario", "clave");
            foreach (DataTable tabla in tablas.Concat(model.GestorData.GetDataTablesEtiquetas("es-ES")))
            {
                string crear = script.Single(s => s.Contains("CREATE TABLE [dbo].[" + tabla.TableName + "]"));
                Assert.Equal(Regex.Matches(crear, @"^\s+\[(\w+)\] \w+", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value),
                    tabla.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            }
        }
    }
}
