using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Entities;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    /// <summary>
    /// A whole sale as the model joins it. ModelScale does not load under Mono (IModelScale.SetItem
    /// takes a WPF BitmapImage), so the sale is the TPV one, whose lines come from scanned labels:
    /// the process runs without a scale, and the steps its total and finish make after showing the
    /// total on the scale (ModelCobro.InicializarCobro, ModelDocumento.Finalizar) are called as they are.
    /// </summary>
    [Collection("Container")]
    public class VentaCompletaTests
    {
        private static readonly Moneda Euro = new Moneda { IdMoneda = 1, Decimales = 2, Iniciales = "EUR" };
        private static readonly TipoImpuesto Iva10 = new TipoImpuesto { IdTipoImpuesto = 2, Porcentaje = 10 };
        private readonly Terminal terminal = new Terminal { Numero = 3, IdSeccion = 2, IdBalanza = Guid.NewGuid() };
        private readonly List<string> llamadas = new List<string>();
        private readonly List<string> codigosBuscados = new List<string>();
        private Documento guardado;
        private SqlCommand numeracion;

        public VentaCompletaTests()
        {
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>()
                .On("GetSistema", a => new Sistema { ImpuestosIncluidos = true, IdImpuestoDefecto = 2 })
                .On("GetMonedaSistema", a => Euro)
                .On("GetTerminal", a => terminal)
                .On("GetCurrentArqueo", a => new Arqueo { IdArqueo = Guid.NewGuid() }).Object);
            Container.Instance.RegisterInstance<IDataServiceImpuesto>(new Fake<IDataServiceImpuesto>()
                .On("GetPrimerTipoImpuesto", a => Iva10)
                .On("GetImpuestos", a => new List<Impuesto> { new Impuesto { IdImpuesto = 2, IdTipoImpuesto1 = 2, TipoImpuesto1 = Iva10 } }).Object);
            Container.Instance.RegisterInstance<IDataServiceCodigoBarras>(new Fake<IDataServiceCodigoBarras>()
                .On("GetCodigosBarras", a => new List<ConfigCodigoBarras> { new ConfigCodigoBarras { Mascara = "20CCCCCWWWWW?" } }).Object);
            Container.Instance.RegisterInstance<IDataServiceArticulo>(new Fake<IDataServiceArticulo>()
                .On("GetCabeceraArticulo", a => { codigosBuscados.Add((string)a[0]); return (string)a[0] == "12" ? new Articulo { IdArticulo = 7, Codigo = "12", Descripcion = "PERAS", IdImpuestoVenta = 2 } : null; })
                .On("GetPrecioArticulo", a => { var p = new PrecioArticulo(); p.Precios.Add(new Precio { PrecioDefecto = 2.99m }); return p; }).Object);
            Container.Instance.RegisterInstance<IDataServiceMedioPago>(new Fake<IDataServiceMedioPago>()
                .On("GetMediosPago", a => new List<MedioPago> { new MedioPago { IdMedioPago = 1, IsMetalico = true, AdmiteCambio = true } }).Object);
            Container.Instance.RegisterInstance<IDataServiceMoneda>(new Fake<IDataServiceMoneda>().On("GetMoneda", a => Euro).Object);
            Container.Instance.RegisterInstance<IDataServiceStock>(new Fake<IDataServiceStock>().Object);
            Container.Instance.RegisterInstance<IDataServiceDocumento>(new Fake<IDataServiceDocumento>()
                .On("GetInfoDocumentoActivo", a => new InfoDocumentoActivo())
                .On("InsertDocumento", a => { guardado = (Documento)a[0]; guardado.IdDocumento = 41; llamadas.Add("InsertDocumento"); return null; })
                .On("UpdateDocumento", a => { llamadas.Add("UpdateDocumento"); return null; })
                .On("FinalizarDocumento", a =>
                {
                    // As DataServiceDocumento.GetNumeroDocumento: the numbering scope read from
                    // Sistema.TipoNumeracionTiquets (smallint) selects the counter.
                    var documento = (Documento)a[0];
                    numeracion = new SqlCommand(SqlHelperNumeracion.GetSelectNumeroDocumento());
                    SqlHelperNumeracion.SetParametrosNumeroDocumento(numeracion, documento, (short)TipoNumeracionTiquets.PorTerminal);
                    documento.Numero = 1;
                    documento.IsFinalizado = true;
                    llamadas.Add("FinalizarDocumento");
                    return null;
                }).Object);
        }

        [Fact]
        public void UnaVentaTpvPorEtiquetaSeCobraYQuedaGuardadaYNumerada()
        {
            var documento = new ModelDocumentoVenta();
            var proceso = new ProcesoVentaTPV(null, new TipoVenta { IdTipoVenta = TipoVenta.MODO_TPV, CobrarVenta = true }, documento, new ModelArqueo());
            var vendedor = new Usuario { IdUsuario = 5 };

            proceso.VendedorSeleccionado(vendedor);
            Assert.Equal(EstadoVenta.InicioTicketRestaurante, proceso.Estado);   // the state LayoutVenta shows TPV's ticket and total in

            // A label of 1.250 kg of article code 12, as ModelVenta hands it on in TPV.
            ResultCodigoBarrasDecoder etiqueta = new ModelCodigoBarrasDecoder().Decode("2000012012508");
            Assert.Equal(new[] { "12" }, codigosBuscados.ToArray());
            proceso.CodigoBarrasCapturado(etiqueta, 1);

            LineaDocumento linea = Assert.Single(guardado.Lineas);
            Assert.Equal(7, linea.IdArticulo);
            Assert.Equal(1.250m, linea.Peso);
            Assert.Equal(3.74m, guardado.TotalNeto);                              // 1.250 kg x 2.99

            documento.ModelCobro.InicializarCobro();
            documento.ModelCobro.SetImporteSinConfirmar(5m);                      // a 5 euro note
            Assert.Equal(1.26m, guardado.ImporteCambio);

            documento.Finalizar();
            Assert.Equal(new[] { "InsertDocumento", "UpdateDocumento", "UpdateDocumento", "FinalizarDocumento" }, llamadas.ToArray());
            Assert.True(guardado.IsFinalizado);
            Assert.Equal(1, guardado.Numero);
            Assert.Equal(2, numeracion.Parameters["@IdSeccion"].Value);
            Assert.Equal(3, numeracion.Parameters["@NumeroTerminal"].Value);
            Assert.Equal(1.26m, Assert.Single(guardado.MediosPago).SobrePago);
        }

        [Fact]
        public void UnaEtiquetaConUnCodigoQueNingunArticuloTiene_NoDaArticulo()
        {
            ResultCodigoBarrasDecoder etiqueta = new ModelCodigoBarrasDecoder().Decode("2000099012508");

            Assert.True(etiqueta.IsFound);
            Assert.Null(etiqueta.Articulo);
            Assert.Equal(-1, etiqueta.IdArticulo);                                // ModelVenta: ArticuloNoEncontrado
        }
    }
}
