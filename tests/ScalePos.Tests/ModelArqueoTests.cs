using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    [Collection("Container")]
    public class ModelArqueoTests
    {
        private readonly Guid balanza = Guid.NewGuid();
        private readonly Arqueo abierto;
        private readonly Arqueo siguiente;
        private readonly Fake<IDataServiceArqueo> arqueos;
        private readonly Fake<IDataServiceSistema> sistema;
        private readonly Fake<IViewManager> viewManager = new Fake<IViewManager>();
        private EventHandler<MessageBoxClosedEventArgs> alCerrarMensaje;
        private Arqueo arqueoActual;

        public ModelArqueoTests()
        {
            abierto = new Arqueo { IdArqueo = Guid.NewGuid(), IdBalanza = balanza, Numero = 7, FechaInicio = new DateTime(2026, 3, 5, 14, 30, 0) };
            siguiente = new Arqueo { IdArqueo = Guid.NewGuid(), IdBalanza = balanza, Numero = 8 };
            arqueoActual = abierto;
            sistema = new Fake<IDataServiceSistema>()
                .On("GetCurrentArqueo", a => arqueoActual)
                .On("SetCurrentArqueo", a => { arqueoActual = (Arqueo)a[0]; return null; })
                .On("GetTerminal", a => new Terminal { Numero = 3, IdBalanza = balanza });
            arqueos = new Fake<IDataServiceArqueo>()
                .On("IniciarArqueo", a => (Guid)a[0] == balanza ? siguiente : null);
            viewManager.On("add_OnMessageBoxClosed", a => { alCerrarMensaje += (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; })
                .On("remove_OnMessageBoxClosed", a => { alCerrarMensaje -= (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
            Container.Instance.RegisterInstance<IDataServiceArqueo>(arqueos.Object);
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
        }

        private ModelArqueo Modelo(InfoArqueo info, Action<bool> alFinalizar)
        {
            arqueos.On("GetInfoArqueo", a => (Guid)a[0] == abierto.IdArqueo ? info : null);
            var model = new ModelArqueo();
            model.OnArqueoFinalizado += (s, e) => alFinalizar(e.IsOk);
            model.LoadInfoArqueo();
            return model;
        }

        [Fact]
        public void CashCountClosesTheOpenSessionAndOpensTheNext()
        {
            bool? resultado = null;
            var model = Modelo(new InfoArqueo { Tiquets = "12" }, ok => resultado = ok);

            Assert.Equal("3", model.InfoArqueo.NumeroBalanza);
            Assert.Equal("7", model.InfoArqueo.NumeroArqueo);
            model.CerrarArqueo();

            Assert.True(resultado);
            Assert.Equal(new[] { "GetInfoArqueo", "FinalizarArqueo", "IniciarArqueo" }, arqueos.Llamadas.ToArray());
            Assert.Same(siguiente, arqueoActual);
        }

        [Fact]
        public void CashCountWithoutDocumentsOrCancelledOverOpenSalesClosesNothing()
        {
            var resultados = new System.Collections.Generic.List<bool>();
            Modelo(new InfoArqueo(), resultados.Add).CerrarArqueo();

            var model = Modelo(new InfoArqueo { Tiquets = "2", VentasAbiertas = "1" }, resultados.Add);
            model.CerrarArqueo();
            alCerrarMensaje(this, new MessageBoxClosedEventArgs(Guid.Empty, true));

            Assert.Equal(new[] { false, false }, resultados.ToArray());
            Assert.DoesNotContain("FinalizarArqueo", arqueos.Llamadas);
            Assert.Same(abierto, arqueoActual);
            Assert.Null(alCerrarMensaje);
        }
    }
}
