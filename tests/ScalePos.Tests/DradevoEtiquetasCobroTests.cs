using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoEtiquetasCobroTests
    {
        [Fact]
        public void CancellingTheLastLabelOfADocumentWithNoLinesTakesItOffTheTotals()
        {
            var source = new SourceEtiquetasArticulo();
            source.AddEtiqueta(new Documento { TotalNeto = 2.50m });

            Documento anulado = source.CancelarUltimaEtiqueta();

            Assert.True(anulado.IsCancelado);
            Assert.Equal(0, source.Totales.Paquetes);
            Assert.Equal(0m, source.Totales.Importe);
        }

        [Fact]
        public void APaymentLineShowsTheAmountHandedOverAndRefreshesWhenItChanges()
        {
            var medioPago = new MedioPagoDocumento { Importe = 5m, SobrePago = 1.26m };
            var avisos = new List<string>();
            medioPago.PropertyChanged += (s, e) => avisos.Add(e.PropertyName);

            Assert.Equal("5", medioPago.LabelImporteEntregado);    // the change goes on its own row
            medioPago.Importe = 10m;
            Assert.Contains("LabelImporteEntregado", avisos);
            Assert.Equal("10", medioPago.LabelImporteEntregado);
        }
    }
}
