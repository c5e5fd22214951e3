using System;
using System.IO;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoSettingsTests
    {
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
