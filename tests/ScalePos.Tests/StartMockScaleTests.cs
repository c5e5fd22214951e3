using System;
using System.Windows.Threading;
using BelreBex;
using EPELSA;
using Xunit;

namespace ScalePos.Tests.Start
{
    /// <summary>
    /// MockScale, the scale of the back office and of UseMockScale: pricing, tare and the sale.
    /// </summary>
    public class StartMockScaleTests
    {
        /// <summary>
        /// SaleCompleted arrives on the dispatcher of the thread that built the scale.
        /// </summary>
        private static SaleResult Vender(MockScale scale, int idVendedor)
        {
            SaleResult result = null;
            var frame = new DispatcherFrame();
            scale.SaleCompleted += (s, e) => { result = e.SaleResult; frame.Continue = false; };
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            scale.SaleAsync(idVendedor);
            Dispatcher.PushFrame(frame);
            limite.Stop();
            return result;
        }

        [Fact]
        public void VentaPorPeso_ImporteRedondeadoConTara_YLimpiaElArticulo()
        {
            var scale = new MockScale();
            scale.SetItem(7, SaleType.Weighing, 1250, false, 0, "PERAS");
            Assert.True(scale.Tare(125, false).Ok);
            scale.SetPeso(1234);

            SaleResult result = Vender(scale, 3);

            Assert.True(result.Ok);
            Assert.True(result.Transaction.IdTransaction > 0);
            Assert.Equal(7, result.Transaction.IdItem);
            Assert.Equal(3, result.Transaction.IdSeller);
            Assert.Equal(12.50m, result.Transaction.Price);
            Assert.Equal(1.234m, result.Transaction.Weight);
            Assert.Equal(0.125m, result.Transaction.Tare);
            Assert.Equal(15.43m, result.Transaction.Import);
            Assert.False(scale.CurrentItem.IsAssigned);
        }

        [Fact]
        public void CambioATipoUnidades_VendeUnaUnidad_YArticuloFijadoSeQueda()
        {
            var scale = new MockScale();
            scale.IsItemFixed = true;
            scale.SetItem(9, SaleType.Weighing, 199, false, 0, "PAN");
            scale.ChangeSaleType();
            Assert.True(scale.SetUnits(3).Ok);

            SaleResult result = Vender(scale, 1);

            Assert.Equal(3, result.Transaction.Units);
            Assert.Equal(5.97m, result.Transaction.Import);
            Assert.Equal(9, scale.CurrentItem.IdItem);
            Assert.Equal(SaleType.Units, scale.CurrentItem.SaleType);
        }

        [Fact]
        public void Venta_SinPrecioSinPesoBajoMinimoODeshabilitada_Falla()
        {
            var scale = new MockScale();
            scale.SetItem(1, SaleType.Weighing, 0, false, 0, "X");
            scale.SetPeso(500);
            Assert.Equal(TypeScaleError.NoPriceLoaded, Vender(scale, 1).Error);

            scale.SetItem(1, SaleType.Weighing, 100, false, 0, "X");
            scale.SetPeso(0);
            Assert.Equal(TypeScaleError.NoWeightRecorded, Vender(scale, 1).Error);

            scale.MinimumWeight = 40;
            scale.SetItem(1, SaleType.Weighing, 100, false, 0, "X");
            scale.SetPeso(20);
            Assert.Equal(TypeScaleError.LessThanMinimumWeight, Vender(scale, 1).Error);

            scale.IsEnabled = false;
            Assert.Equal(TypeScaleError.ScaleIsNotEnabled, Vender(scale, 1).Error);
            Assert.Equal(TypeScaleError.ScaleIsNotEnabled, scale.SetPrice(100).Error);
        }

        [Fact]
        public void TaraNumerica_MultiploDe5_SoloSeQuitaForzando()
        {
            var scale = new MockScale();
            Assert.Equal(TypeScaleError.IncorrectTareValue, scale.Tare(123, false).Error);

            TareResult tara = scale.Tare(125, false);
            Assert.True(tara.IsFixedTare && tara.IsNumericTare);
            Assert.Equal(TypeScaleError.CannotRemoveNumericTare, scale.RemoveTare(false).Error);
            Assert.True(scale.RemoveTare(true).Ok);
            Assert.Equal(TypeScaleError.NoExistsTare, scale.RemoveTare(false).Error);
        }

        [Fact]
        public void TeclaTara_PoneFijaYQuita()
        {
            var scale = new MockScale();
            Assert.Equal(0.2m, scale.Tare().Tare);
            Assert.Equal(0.2m, scale.Tare().Tare);
            Assert.Equal(0m, scale.Tare().Tare);
        }
    }
}
