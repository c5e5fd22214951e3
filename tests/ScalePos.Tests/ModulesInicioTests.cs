using System;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Modules.Inicializacion;
using DRADEVO.Model;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Modules
{
    /// <summary>
    /// The start check and the cash count: the decisions their controller and model make before
    /// any window.
    /// </summary>
    [Collection("Container")]
    public class ModulesInicioTests
    {
        [Fact]
        public void SinLicencia_ElTestDeSistemaTerminaEnLicenciaInvalida_AntesDeMirarLaBaseDeDatos()
        {
            var sistema = new Fake<IDataServiceSistema>();
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);

            ResultTestSistema? result = null;
            var frame = new DispatcherFrame();
            var model = new ModelTestSistema();
            model.OnTestSistemaFinished += (s, e) => { result = e.Result; frame.Continue = false; };
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            model.Execute();
            Dispatcher.PushFrame(frame);
            limite.Stop();

            Assert.Equal(ResultTestSistema.LicenseInvalid, result);
            Assert.Empty(sistema.Llamadas);
            // The start routes this result to the licence screen.
            Assert.Equal(ResultTestSistema.LicenciaInvalida, result);
        }
    }
}
