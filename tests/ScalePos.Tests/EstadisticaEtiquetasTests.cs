using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Modules.Etiquetas;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Estadistica
{
    /// <summary>
    /// The label search of the label screen: the data service is asked on a worker thread and the
    /// result comes back on the thread that created the search.
    /// </summary>
    [Collection("Container")]
    public class EstadisticaEtiquetasTests
    {
        private static void Esperar(Func<bool> hecho, int milisegundos)
        {
            DateTime limite = DateTime.Now.AddMilliseconds(milisegundos);
            while (!hecho() && DateTime.Now < limite)
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(10);
            }
        }

        private static List<PlantillaEtiqueta> Plantillas(string descripcion)
        {
            return new List<PlantillaEtiqueta> { new PlantillaEtiqueta { Descripcion = descripcion } };
        }

        [Fact]
        public void LaBusquedaEntregaLasPlantillasDeLaDescripcion()
        {
            var ds = new Fake<IDataServiceEtiqueta>().On("GetPlantillasPorDescripcion", a => Plantillas((string)a[0]));
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceEtiqueta>(ds.Object);

            var busqueda = new BusquedaEtiquetaPorDescripcion();
            IList<PlantillaEtiqueta> resultado = null;
            busqueda.OnBusquedaFinalizada += (s, e) => resultado = e.Result;
            busqueda.Buscar("queso");

            Esperar(() => resultado != null, 5000);
            Assert.Equal(new[] { "queso" }, resultado.Select(p => p.Descripcion));
        }

        [Fact]
        public void UnaBusquedaNuevaCancelaLaAnterior()
        {
            var puerta = new ManualResetEvent(false);
            var ds = new Fake<IDataServiceEtiqueta>().On("GetPlantillasPorDescripcion", a =>
            {
                if ((string)a[0] == "antigua")
                    puerta.WaitOne(5000);
                return Plantillas((string)a[0]);
            });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceEtiqueta>(ds.Object);

            var busqueda = new BusquedaEtiquetaPorDescripcion();
            var resultados = new List<string>();
            busqueda.OnBusquedaFinalizada += (s, e) => resultados.AddRange(e.Result.Select(p => p.Descripcion));
            busqueda.Buscar("antigua");
            busqueda.Buscar("nueva");

            Esperar(() => resultados.Count > 0, 5000);
            puerta.Set();
            Esperar(() => false, 300);
            Assert.Equal(new[] { "nueva" }, resultados);
        }
    }
}
