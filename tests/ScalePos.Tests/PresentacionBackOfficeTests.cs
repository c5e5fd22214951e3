using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests
{
    /// <summary>
    /// The back office's shop wizard with the name its form hands to the model. (The presentation
    /// editor's model can't run here: Presentacion holds a VerticalAlignment, whose type lives in
    /// PresentationFramework, which Mono lacks.)
    /// </summary>
    [Collection("Container")]
    public class PresentacionBackOfficeTests
    {
        private readonly List<string> popups = new List<string>();

        public PresentacionBackOfficeTests()
        {
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IViewManager>(new Fake<IViewManager>()
                .On("ShowMessagePopup", a => { popups.Add((string)a[0]); return null; })
                .Object);
        }

        [Fact]
        public void TiendaNueva_ConNombre_SeCreaYSeGuardaEnShops()
        {
            string shops = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\Shops.xml";
            File.Delete(shops);
            try
            {
                var model = new ModelTienda();
                model.Initialize();
                EventHandler<CreacionBDCompletedEventArgs> alCrear = null;
                var conexiones = new List<string>();
                var creacion = new Fake<IModelCreacionBD>()
                    .On("add_OnCreacionCompleted", a => { alCrear += (EventHandler<CreacionBDCompletedEventArgs>)a[0]; return null; })
                    .On("remove_OnCreacionCompleted", a => { alCrear -= (EventHandler<CreacionBDCompletedEventArgs>)a[0]; return null; })
                    .On("CrearBackOfficeAsync", a => { alCrear(null, new CreacionBDCompletedEventArgs(true, "SERVIDOR", "ScalePos1")); return null; })
                    .On("SaveConnectionString", a => { conexiones.Add(a[0] + "=" + a[1] + "/" + a[2]); return null; });
                typeof(ModelTienda).GetProperty("ModelCreacionBD").SetValue(model, creacion.Object);
                bool? creada = null;
                model.OnCreacionTiendaCompleted += (s, e) => creada = e.Ok;

                Assert.True(model.Tienda.IsNew);
                model.Tienda.Nombre = "Centro";
                model.CrearTiendaAsync(new Region());

                Assert.True(creada);
                Assert.False(model.Tienda.IsNew);
                Assert.Empty(popups);
                Assert.Equal(new[] { "LocalConnection=SERVIDOR/ScalePos1", "SharedConnection=SERVIDOR/ScalePos1" }, conexiones);
                Assert.Equal("Centro", model.GestorData.Tiendas.Single().Nombre);
                Assert.Contains("Name=\"Centro\" DatabaseName=\"ScalePos1\" ServerName=\"SERVIDOR\"", File.ReadAllText(shops));
            }
            finally
            {
                File.Delete(shops);
            }
        }
    }
}
