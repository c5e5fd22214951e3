using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using ScalePos.Tests.DataService;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Estadistica
{
    /// <summary>
    /// Sales totals per scale, the article, customer and seller statistics over their period, and
    /// the article listing's family and barcode.
    /// </summary>
    [Collection("Container")]
    public class EstadisticaConsultaTests
    {
        private static void Esperar(Action<Action> empezar)
        {
            var frame = new DispatcherFrame();
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            empezar(() => frame.Continue = false);
            Dispatcher.PushFrame(frame);
            limite.Stop();
        }

        private static void Registrar(Fake<IDataServiceEstadistica> estadistica)
        {
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceEstadistica>(estadistica.Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().On("GetMonedaSistema", a => new Moneda { Decimales = 2 }).Object);
            Container.Instance.RegisterInstance<IDataServiceArticulo>(new Fake<IDataServiceArticulo>().On("GetCabeceraArticulo", a => new Articulo()).Object);
        }

        [Fact]
        public void LasVentasTotalesSonPorBalanza_ConSuNumeroYOrdenablesPorEl()
        {
            string sql = DataServiceEstadistica.GetSqlVentasTotales(new FiltroVentasTotales());
            Assert.Contains("LEFT JOIN Balanza B ON B.IdBalanza = T.IdBalanza", sql);
            Assert.Contains("GROUP BY T.IdBalanza, B.Numero", sql);
            Assert.Contains("GROUP BY AV.IdBalanza", sql);
            Assert.DoesNotContain("Fecha", sql);

            Func<int, decimal, AcumuladoVenta> fila = (numero, importe) => DataServiceEstadistica.BuildVentaTotal(Fila.Leer(
                typeof(Guid), Guid.NewGuid(), typeof(int), numero, typeof(decimal), importe, typeof(int), 4, typeof(decimal), 3m, typeof(decimal), 1.5m));
            var filas = new List<AcumuladoVenta> { fila(2, 75m), fila(1, 25m) };
            Registrar(new Fake<IDataServiceEstadistica>().On("GetVentasTotales", a => filas));

            var source = new SourceVentasTotales();
            Esperar(fin => { source.SourceChanged += (s, e) => fin(); source.Filtrar(new FiltroVentasTotales()); });
            source.Sort(SourceVentasTotales.SortType.porNumeroBalanza);

            Assert.Equal(new[] { 1, 2 }, new[] { source.GetElementAt(0), source.GetElementAt(1) }.Select(v => v.NumeroBalanza));
            Assert.Equal(new[] { 25m, 75m }, new[] { source.GetElementAt(0), source.GetElementAt(1) }.Select(v => v.Porcentaje));
            Assert.Equal(8, source.Total.Operaciones);
            Assert.Equal(6m, source.Total.Unidades);
        }

        [Fact]
        public void LasVentasTotalesDeUnaBalanzaAutonomaLlevanSuNumeroDeTerminal()
        {
            string sql = DataServiceEstadistica.GetSqlVentasTotales(new FiltroVentasTotales());
            Assert.Contains("SELECT T.IdBalanza, IsNull(B.Numero,IsNull(TE.Numero,0)),", sql);
            Assert.Contains("LEFT JOIN Terminal TE ON TE.IdBalanza = T.IdBalanza", sql);

            AcumuladoVenta fila = DataServiceEstadistica.BuildVentaTotal(Fila.Leer(typeof(Guid), Guid.NewGuid(), typeof(int), 3,
                typeof(decimal), 10m, typeof(int), 1, typeof(decimal), 1m, typeof(decimal), 0m));
            Assert.Equal(3, fila.NumeroBalanza);
        }

        [Fact]
        public void LaEstadisticaDeUnArticuloCubreLosMesesDelSelectorYDetallaElMesActual()
        {
            DateTime mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            FiltroEstadisticaEntidad pedido = null;
            Registrar(new Fake<IDataServiceEstadistica>().On("GetEstadisticaArticulo", a =>
            {
                pedido = (FiltroEstadisticaEntidad)a[0];
                return new List<VentasPorEntidad> {
                    new VentasPorEntidad { Fecha = mes.AddDays(2), Importe = 40m },
                    new VentasPorEntidad { Fecha = mes.AddMonths(-2).AddDays(9), Importe = 15m } };
            }));

            var model = new ModelEstadisticaArticulo();
            model.Initialize(7);
            Esperar(fin => { model.OnDatosLoaded += (s, e) => fin(); model.LoadAsync(); });

            Assert.Equal(7, pedido.IdArticulo);
            Assert.Equal(mes.AddMonths(-15), pedido.FechaInicio);
            Assert.Equal(mes.AddMonths(1).AddDays(-1), pedido.FechaFin);
            var meses = model.SerieVentasMeses.ItemSource.Select(v => v.Value).ToList();
            Assert.Equal(16, meses.Count);
            Assert.Equal(40m, meses[15]);
            Assert.Equal(15m, meses[13]);
            var dias = model.SerieVentasDias.ItemSource;
            Assert.Equal(DateTime.DaysInMonth(mes.Year, mes.Month), dias.Count);
            Assert.Equal(40m, dias[2].Value);
        }

        [Fact]
        public void LaEstadisticaDeUnArticuloSigueAlMesElegido()
        {
            DateTime mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-20);
            FiltroEstadisticaEntidad pedido = null;
            Registrar(new Fake<IDataServiceEstadistica>().On("GetEstadisticaArticulo", a =>
            {
                pedido = (FiltroEstadisticaEntidad)a[0];
                return new List<VentasPorEntidad> { new VentasPorEntidad { Fecha = mes.AddDays(4), Importe = 25m } };
            }));

            var model = new ModelEstadisticaArticulo();
            model.Initialize(7);
            model.Filtro.Mes = mes;                                     // MonthViewer_MonthSelected
            Esperar(fin => { model.OnDatosLoaded += (s, e) => fin(); model.LoadAsync(); });

            Assert.Equal(mes.AddMonths(-15), pedido.FechaInicio);
            Assert.Equal(mes.AddMonths(1).AddDays(-1), pedido.FechaFin);
            Assert.Equal(25m, model.SerieVentasMeses.ItemSource.Last().Value);
            Assert.Equal(25m, model.SerieVentasDias.ItemSource[4].Value);
        }

        [Fact]
        public void ElListadoDeArticulosLeeLaFamiliaYElCodigoDeBarras()
        {
            Func<string, string, Articulo> leer = (familia, codigo) =>
            {
                var columnas = new List<object>();
                for (int i = 0; i < 22; i++)
                    columnas.AddRange(new object[] { typeof(string), null });
                columnas.AddRange(new object[] { typeof(string), familia, typeof(string), codigo });
                return DataServiceEstadistica.BuildArticuloListado(Fila.Leer(columnas.ToArray()), new Articulo());
            };

            Articulo articulo = leer("Frutas", "8412345678905");
            Assert.Equal("Frutas", articulo.DescripcionFamilia);
            Assert.Equal("8412345678905", articulo.CodigoBarra.Codigo);

            Articulo sinCodigo = leer(null, null);
            Assert.Empty(sinCodigo.CodigosBarra);
            Assert.Null(sinCodigo.CodigoBarra);
        }
    }
}
