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
    }
}
