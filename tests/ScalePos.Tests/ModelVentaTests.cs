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
    public class ModelVentaTests
    {
        private class DocumentoVenta : ModelDocumento { }

        private static readonly TipoImpuesto Iva21 = new TipoImpuesto { IdTipoImpuesto = 1, Porcentaje = 21 };
        private static readonly TipoImpuesto Iva10 = new TipoImpuesto { IdTipoImpuesto = 2, Porcentaje = 10 };
        private static readonly Moneda Euro = new Moneda { IdMoneda = 1, Decimales = 2 };

        public ModelVentaTests()
        {
            Container.Instance.UnRegisterAll();
            var sistema = new Fake<IDataServiceSistema>()
                .On("GetSistema", a => new Sistema { ImpuestosIncluidos = true, IdImpuestoDefecto = 1 })
                .On("GetMonedaSistema", a => Euro);
            var impuestos = new Fake<IDataServiceImpuesto>()
                .On("GetPrimerTipoImpuesto", a => (int)a[0] == 1 ? Iva21 : Iva10)
                .On("GetImpuestos", a => new List<Impuesto> {
                    new Impuesto { IdImpuesto = 1, IdTipoImpuesto1 = 1, TipoImpuesto1 = Iva21 },
                    new Impuesto { IdImpuesto = 2, IdTipoImpuesto1 = 2, TipoImpuesto1 = Iva10 } });
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
            Container.Instance.RegisterInstance<IDataServiceImpuesto>(impuestos.Object);
        }

        [Fact]
        public void WeighedAndUnitItemsArePricedTotalledAndTheirTaxesSummed()
        {
            var model = new DocumentoVenta();
            var documento = new Documento { ImpuestosIncluidos = true, Moneda = Euro };
            var pesada = new LineaDocumento { IsVentaPorPeso = true, Peso = 1.250m, Unidades = 1, Precio = 2.99m, IdImpuesto = 2 };
            var unidades = new LineaDocumento { IsVentaPorPeso = false, Unidades = 3, Precio = 1.50m, IdImpuesto = 1 };
            documento.Lineas.Add(pesada);
            documento.Lineas.Add(unidades);

            model.CalcularImportesLinea(pesada);
            model.CalcularImportesLinea(unidades);
            model.CalcularImportesTotal(documento);

            Assert.Equal(3.74m, pesada.ImporteConImpuestos);     // 1.250 kg x 2.99 = 3.7375
            Assert.Equal(3.40m, pesada.Importe);                 // less 10%: 0.34
            Assert.Equal(4.50m, unidades.ImporteConImpuestos);
            Assert.Equal(3.72m, unidades.Importe);               // less 21%: 0.78
            Assert.Equal(8.24m, documento.TotalNeto);
            Assert.Equal(1.12m, documento.TotalImpuestos);
            Assert.Equal(7.12m, documento.TotalBruto);
            Assert.Equal(new[] { 0.34m, 0.78m }, documento.Impuestos.OrderBy(i => i.Porcentaje).Select(i => i.Importe));
            Assert.Equal(new[] { 3.40m, 3.72m }, documento.Impuestos.OrderBy(i => i.Porcentaje).Select(i => i.BaseImponible));
        }

        [Fact]
        public void FavouritesThatFailedToLoadAreFetchedAgainOnTheNextLoad()
        {
            bool falla = true;
            Container.Instance.RegisterInstance<IDataServiceArticulo>(new Fake<IDataServiceArticulo>()
                .On("GetNewAnchor", a => 5L)
                .On("GetFavoritos", a => { if (falla) throw new InvalidOperationException("sin conexion"); return new List<Articulo> { new Articulo { IdArticulo = 7 } }; }).Object);
            var source = new SourceFavorito();

            source.Load(2);
            falla = false;
            source.Load(2);                                      // the service reports no changes since anchor 5

            Assert.Equal(1, source.NumeroTotalRegistros);
        }

        [Fact]
        public void AFamilysArticlesAreNotReusedForAnotherSection()
        {
            Container.Instance.RegisterInstance<IDataServiceArticulo>(new Fake<IDataServiceArticulo>()
                .On("GetNewAnchor", a => 5L)
                .On("GetArticulosVenta", a => Enumerable.Range(1, ((FiltroArticuloVenta)a[0]).IdSeccionFamilia).Select(i => new Articulo { IdArticulo = i }).ToList()).Object);
            var source = new SourceArticuloVenta();
            DispatcherFrame frame = null;
            source.SourceChanged += (s, e) => frame.Continue = false;
            Action<int> cargar = seccion =>
            {
                frame = new DispatcherFrame();
                var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
                limite.Tick += (s, e) => frame.Continue = false;
                limite.Start();
                source.LoadArticulosFamilia(seccion, 3, null);
                Dispatcher.PushFrame(frame);
                limite.Stop();
            };

            cargar(1);
            cargar(2);                                           // same family 3, no changes since anchor 5

            Assert.Equal(2, source.NumeroTotalRegistros);
        }

        [Fact]
        public void WithoutIncludedTaxesAThirdTypeOnTheAccumulatedAmountHasBothQuotasInItsBase()
        {
            var model = new ModelCalculoImpuestos();
            var recargo = new TipoImpuesto { IdTipoImpuesto = 3, Porcentaje = 5, AplicarSobreAcumulado = true };
            model.Impuestos.Add(new Impuesto { IdImpuesto = 3, TipoImpuesto1 = Iva21, TipoImpuesto2 = Iva10, TipoImpuesto3 = recargo });
            var importes = new ImportesPorImpuesto();
            importes.AddImporte(3, 100m);

            ImportesPorTipoImpuesto impuestos = model.DesglosarImportesSinImpuestos(new Documento { Moneda = Euro }, importes, false);

            Assert.Equal(131m, impuestos.GetImporte(3).Base);    // 100 + 21 + 10
            Assert.Equal(6.55m, impuestos.GetImporte(3).Cuota);
        }

        [Fact]
        public void ARefundKeepsTheOriginalsHeaderDiscountRate()
        {
            Documento abono = null;
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().Object);
            Container.Instance.RegisterInstance<IDataServiceDocumento>(new Fake<IDataServiceDocumento>()
                .On("InsertDocumentoFinalizado", a => { abono = (Documento)a[0]; return null; }).Object);
            var documento = new Documento { TipoDocumento = (int)TipoDocumento.Tiquet, ModoTraining = true, PorcentajeDescuento = 10, TotalDescuento = 2 };

            Assert.True(new ModelAbono().Abonar(documento));

            Assert.Equal(10, abono.PorcentajeDescuento);
            Assert.Equal(-2, abono.TotalDescuento);
        }

        [Fact]
        public void EditingADocumentWhoseRefundFailsInsertsNoCopy()
        {
            var documentos = new Fake<IDataServiceDocumento>()
                .On("GetInfoDocumentoActivo", a => new InfoDocumentoActivo())
                .On("InsertDocumentoFinalizado", a => { throw new InvalidOperationException("sin conexion"); });
            Container.Instance.RegisterInstance<IDataServiceDocumento>(documentos.Object);
            Container.Instance.RegisterInstance<IViewManager>(new Fake<IViewManager>().Object);
            var documento = new Documento { TipoDocumento = (int)TipoDocumento.Tiquet, ModoTraining = true, TotalNeto = 5 };

            Assert.NotEqual(ResultEditarDocumento.OK, new ModelAbono().Editar(documento));
            Assert.DoesNotContain("InsertDocumento", documentos.Llamadas);
        }

        [Fact]
        public void AnArticleSearchWithoutADescriptionMatchStillEndsWithTheLastResult()
        {
            var porCodigo = new ResultBusquedaArticulo { TipoBusqueda = TipoBusquedaArticulo.Codigo, IsArticuloEncontrado = true, IdArticulo = 5 };
            Container.Instance.RegisterInstance<IDataServiceArticulo>(new Fake<IDataServiceArticulo>()
                .On("BuscarArticulo", a => (TipoBusquedaArticulo)a[0] == TipoBusquedaArticulo.Codigo ? porCodigo : null).Object);
            var busqueda = new BusquedaArticuloPorReferencia();
            var recibidos = new List<BusquedaArticuloFinalizadaEventArgs>();
            var frame = new DispatcherFrame();
            busqueda.OnBusquedaFinalizada += (s, e) => { recibidos.Add(e); if (e.IsUltimaBusqueda) frame.Continue = false; };
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();

            busqueda.Buscar("1001", 1);
            Dispatcher.PushFrame(frame);
            limite.Stop();

            Assert.Same(porCodigo, recibidos[0].Result);
            Assert.True(recibidos.Last().IsUltimaBusqueda);
        }
    }
}
