using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DRADEVO.Entities;
using DRADEVO.Replicacion;
using Xunit;

namespace ScalePos.Tests.Replicacion
{
    /// <summary>
    /// IReplicationService de prueba: anota cada llamada (método y argumentos) y responde con
    /// Respond, o con un valor vacío del tipo devuelto.
    /// </summary>
    class FakeService : RealProxy
    {
        public readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();
        public Func<string, object[], object> Respond = (method, args) => null;

        public FakeService() : base(typeof(IReplicationService)) { }

        public IReplicationService Service { get { return (IReplicationService)GetTransparentProxy(); } }

        public IEnumerable<object[]> Args(string method) { return Calls.Where(c => c.Key == method).Select(c => c.Value); }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(new KeyValuePair<string, object[]>(call.MethodName, call.Args));
            try
            {
                Type type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                object result = Respond(call.MethodName, call.Args);
                if (result == null && type != typeof(void) && (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }
    }

    class FakeFactory : IReplicationServiceFactory
    {
        public FakeService Central = new FakeService();
        public int Conexiones;
        public IReplicationService GetService(string ipServer) { Conexiones++; return Central.Service; }
        public void CloseService() { }
    }

    public class ReplicacionTests
    {
        static ChangesSummary Summary(long newAnchor, params TableChanges[] changes)
        {
            var summary = new ChangesSummary { OldAnchor = 5, NewAnchor = newAnchor };
            summary.Changes.AddRange(changes);
            return summary;
        }

        [Fact]
        public void ClienteAplicaLosCambiosDelServidorEnElOrdenDeLasTablasYPorPaginas()
        {
            var local = new FakeService();
            var guidServidor = Guid.NewGuid();
            local.Respond = (method, args) =>
            {
                if (method == "GetInfoTerminal") return new InfoTerminal { IsClientConnectedToServer = true, IPServer = "servidor" };
                if (method == "GetIdBalanza" && (string)args[0] == "SharedConnection") return guidServidor;
                if (method == "GetChangesSummary" && (string)args[0] == "SharedConnection")
                    return Summary(9,
                        new TableChanges { TableName = "Diapositiva", InsertCount = 5 },
                        new TableChanges { TableName = "Articulo", InsertCount = 3, DeleteCount = 1 },
                        new TableChanges { TableName = "NoReplicada", InsertCount = 1 },
                        new TableChanges { TableName = "Sistema", UpdateCount = 1, DeleteCount = 2 });
                return null;
            };
            var replication = new Replication(local.Service, new FakeFactory());
            replication.Configure();
            replication.Initialize();

            // Los cambios del servidor se leen en SharedConnection sin los escritos por la balanza,
            // y se escriben en LocalConnection con el id del servidor.
            Assert.All(local.Args("GetInserts"), a => Assert.Equal("SharedConnection", a[0]));
            Assert.All(local.Args("ApplyInserts"), a => Assert.Equal(new object[] { "LocalConnection", guidServidor }, a.Take(2)));
            // Inserts y updates en el orden de TableMappings; deletes al final y en orden inverso.
            var escrituras = local.Calls.Where(c => c.Key.StartsWith("Apply")).Select(c => c.Key.Substring(5) + " " + c.Value[2]);
            Assert.Equal(new[] { "Updates Sistema", "Inserts Articulo", "Inserts Diapositiva", "Inserts Diapositiva",
                "Inserts Diapositiva", "Deletes Articulo", "Deletes Sistema" }, escrituras);
            // Diapositiva va de 2 en 2: páginas 0, 1 y 2 de 3.
            var paginas = local.Args("GetInserts").Where(a => (string)a[4] == "Diapositiva").Select(a => (SyncPage)a[5]);
            Assert.Equal(new[] { "0/3/2", "1/3/2", "2/3/2" }, paginas.Select(p => p.PageNumber + "/" + p.PagesCount + "/" + p.RecordsPerPage));
            Assert.Equal(new object[] { "LocalConnection", 9L }, local.Args("SetNewAnchorServer").Single());
        }

        [Fact]
        public void SinCentralLaReplicacionNoTocaLocalYReconectaEnLaSiguiente()
        {
            var local = new FakeService();
            local.Respond = (method, args) => method == "GetInfoTerminal"
                ? new InfoTerminal { IsServerConnectedToCentral = true, IPCentral = "central", DatabaseCentral = "Tienda1" } : null;
            var factory = new FakeFactory();
            var sinCentral = (Exception)Activator.CreateInstance(Type.GetType(
                "System.ServiceModel.EndpointNotFoundException, System.ServiceModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"), "sin central");
            factory.Central.Respond = (method, args) => { throw sinCentral; };
            var replication = new Replication(local.Service, factory);
            var mensajes = new List<string>();
            replication.OnMessage += (s, e) => mensajes.Add(e.Message);
            replication.Configure();
            replication.Start();
            try
            {
                replication.Replicate(null);

                Assert.True(replication.IsEnabled);
                Assert.Contains(mensajes, m => m.Contains("sin central"));
                Assert.DoesNotContain(local.Calls, c => c.Key.StartsWith("Apply") || c.Key.StartsWith("SetNewAnchor") || c.Key.StartsWith("Marcar"));

                factory.Central.Respond = (method, args) => method == "GetChangesSummary" ? Summary(7) : null;
                replication.Replicate(null);

                Assert.Equal(2, factory.Conexiones);
                Assert.Equal("Tienda1", factory.Central.Args("GetChangesSummary").Single()[0]);
                Assert.Equal(new object[] { "LocalConnection", 7L }, local.Args("SetNewAnchorServer").Single());
            }
            finally
            {
                replication.Stop();
            }
        }

        [Fact]
        public void ElServidorSoloMarcaComoEnviadasLasVentasQueLaCentralGuarda()
        {
            var local = new FakeService();
            local.Respond = (method, args) =>
            {
                if (method == "GetInfoTerminal") return new InfoTerminal { IsServerConnectedToCentral = true, IPCentral = "central", DatabaseCentral = "Tienda1" };
                if (method == "GetIdsVentasAEnviarACentral") return new List<int> { 1, 2 };
                if (method == "GetDocumento") return new Documento { IdDocumento = (int)args[0] };
                return null;
            };
            var factory = new FakeFactory();
            factory.Central.Respond = (method, args) => method == "InsertDocumentoWithId" ? (object)(((Documento)args[0]).IdDocumento == 2) : null;
            var replication = new Replication(local.Service, factory);
            replication.Configure();
            replication.Initialize();

            Assert.Equal(2, factory.Central.Args("InsertDocumentoWithId").Count());
            Assert.Equal(new object[] { 2, "LocalConnection" }, local.Args("MarcarDocumentoSincronizado").Single());
        }

        [Fact]
        public void ElCanalRemotoEsperaVeinteMinutosPorLaRespuesta()
        {
            var factory = new ServiceFactoryRemote();
            object canal = factory.GetService("localhost");
            try
            {
                // En el cliente, el tiempo de espera de la llamada (OperationTimeout) sale del SendTimeout.
                var contexto = Type.GetType("System.ServiceModel.IContextChannel, System.ServiceModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                Assert.Equal(TimeSpan.FromMinutes(20), contexto.GetProperty("OperationTimeout").GetValue(canal));
            }
            finally
            {
                factory.CloseService();
            }
        }
    }
}
