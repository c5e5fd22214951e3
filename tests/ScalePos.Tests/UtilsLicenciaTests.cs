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
    }
}
