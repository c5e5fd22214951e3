using DRADEVO.Recursos;
using Xunit;

namespace ScalePos.Tests
{
    public class RecursosTests
    {
        [Fact]
        public void UnknownKeyIsShownBetweenStars()
        {
            Assert.Equal("* NoExisteEstaClave *", Strings.Get("NoExisteEstaClave"));
        }

        [Fact]
        public void KeyIsReadFromTheEmbeddedResourceInEveryCulture()
        {
            Assert.Equal("Aceptar", Strings.Get("sAceptar"));
            Assert.Equal("Sí", Strings.Get("sSi", new System.Globalization.CultureInfo("en-US")));
        }
    }
}
