using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    [Collection("Container")]
    public class ModelControlPresenciaTests
    {
        private readonly List<string> registros = new List<string>();
        private readonly Fake<IViewManager> viewManager = new Fake<IViewManager>();

        public ModelControlPresenciaTests()
        {
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceUsuario>(new Fake<IDataServiceUsuario>()
                .On("GetIdUsuarioFromPasswordRegistro", a => (string)a[0] == "1234" ? 4 : (string)a[0] == "9999" ? 9 : -1)
                .On("IsUsuarioAsignadoSeccion", a => (int)a[0] == 4 && (int)a[1] == 2).Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>()
                .On("GetTerminal", a => new Terminal { IdSeccion = 2 }).Object);
            Container.Instance.RegisterInstance<IDataServiceRegistroEntrada>(new Fake<IDataServiceRegistroEntrada>()
                .On("RegistrarEntrada", a => { registros.Add("entrada " + a[0] + " en " + a[1]); return TipoErrorRegistro.Ok; })
                .On("RegistrarSalida", a => { registros.Add("salida " + a[0]); return TipoErrorRegistro.Ok; })
                .On("UpdateRegistroEntrada", a => { registros.Add("salida editada " + ((RegistroEntrada)a[0]).IdUsuario); return null; }).Object);
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
        }

        [Fact]
        public void ElVendedorFichaEnLaSeccionDelTerminal_ConSuClave()
        {
            var model = new ModelRegistroEntradaSalida();

            Assert.True(model.RegistrarEntrada("1234", false).IsOk);
            Assert.True(model.RegistrarSalida("1234", false).IsOk);
            Assert.Equal(TipoErrorRegistro.PasswordIncorrecto, model.RegistrarEntrada("0000", false).TipoError);
            Assert.Equal(TipoErrorRegistro.UsuarioNoAsignadoSeccion, model.RegistrarEntrada("9999", false).TipoError);

            Assert.Equal(new[] { "entrada 4 en 2", "salida 4" }, registros);
        }

        [Fact]
        public void UnaSalidaAnteriorALaEntradaSeRechaza_YUnaPosteriorSeGuarda()
        {
            var model = new ModelControlPresencia();
            var registro = new RegistroEntrada { IdUsuario = 4, FechaEntrada = new DateTime(2026, 3, 5, 9, 15, 0) };

            model.RegistrarSalida(registro, new DateTime(2026, 3, 5, 8, 0, 0));
            Assert.Empty(registros);
            Assert.Contains("ShowMessagePopup", viewManager.Llamadas);

            model.RegistrarSalida(registro, new DateTime(2026, 3, 5, 17, 47, 0));
            Assert.Equal(new[] { "salida editada 4" }, registros);
            Assert.Equal(new DateTime(2026, 3, 5, 17, 47, 0), registro.FechaSalida);
        }
    }
}
