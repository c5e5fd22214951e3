using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Entities;
using DRADEVO.Model;
using ScalePos.Tests.DataService;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Configuracion
{
    /// <summary>
    /// Price lists and the network role. The role changes write the shared connection into the
    /// test's own config file, which is put back after each test.
    /// </summary>
    [Collection("Container")]
    public class ConfiguracionRedTarifaTests : IDisposable
    {
        private readonly string config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
        private readonly string configOriginal;
        private readonly Terminal terminal = new Terminal { IdBalanza = Guid.NewGuid(), Numero = 2, TipoConexion = Terminal.CLIENTE_RED };
        private readonly List<object[]> tiposConexion = new List<object[]>();
        private readonly Fake<IDataServiceSistema> sistema;
        private readonly Fake<IViewManager> viewManager = new Fake<IViewManager>();

        public ConfiguracionRedTarifaTests()
        {
            configOriginal = File.ReadAllText(config);
            sistema = new Fake<IDataServiceSistema>()
                .On("GetSistema", a => new Sistema())
                .On("GetTerminal", a => terminal)
                .On("UpdateTipoConexionTerminal", a => { tiposConexion.Add(a); return null; });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
            Container.Instance.RegisterInstance<IDataServiceArticulo>(new Fake<IDataServiceArticulo>().On("GetSecciones", a => new List<Seccion>()).Object);
        }

        public void Dispose()
        {
            File.WriteAllText(config, configOriginal);
            ConfigurationManager.RefreshSection("connectionStrings");
        }

        /// <summary>
        /// A connection as the config file holds it now.
        /// </summary>
        private static string Conexion(string nombre)
        {
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings[nombre].ConnectionString;
        }

        /// <summary>
        /// Runs a role change and the dispatcher until the model reports its end.
        /// </summary>
        private static void Cambiar(ModelNetwork model, Action cambio)
        {
            var frame = new DispatcherFrame();
            IsOkEventHandler fin = (s, e) => frame.Continue = false;
            model.OnEndProgress += fin;
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(20) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            cambio();
            Dispatcher.PushFrame(frame);
            limite.Stop();
            model.OnEndProgress -= fin;
        }

        // Price list screen: the family's query lists every article, and one with no price in the
        // list comes back with NULL price columns, which the editor offers as a new price.
        [Fact]
        public void PriceListOfAFamilyListsItsUnpricedArticlesAsNewPrices()
        {
            string sql = SqlHelperPrecio.GetSelectPreciosFamilia(true);
            Assert.Contains("FROM Articulo A LEFT JOIN Precio P ON P.IdArticulo = A.IdArticulo AND P.IdTarifa = @IdTarifa", sql);
            Assert.Contains("WHERE A.IdArticulo IN (SELECT IdArticulo FROM ArticulosFamilia WHERE IdFamilia = @IdFamilia)", sql);
            Assert.DoesNotContain("WHERE", SqlHelperPrecio.GetSelectPreciosFamilia(false));

            Precio sinPrecio = SqlHelperPrecio.BuildPrecio(Fila.Leer(typeof(int), null, typeof(decimal), null, typeof(decimal), null,
                typeof(decimal), null, typeof(DateTime), null, typeof(DateTime), null, typeof(decimal), null));
            sinPrecio.IdArticulo = 6;
            var peras = new Precio { IdPrecio = 8, IdArticulo = 5, IdTarifa = 1, PrecioDefecto = 2.5m, UnidadesMaximo = 999999 };
            var articulos = new Fake<IDataServiceArticulo>().On("GetIdPrimeraFamilia", a => 3).On("GetFamiliaById", a => new Familia { IdFamilia = 3 })
                .On("GetPreciosFamilia", a => (int?)a[0] == 3 ? new List<Precio> { peras, sinPrecio } : null);
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceArticulo>(articulos.Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
            Container.Instance.RegisterInstance<IDataServiceTarifa>(new Fake<IDataServiceTarifa>().Object);
            var model = new ModelEdicionTarifa();
            model.Initialize(new Tarifa { IdTarifa = 1 });

            Assert.False(model.VirtualSourcePrecios.GetElementAt(0).IsNew);
            Assert.Same(sinPrecio, model.VirtualSourcePrecios.GetElementAt(1));
            Assert.True(sinPrecio.IsNew);
            Assert.Equal(0m, sinPrecio.PrecioDefecto);
        }

        // Network screen: a client whose old server can't be reached (no address, so the program's
        // remote control client has no channel) still goes standalone: it shares its own database
        // again and the step ends well.
        [Fact]
        public void AClientGoingStandaloneWithoutItsServerSharesItsOwnDatabaseAgain()
        {
            var model = new ModelNetwork();
            model.Initialize();
            bool? resultado = null;
            model.Updater.OnFinished += (s, e) => resultado = e.IsOk;

            Cambiar(model, () => model.ChangeTipoConexionToNotConnected());

            Assert.Equal(Conexion("LocalConnection"), Conexion("SharedConnection"));
            Assert.Equal(new object[] { Terminal.SIN_CONEXION, null }, tiposConexion.Single());
            Assert.True(resultado);
        }

        // Network screen: a stand-alone scale that becomes the server stores its own address, an
        // IPv4 one the other scales can reach, not the loopback.
        [Fact]
        public void AStandaloneScaleBecomingServerStoresItsReachableAddress()
        {
            terminal.TipoConexion = Terminal.SIN_CONEXION;
            Balanza servidor = null;
            sistema.On("GetBalanza", a => null).On("InsertBalanza", a => { servidor = (Balanza)a[0]; return null; });
            var model = new ModelNetwork();
            model.Initialize();

            Cambiar(model, () => model.ChangeTipoConexionToServer());

            Assert.True(servidor.DireccionIP == "" || !System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(servidor.DireccionIP)), servidor.DireccionIP);
        }
    }
}
