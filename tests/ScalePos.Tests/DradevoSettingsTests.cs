using System;
using System.IO;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Recursos;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoSettingsTests
    {
        [Fact]
        public void TefSettingsAreSavedAndReadBackOnlyForSpain()
        {
            string fichero = AppDomain.CurrentDomain.BaseDirectory + "TefSettings.xml";
            string cultura = Strings.Cultura.Name;
            try
            {
                var tef = new TefServired { NumeroComercio = "123456789", NumeroTerminal = "7", ReadingCardMode = EnumReadingCardMode.MsrPinpad };
                new TefXmlSerializer().Save(tef);

                Strings.SetCultura("es-ES");
                var leido = Assert.IsType<TefServired>(new TefXmlSerializer().Load());
                Assert.Equal("123456789", leido.NumeroComercio);
                Assert.Equal("7", leido.NumeroTerminal);
                Assert.Equal(EnumReadingCardMode.MsrPinpad, leido.ReadingCardMode);

                Strings.SetCultura("fr-FR");
                Assert.Null(new TefXmlSerializer().Load());
            }
            finally
            {
                Strings.SetCultura(cultura);
                File.Delete(fichero);
            }
        }

        [Fact]
        public void LabelPrinterDefaultsAreReadBackFromThePrinterSettings()
        {
            try
            {
                var settings = ApmPrinterSettingsSerializer.Load();
                settings.LabelPrinter.PrinterData.IsContinuousPaperDefecto = true;
                settings.LabelPrinter.PrinterData.DistanciaCabezal = 120;
                ApmPrinterSettingsSerializer.Save(settings);

                var data = new ApmPrinterData();
                data.Load("Epelsa LPM Board");
                Assert.True(data.IsContinuousPaperDefecto);
                Assert.Equal(120, data.DistanciaCabezal);
                Assert.Equal("EPELSA LPM BOARD", data.PrinterName);
            }
            finally
            {
                File.Delete(ApmPrinterSettingsSerializer.GetFullPath);
            }
        }
    }
}
