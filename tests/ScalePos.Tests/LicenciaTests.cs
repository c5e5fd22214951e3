using System;
using System.IO;
using DRADEVO.Utils;
using Xunit;

namespace ScalePos.Tests
{
    public class LicenciaTests
    {
        // The licence screen's model holds a RegistroTerminal made this way.
        static RegistroTerminal Terminal()
        {
            return new RegistroTerminal();
        }

        [Theory]
        [InlineData("123456789")]   // nine digits whose check figures do not fit
        [InlineData("12345678")]    // too short
        [InlineData("12345678A")]   // not numeric
        public void LicenceNumberThatDoesNotFitIsRefused(string numero)
        {
            Assert.False(Terminal().IsLicenciaValida(numero));
        }

        [Fact]
        public void LicenceFileNotIssuedForThisRequestIsRefusedAndTerminalStaysUnregistered()
        {
            RegistroTerminal terminal = Terminal();
            Assert.False(terminal.IsTerminalRegistrado());

            const string serial = "LIC00000000001";
            string peticion = AppDomain.CurrentDomain.BaseDirectory + serial + ".hio";
            string licencia = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, serial + ".lic");
            try
            {
                Assert.True(terminal.CrearFicheroPeticion(serial, "1", TipoLicencia.Multiservicio));
                File.Copy(peticion, licencia, true);

                Assert.False(terminal.IsTerminalRegistrado());
                Assert.Null(terminal.NumeroLicencia);
            }
            finally
            {
                File.Delete(peticion);
                File.Delete(licencia);
            }
        }
    }
}
