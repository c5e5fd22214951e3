using System;
using System.Reflection;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Modules.Arqueo;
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
        }

        [Fact]
        public void ErrorInesperado_CerrarAntesOtroMensaje_NoImpideElResultadoAlCerrarElError()
        {
            EventHandler<MessageBoxClosedEventArgs> cerrado = null;
            var viewManager = new Fake<IViewManager>()
                .On("add_OnMessageBoxClosed", a => { cerrado += (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; })
                .On("remove_OnMessageBoxClosed", a => { cerrado -= (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
            ResultTestSistema? result = null;
            var model = new ModelTestSistema();
            model.OnTestSistemaFinished += (s, e) => result = e.Result;
            // As the catch of DoTest leaves it: the error box shown and the handler attached.
            Guid idError = Guid.NewGuid();
            typeof(ModelTestSistema).GetField("idMsgBoxErrorInesperado", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, idError);
            viewManager.Object.OnMessageBoxClosed += (EventHandler<MessageBoxClosedEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<MessageBoxClosedEventArgs>), model,
                typeof(ModelTestSistema).GetMethod("ViewManager_OnMessageBoxClosed", BindingFlags.NonPublic | BindingFlags.Instance));

            cerrado?.Invoke(null, new MessageBoxClosedEventArgs(Guid.NewGuid(), false));
            cerrado?.Invoke(null, new MessageBoxClosedEventArgs(idError, false));
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);

            Assert.Equal(ResultTestSistema.UnknownError, result);
        }

        [Fact]
        public void ArqueoEnClienteDeRedSinConexion_SeRechazaSinAbrirLaVista()
        {
            var viewManager = new Fake<IViewManager>();
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
            bool eraCliente = ControlConexion.Instance.IsClienteRed, eraOnLine = ControlConexion.Instance.IsOnLine;
            ControlConexion.Instance.IsClienteRed = true;
            ControlConexion.Instance.IsOnLine = false;
            try
            {
                bool cerrado = false;
                var controller = new ControllerArqueo();
                ((IControllerArqueo)controller).OnClosed += (s, e) => cerrado = e.Result == null;

                controller.Execute();

                Assert.True(cerrado);
                Assert.Contains("ShowMessageBox", viewManager.Llamadas);
                Assert.DoesNotContain("ShowView", viewManager.Llamadas);
                Assert.Null(controller.View);
            }
            finally
            {
                ControlConexion.Instance.IsClienteRed = eraCliente;
                ControlConexion.Instance.IsOnLine = eraOnLine;
            }
        }

        [Fact]
        public void ArqueoConErrorQueNoEsDeConexion_NoAbreLaVistaSinDatos()
        {
            var viewManager = new Fake<IViewManager>();
            var sistema = new Fake<IDataServiceSistema>()
                .On("GetCurrentArqueo", a => { throw new ApplicationException("fallo"); });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
            bool eraCliente = ControlConexion.Instance.IsClienteRed;
            ControlConexion.Instance.IsClienteRed = false;
            try
            {
                var controller = new ControllerArqueo();

                Assert.Throws<ApplicationException>(() => controller.Execute());
                Assert.DoesNotContain("ShowView", viewManager.Llamadas);
            }
            finally
            {
                ControlConexion.Instance.IsClienteRed = eraCliente;
            }
        }
    }
}
