using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    [Collection("Container")]
    public class ModelRemoteControlTests
    {
        private readonly Terminal terminal = new Terminal { TipoConexion = Terminal.SERVIDOR_RED, DireccionIPServidor = "192.0.2.10" };
        private readonly List<Balanza> registradas = new List<Balanza>();
        private readonly List<Balanza> insertadas = new List<Balanza>();
        private readonly List<object[]> numerosCambiados = new List<object[]>();

        public ModelRemoteControlTests()
        {
            var sistema = new Fake<IDataServiceSistema>()
                .On("GetTerminal", a => terminal)
                .On("GetBalanzasRed", a => registradas)
                .On("InsertBalanza", a => { insertadas.Add((Balanza)a[0]); return null; })
                .On("ExisteOtraBalanzaConMismoNumero", a => registradas.Exists(b => b.IdBalanza != (Guid)a[0] && b.Numero == (int)a[1]))
                .On("UpdateNumeroBalanza", a => { numerosCambiados.Add(a); return null; });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
        }

        [Fact]
        public void ServerRegistersANewClientUnderTheFirstFreeNumber()
        {
            registradas.Add(new Balanza { IdBalanza = Guid.NewGuid(), Numero = 1, NombreTerminal = "SERVIDOR" });
            registradas.Add(new Balanza { IdBalanza = Guid.NewGuid(), Numero = 2, NombreTerminal = "CAJA2" });
            var cliente = new Balanza { IdBalanza = Guid.NewGuid(), Numero = 2, NombreTerminal = "CAJA3" };

            ResultRegistroCliente result = new RemoteControlService().RegistrarCliente(cliente);

            Assert.True(result.IsOk);
            Assert.True(result.IsNumeroBalanzaChanged);
            Assert.Equal(3, result.NuevoNumeroBalanza);
            Assert.Same(cliente, Assert.Single(insertadas));
            Assert.Equal(3, cliente.Numero);
        }

        [Fact]
        public void OnlyANetworkServerAcceptsClientsAndNumbersAreNotShared()
        {
            var service = new RemoteControlService();
            var otra = new Balanza { IdBalanza = Guid.NewGuid(), Numero = 4 };
            registradas.Add(otra);
            Assert.True(service.IsServidorRed());
            Assert.False(service.CambiarNumeroBalanza(Guid.NewGuid(), 4));
            Assert.True(service.CambiarNumeroBalanza(otra.IdBalanza, 4));
            Assert.Single(numerosCambiados);

            terminal.TipoConexion = Terminal.CLIENTE_RED;
            Assert.False(service.IsServidorRed());
            Assert.True(service.ComprobarSiHayNuevoServidorRed("192.0.2.99"));
            Assert.False(service.ComprobarSiHayNuevoServidorRed("192.0.2.10"));
            ResultRegistroCliente result = service.RegistrarCliente(new Balanza { IdBalanza = Guid.NewGuid(), Numero = 5 });
            Assert.False(result.IsOk);
            Assert.Empty(insertadas);
        }
    }
}
