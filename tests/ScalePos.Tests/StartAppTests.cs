using System.Collections;
using System.Linq;
using System.Resources;
using BelreBex;
using Xunit;

namespace ScalePos.Tests.Start
{
    /// <summary>
    /// The start of ScalePos.exe: App.xaml opens StartupUri="MainWindow.xaml", which WPF looks for
    /// at the root of the program's resources (App.xaml loads no resources of its own to move it).
    /// </summary>
    public class StartAppTests
    {
        [Fact]
        public void LaVentanaPrincipal_EstaDondeLaBuscaStartupUri()
        {
            var programa = typeof(MockScale).Assembly;
            using (var recursos = new ResourceReader(programa.GetManifestResourceStream("ScalePos.g.resources")))
                Assert.Contains("mainwindow.baml", recursos.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }
    }
}
