using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Modules
{
    /// <summary>
    /// The installation's demo data: the families chosen in the wizard are loaded as sections,
    /// families and articles (Data\Items of the build). The view of the wizard itself (IView) can't
    /// be faked under Mono.
    /// </summary>
    [Collection("Container")]
    public class ModulesInstalacionTests
    {
        private readonly List<string> renombradas = new List<string>();
        private readonly List<Seccion> secciones = new List<Seccion>();
        private readonly List<Tuple<int, Familia, List<Articulo>>> cargas = new List<Tuple<int, Familia, List<Articulo>>>();

        public ModulesInstalacionTests()
        {
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IViewManager>(new Fake<IViewManager>().Object);
            Container.Instance.RegisterInstance<IDataServiceArticulo>(new Fake<IDataServiceArticulo>().Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>()
                .On("GetSistema", a => new Sistema { IdImpuestoDefecto = 3 })
                .On("GetIdSeccionDefectoTerminal", a => 1)
                .On("GetTarifaDefectoMostrador", a => new Tarifa { IdTarifa = 5 }).Object);
            Container.Instance.RegisterInstance<IDataServiceInicializacion>(new Fake<IDataServiceInicializacion>()
                .On("UpdateNombreSeccion", a => { renombradas.Add(a[0] + ":" + a[1]); return null; })
                .On("InsertSeccion", a => { var s = (Seccion)a[0]; s.IdSeccion = 7; secciones.Add(s); return null; })
                .On("InsertArticulosFamilia", a => { cargas.Add(Tuple.Create((int)a[0], (Familia)a[1], (List<Articulo>)a[2])); return null; }).Object);
        }

        private bool? Cargar(List<Familia> familias)
        {
            bool? ok = null;
            var frame = new DispatcherFrame();
            var model = new ModelInicializacionDatosDemo();
            model.OnInicializacionCompleted += (s, e) => { ok = e.Ok; frame.Continue = false; };
            model.InsertarArticulosDemostracion(familias);
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            Dispatcher.PushFrame(frame);
            limite.Stop();
            return ok;
        }

        [Fact]
        public void LaFamiliaElegida_SeCargaEnLaSeccionDelTerminal_ConSusArticulos()
        {
            var seleccion = new ModelSeleccionDatosDemo();
            seleccion.Inicializar();
            Assert.Contains("Fruterías", seleccion.GrupoFamilias);
            seleccion.GetFamilias("Fruterías").Single(f => f.Descripcion == "Verduras").IsSelected = true;

            Assert.True(Cargar(seleccion.GetFamiliasSeleccionadas()));

            Assert.Equal(new[] { "1:Frutería" }, renombradas);
            Assert.Empty(secciones);
            var carga = Assert.Single(cargas);
            Assert.Equal(1, carga.Item1);
            Assert.Equal("Verduras", carga.Item2.Descripcion);
            Assert.Equal("1", carga.Item2.Codigo);
            Assert.Equal(new[] { "Tomate", "Lechuga" }, carga.Item3.Select(a => a.Descripcion));
            Assert.Equal(new[] { "4", "5" }, carga.Item3.Select(a => a.Codigo));
            Assert.Equal(new[] { 0, 1 }, carga.Item3.Select(a => a.Posicion));
            Assert.All(carga.Item3, a => Assert.Equal(3, a.IdImpuestoVenta));
        }

        [Fact]
        public void OtroGrupo_EsUnaSeccionNuevaConLaTarifaDelMostrador_YSusPosicionesEmpiezanDeCero()
        {
            var familias = new List<Familia>
            {
                new Familia { IdFamilia = 1, GrupoFamilias = "Fruterías" },
                new Familia { IdFamilia = 2, GrupoFamilias = "Fruterías" },
                new Familia { IdFamilia = 1, GrupoFamilias = "Panaderías" },
            };

            Assert.True(Cargar(familias));

            Assert.Equal(new[] { "1:Frutería" }, renombradas);
            Assert.Equal("Panadería", Assert.Single(secciones).Nombre);
            Assert.Equal(5, secciones[0].IdTarifa);
            Assert.Equal(new[] { 1, 1, 7 }, cargas.Select(c => c.Item1));
            Assert.Equal(new[] { 0, 1, 0 }, cargas.Select(c => c.Item2.Posicion));
            Assert.Equal(new[] { "1", "2", "3" }, cargas.Select(c => c.Item2.Codigo));
        }
    }
}
