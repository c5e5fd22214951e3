using System;
using System.Linq;
using System.Reflection;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    public class ModelScriptLoaderTests
    {
        [Fact]
        public void DatabaseScriptIsSplitIntoStatementsWithPlaceholdersReplaced()
        {
            Assembly scalePos = Assembly.Load("ScalePos");
            string[] sentencias = new ScriptLoader().LoadScripts(scalePos, "ScalePos.Script.Script.sql",
                "TiendaTest", @"C:\Data\TiendaTest.mdf", "usuarioTest", "claveTest");

            Assert.True(sentencias.Length > 10);
            Assert.DoesNotContain(sentencias, s => s.Contains("$DatabaseName") || s.Contains("$DatabaseFileName")
                || s.Contains("$LOGIN") || s.Contains("$PASSWORD"));
            Assert.DoesNotContain(sentencias, s => s.Split('\n').Any(l => l.Trim() == "GO"));
            Assert.Contains(sentencias, s => s.Contains("CREATE DATABASE [TiendaTest]") && s.Contains(@"C:\Data\TiendaTest.mdf"));
            Assert.Contains(sentencias, s => s.Contains("[usuarioTest]") && s.Contains("claveTest"));
        }
    }
}
