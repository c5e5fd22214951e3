using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    [Collection("Container")]
    public class ModelInstalacionTests
    {
        private readonly Terminal terminal = new Terminal();
        private readonly Sistema sistema = new Sistema();
        private readonly List<Moneda> monedas = new List<Moneda>();
        private readonly List<Impuesto> impuestos = new List<Impuesto>();
        private readonly List<MedioPago> mediosPago = new List<MedioPago>();
        private readonly List<string> errores = new List<string>();

        public ModelInstalacionTests()
        {
            var serviceSistema = new Fake<IDataServiceSistema>()
                .On("GetTerminal", a => terminal)
                .On("GetSistema", a => sistema);
            var serviceInicializacion = new Fake<IDataServiceInicializacion>()
                .On("InsertMonedas", a => { monedas.AddRange((List<Moneda>)a[0]); return null; })
                .On("InsertImpuestos", a => { impuestos.AddRange((List<Impuesto>)a[0]); return null; })
                .On("InsertMediosPago", a => { mediosPago.AddRange((List<MedioPago>)a[0]); return null; });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceSistema>(serviceSistema.Object);
            Container.Instance.RegisterInstance<IDataServiceInicializacion>(serviceInicializacion.Object);
            Container.Instance.RegisterInstance<IViewManager>(new Fake<IViewManager>()
                .On("ShowMessageBox", a => { errores.AddRange((string[])a[a.Length - 1]); return Guid.Empty; }).Object);
        }

        private bool? Inicializar(Region region)
        {
            bool? ok = null;
            var frame = new DispatcherFrame();
            var model = new ModelInicializacionRegional();
            model.OnInicializacionCompleted += (s, e) => { ok = e.Ok; frame.Continue = false; };
            model.Inicializar(region);
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            Dispatcher.PushFrame(frame);
            limite.Stop();
            return ok;
        }

        [Fact]
        public void RegionalSetupStoresTheCountrysCurrencyTaxesAndPaymentMethods()
        {
            Region peninsula = new GestorData().LoadPaises("es-ES").Single(p => p.Id == 1).Regiones.First(r => r.Id == 1);

            Assert.True(Inicializar(peninsula), string.Join("; ", errores));

            Assert.Equal(1, terminal.IdPais);
            Assert.Equal("Euro", Assert.Single(monedas).Descripcion);
            Assert.Equal(1, sistema.IdMonedaPrincipal);
            Assert.Equal(new[] { 21m, 10m, 4m }, impuestos.Select(i => i.TipoImpuesto1.Porcentaje));
            Assert.Equal(1, sistema.IdImpuestoDefecto);
            Assert.Contains(mediosPago, m => m.IsMetalico);
        }

        [Fact]
        public void TheDefaultTaxIsTheRegionsHighestAndAFailedStepReportsNotOk()
        {
            Assert.True(Inicializar(new Region { Id = 2, IdPais = 1 }));
            Assert.Equal(4, sistema.IdImpuestoDefecto);    // IGIC 7% in the Canaries

            Assert.False(Inicializar(new Region { Id = 1, IdPais = 99 }));  // no currency for that country
        }
    }
}
