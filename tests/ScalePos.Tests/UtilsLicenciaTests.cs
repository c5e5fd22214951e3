using System;
using System.IO;
using DRADEVO.Utils;
using Xunit;

namespace ScalePos.Tests
{
    public class UtilsLicenciaTests
    {
        [Theory]
        [InlineData(TipoLicencia.Regitro, "12345678901234", true)]
        [InlineData(TipoLicencia.Regitro, "1234567890123", false)]
        [InlineData(5, "12345678", true)]
        [InlineData(5, "1234567", false)]
        [InlineData(5, "123456789012345", false)]
        public void SerialIsValidatedByTerminalType(int tipo, string serial, bool valido)
        {
            Assert.Equal(valido, new RegistroTerminal().IsSerialHardwareValido(tipo, serial));
        }

        [Fact]
        public void RequestFileIsWrittenAndReadBackOneBlockPerField()
        {
            const string serial = "UTI00000000001";
            string fichero = AppDomain.CurrentDomain.BaseDirectory + serial + ".hio";
            try
            {
                Assert.True(new GeneradorPeticiones().CrearFicheroPeticion(serial, "ORDEN", 1));

                // Serial, order, language, program, version and 8 devices, each RSA-encrypted
                // into one 128-byte block.
                byte[] datos = HelperSerializacion.LeerFicheroBinario(fichero);
                Assert.Equal(13 * 128, datos.Length);
            }
            finally
            {
                File.Delete(fichero);
            }
        }
    }
}
