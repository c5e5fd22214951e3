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
        private readonly Terminal terminal = new Terminal { IdBalanza = Guid.NewGuid(), Numero = 2, TipoConexion = Terminal.SIN_CONEXION, DireccionIPServidor = "192.0.2.10" };
        private readonly List<Balanza> balanzas = new List<Balanza>();
        private readonly List<object[]> tiposConexion = new List<object[]>();
        private readonly Dictionary<string, Fake<IRemoteControlService>> remotos = new Dictionary<string, Fake<IRemoteControlService>>();
        private readonly Fake<IDataServiceSistema> sistema;
        private readonly Fake<IViewManager> viewManager = new Fake<IViewManager>();

        public ConfiguracionRedTarifaTests()
        {
            configOriginal = File.ReadAllText(config);
            sistema = new Fake<IDataServiceSistema>()
                .On("GetSistema", a => new Sistema())
                .On("GetTerminal", a => terminal)
                .On("GetBalanzasRed", a => balanzas)
                .On("GetBalanza", a => balanzas.FirstOrDefault(b => b.IdBalanza == (Guid)a[0]))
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

        private Fake<IRemoteControlService> Remoto(string ip)
        {
            if (!remotos.ContainsKey(ip))
                remotos[ip] = new Fake<IRemoteControlService>();
            return remotos[ip];
        }

        private ModelNetwork Red()
        {
            var model = new ModelNetwork();
            model.Initialize();
            ((ModelNetworkUpdater)model.Updater).NuevoCliente = ip => new Fake<IRemoteControlClient>().On("get_Service", a => Remoto(ip).Object).Object;
            return model;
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

        // Network screen: a standalone scale that becomes a client of 192.0.2.10 registers there
        // and shares the server's database; made server afterwards it shares its own again and
        // takes the other scales of the network, telling them its address and SQL server.
        [Fact]
        public void AClientSharesTheServersDatabaseAndAsServerTakesTheOtherScales()
        {
            Remoto("192.0.2.10").On("RegistrarCliente", a => new ResultRegistroCliente { IsOk = true, ConexionSQL = @"SERVIDOR\SQLEXPRESS" });
            Remoto("localhost").On("InicializarDatosCliente", a => true);
            var nuevosServidores = new List<Balanza>();
            Remoto("192.0.2.30").On("ChangeServidorBalanza", a => { nuevosServidores.Add((Balanza)a[0]); return true; });
            object[] servidorEnBalanzas = null;
            sistema.On("SetNuevoServidorEnBalanzas", a => { servidorEnBalanzas = a; return null; });
            var model = Red();

            Cambiar(model, () => model.ChangeTipoConexionToClient());

            Assert.StartsWith(@"Data Source=SERVIDOR\SQLEXPRESS;Initial Catalog=ScalePos;", Conexion("SharedConnection"));
            Assert.Equal(new object[] { Terminal.CLIENTE_RED, "192.0.2.10" }, tiposConexion.Single());
            Assert.Contains("RegistrarCliente", remotos["192.0.2.10"].Llamadas);
            Assert.Contains("InicializarDatosCliente", remotos["localhost"].Llamadas);

            balanzas.Add(new Balanza { IdBalanza = Guid.NewGuid(), Numero = 1, DireccionIP = "192.0.2.10", TipoConexion = Terminal.SERVIDOR_RED });
            balanzas.Add(new Balanza { IdBalanza = terminal.IdBalanza, Numero = 2, DireccionIP = "192.0.2.20", TipoConexion = Terminal.CLIENTE_RED });
            balanzas.Add(new Balanza { IdBalanza = Guid.NewGuid(), Numero = 3, DireccionIP = "192.0.2.30", TipoConexion = Terminal.CLIENTE_RED });
            Remoto("192.0.2.10").On("ChangeServidorBalanza", a => { nuevosServidores.Add((Balanza)a[0]); return true; });
            Cambiar(model, () => model.ChangeTipoConexionToServer());

            Assert.Equal(Conexion("LocalConnection"), Conexion("SharedConnection"));
            Assert.Equal(new object[] { Terminal.SERVIDOR_RED, null }, tiposConexion.Last());
            Assert.Contains("DeRegistrarCliente", remotos["192.0.2.10"].Llamadas);
            Assert.Equal(new object[] { terminal.IdBalanza, "192.0.2.20" }, servidorEnBalanzas);
            Assert.Equal(2, nuevosServidores.Count);
            Assert.All(nuevosServidores, b => Assert.Equal("192.0.2.20", b.DireccionIP));
            Assert.All(nuevosServidores, b => Assert.Equal("localhost", b.ConexionSQL));
            Assert.All(model.Updater.Progress.Steps, p => Assert.Equal(NetworkStepStatus.finalizadoOk, p.Status));
        }

        // Network screen: a server with two clients still on it (each asked with the address it
        // registered with) asks first and, confirmed, disconnects them; the client that refuses
        // shows as a failed step and the change reports it.
        [Fact]
        public void AServerGoingStandaloneDisconnectsItsClientsAndReportsEachOne()
        {
            terminal.TipoConexion = Terminal.SERVIDOR_RED;
            balanzas.Add(new Balanza { IdBalanza = terminal.IdBalanza, Numero = 2, TipoConexion = Terminal.SERVIDOR_RED });
            foreach (var cliente in new[] { new { Ip = "192.0.2.30", Ok = true }, new { Ip = "192.0.2.40", Ok = false } })
            {
                balanzas.Add(new Balanza { IdBalanza = Guid.NewGuid(), Numero = balanzas.Count + 2, DireccionIP = cliente.Ip, DireccionIPServidor = "192.0.2.10", TipoConexion = Terminal.CLIENTE_RED });
                bool ok = cliente.Ok;
                Remoto(cliente.Ip).On("ComprobarSiHayNuevoServidorRed", a => (string)a[0] != "192.0.2.10").On("DesconectarBalanzaRed", a => ok);
            }
            EventHandler<MessageBoxClosedEventArgs> alCerrar = null;
            viewManager.On("add_OnMessageBoxClosed", a => { alCerrar = (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; });
            var model = Red();
            bool? resultado = null;
            model.Updater.OnFinished += (s, e) => resultado = e.IsOk;

            Cambiar(model, () =>
            {
                model.ChangeTipoConexionToNotConnected();
                Assert.NotNull(alCerrar);
                alCerrar(viewManager.Object, new MessageBoxClosedEventArgs(Guid.Empty, false));
            });

            Assert.All(new[] { "192.0.2.30", "192.0.2.40" }, ip => Assert.Contains("DesconectarBalanzaRed", remotos[ip].Llamadas));
            Assert.Contains("DeleteBalanzas", sistema.Llamadas);
            Assert.Equal(new object[] { Terminal.SIN_CONEXION, null }, tiposConexion.Single());
            Assert.Equal(new[] { NetworkStepStatus.finalizadoOk, NetworkStepStatus.finalizadoError, NetworkStepStatus.finalizadoOk },
                model.Updater.Progress.Steps.Select(p => p.Status).ToArray());
            Assert.False(resultado);
        }
    }
}
