using BarcodeLib;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoBarcodeTests
    {
        [Theory]
        [InlineData(BarcodeType.EAN13, "590123412345", "7")]
        [InlineData(BarcodeType.CODE128, "ABC123", "")]
        [InlineData(BarcodeType.EAN13, "12A45", "")]
        public void LabelCheckDigitIsTheGs1Modulo10(BarcodeType tipo, string datos, string digito)
        {
            Assert.Equal(digito, new Barcode().GetChecksumDigit(tipo, datos));
        }

        [Fact]
        public void Ean13IsEncodedIn95ModulesAndABadCheckDigitIsAnError()
        {
            var barcode = new Barcode();
            string patron = barcode.Encode(BarcodeType.EAN13, "590123412345");
            Assert.Empty(barcode.Errors);
            Assert.Equal(95, patron.Length);
            Assert.StartsWith("101", patron);
            Assert.Equal(patron, barcode.Encode(BarcodeType.EAN13, "5901234123457"));

            Assert.Equal("", barcode.Encode(BarcodeType.EAN13, "5901234123450"));
            Assert.NotEmpty(barcode.Errors);
        }

        [Fact]
        public void Itf14AddsItsCheckDigitAndUnspecifiedDrawsNothing()
        {
            var barcode = new Barcode();
            Assert.Equal(barcode.Encode(BarcodeType.ITF14, "15400141288763"), barcode.Encode(BarcodeType.ITF14, "1540014128876"));
            Assert.Empty(barcode.Errors);
            Assert.Equal("", barcode.Encode(BarcodeType.UNSPECIFIED, "123"));
        }
    }
}
