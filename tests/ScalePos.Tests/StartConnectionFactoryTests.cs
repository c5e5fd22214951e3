using System.Configuration;
using System.IO;
using BelreBex;
using Xunit;

namespace ScalePos.Tests.Start
{
    /// <summary>
    /// The shared connection factory: the central database on line, the scale's own off line.
    /// </summary>
    public class StartConnectionFactoryTests
    {
        private const string LOCAL = "Data Source=localhost;Initial Catalog=BalanzaLocal;Integrated Security=True";
        private const string SHARED = "Data Source=localhost;Initial Catalog=Central;Integrated Security=True";

        [Fact]
        public void EnLineaAbreLaCompartida_FueraDeLineaLaLocal()
        {
            // The two connections go in the test's own config file, which is put back afterwards.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string original = File.Exists(config.FilePath) ? File.ReadAllText(config.FilePath) : null;
            config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings("LocalConnection", LOCAL));
            config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings("SharedConnection", SHARED));
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("connectionStrings");
            try
            {
                var factory = new SharedConnectionFactory();
                Assert.Equal(SHARED, factory.GetConnection(true).ConnectionString);
                Assert.Equal(LOCAL, factory.GetConnection(false).ConnectionString);
                Assert.Equal(SHARED, factory.GetSharedConnectionString());
                Assert.Equal(LOCAL, new LocalConnectionFactory().GetConnection().ConnectionString);
            }
            finally
            {
                if (original != null)
                    File.WriteAllText(config.FilePath, original);
                else
                    File.Delete(config.FilePath);
                ConfigurationManager.RefreshSection("connectionStrings");
            }
        }
    }
}
