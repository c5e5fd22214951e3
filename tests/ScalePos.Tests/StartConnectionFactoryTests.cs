using BelreBex;
using Xunit;

namespace ScalePos.Tests.Start
{
    /// <summary>
    /// The shared connection factory: the central database on line, the scale's own off line.
    /// The two connections come from the test project's App.config.
    /// </summary>
    public class StartConnectionFactoryTests
    {
        private const string LOCAL = "Data Source=localhost;Initial Catalog=BalanzaLocal;Integrated Security=True";
        private const string SHARED = "Data Source=localhost;Initial Catalog=Central;Integrated Security=True";

        [Fact]
        public void EnLineaAbreLaCompartida_FueraDeLineaLaLocal()
        {
            var factory = new SharedConnectionFactory();
            Assert.Equal(SHARED, factory.GetConnection(true).ConnectionString);
            Assert.Equal(LOCAL, factory.GetConnection(false).ConnectionString);
            Assert.Equal(SHARED, factory.GetSharedConnectionString());
            Assert.Equal(LOCAL, new LocalConnectionFactory().GetConnection().ConnectionString);
        }
    }
}
