using System;
using System.IO;
using DRADEVO.Modules;
using Xunit;

namespace ScalePos.Tests.Modules
{
    /// <summary>
    /// The folder picker's tree: a parent's selection state follows its whole loaded subtree.
    /// </summary>
    public class ModulesSelectorDirectorioTests
    {
        [Fact]
        public void AlSeleccionarUnNieto_ElPadreYaLeidoPasaASome()
        {
            string raiz = Path.Combine(Path.GetTempPath(), "scalepos-dir-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(raiz, "Etiquetas", "2024"));
            try
            {
                var padre = new SelectableDirectory(raiz);
                var hijo = padre.SubDirectories[0];
                var nieto = hijo.SubDirectories[0];
                Assert.Equal(ChildSelection.None, padre.ChildSelection);

                nieto.IsSelected = true;

                Assert.Equal(ChildSelection.Some, padre.ChildSelection);
            }
            finally
            {
                Directory.Delete(raiz, true);
            }
        }
    }
}
