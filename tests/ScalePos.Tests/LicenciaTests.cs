using DRADEVO.Utils;
using Xunit;

namespace ScalePos.Tests
{
    public class LicenciaTests
    {
        [Theory]
        [InlineData("123456789")]   // nine digits whose check figures do not fit
        [InlineData("12345678")]    // too short
        [InlineData("12345678A")]   // not numeric
        public void LicenceNumberThatDoesNotFitIsRefused(string numero)
        {
            Assert.False(new RegistroTerminal().IsLicenciaValida(numero));
        }
    }
}
