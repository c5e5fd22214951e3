using System;
using System.IO;
using System.Runtime.Serialization;
using DRADEVO.Entities;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoRedTests
    {
        static T Viajar<T>(T valor)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, valor);
                ms.Position = 0;
                return (T)serializer.ReadObject(ms);
            }
        }

        [Fact]
        public void ScaleAndTerminalCrossTheRemoteControlService()
        {
            var terminal = new Terminal { IdBalanza = Guid.NewGuid(), Numero = 3, NombreTerminal = "Balanza 3", TipoConexion = Terminal.CLIENTE_RED, DireccionIPServidor = "servidor" };
            var balanza = new Balanza();
            balanza.AssignFromTerminal(terminal);
            balanza.IdOperacion = Guid.NewGuid();

            Balanza recibida = Viajar(balanza);
            Assert.Equal(terminal.IdBalanza, recibida.IdBalanza);
            Assert.Equal(3, recibida.Numero);
            Assert.Equal("servidor", recibida.DireccionIPServidor);
            Assert.Equal(balanza.IdOperacion, recibida.IdOperacion);
            Assert.Equal(Terminal.CLIENTE_RED, recibida.TipoConexion);

            Terminal terminalRecibido = Viajar(terminal);
            Assert.Equal("Balanza 3", terminalRecibido.NombreTerminal);
            Assert.Equal(Terminal.CLIENTE_RED, terminalRecibido.TipoConexion);
        }
    }
}
