using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;
using Xunit;

namespace ScalePos.Tests.Model
{
    [Collection("Container")]
    public class ModelEstadisticaTests
    {
        private static void Cargar(SourceVentasBase source, FiltroVentasPorEntidad filtro)
        {
            var frame = new DispatcherFrame();
            source.SourceChanged += (s, e) => frame.Continue = false;
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            source.Load(filtro);
            Dispatcher.PushFrame(frame);
            limite.Stop();
        }

        [Fact]
        public void SalesByFamilyAreTotalledWithEachRowsShare()
        {
            var euro = new Moneda { IdMoneda = 1, Decimales = 2 };
            var filtro = new FiltroVentasPorEntidad();
            var estadistica = new Fake<IDataServiceEstadistica>()
                .On("GetVentasPorFamilia", a => a[0] == filtro ? new List<VentasPorEntidad> {
                    new VentasPorEntidad { Id = 1, Descripcion = "Frutas", Importe = 90, Operaciones = 3, Peso = 2.5m, BaseImponible = 81.82m },
                    new VentasPorEntidad { Id = 0, Importe = 30, Operaciones = 1, Unidades = 2, BaseImponible = 27.27m } } : null);
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceEstadistica>(estadistica.Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().On("GetMonedaSistema", a => euro).Object);

            var source = new SourceVentasPorFamilia();
            Cargar(source, filtro);

            Assert.Equal(120m, source.Total.Importe);
            Assert.Equal(4m, source.Total.Operaciones);
            Assert.Equal(2.5m, source.Total.Peso);
            Assert.Equal(2m, source.Total.Unidades);
            Assert.Equal(109.09m, source.Total.BaseImponible);
            Assert.Same(euro, source.Total.Moneda);
            Assert.Equal(2, source.NumeroTotalRegistros);
            var filas = new[] { source.GetElementAt(0), source.GetElementAt(1) };
            Assert.Equal(new[] { 75m, 25m }, filas.Select(f => f.Porcentaje));
            Assert.Equal(85d, filas[0].WidthBarra, 2);
            Assert.Equal(Strings.Get("sArticulosVarios"), filas[1].Descripcion);
        }

        [Fact]
        public void SalesByHourRegroupIntoTwoHourBuckets()
        {
            var filtro = new FiltroVentasPorEntidad();
            var estadistica = new Fake<IDataServiceEstadistica>()
                .On("GetVentasPorHora", a => new List<VentasPorEntidad> {
                    new VentasPorEntidad { Hora = 130, Importe = 10, Operaciones = 1 },
                    new VentasPorEntidad { Hora = 230, Importe = 20, Operaciones = 1 } });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceEstadistica>(estadistica.Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().On("GetMonedaSistema", a => new Moneda()).Object);

            var source = new SourceVentasPorHora();
            Cargar(source, filtro);
            source.IntervaloMinutos = 120;

            Assert.Equal(new[] { 0, 200 }, Enumerable.Range(0, source.NumeroTotalRegistros).Select(i => source.GetElementAt(i).Hora));
        }
    }
}
