using DRADEVO.DataService;
using Xunit;

namespace ScalePos.Tests.Etiquetas
{
    /// <summary>
    /// The label designer's templates and the sale's labels. PlantillaEtiqueta and ElementoEtiqueta
    /// hold WPF types (Thickness, TextAlignment), which Mono cannot load, so only what lies beneath
    /// them is tested here.
    /// </summary>
    public class EtiquetasDisenoTests
    {
        [Fact]
        public void LaEtiquetaDeUnaLineaVendidaLeeLaTrazabilidadDeEsaLinea()
        {
            string sql = new SqlEtiquetasBuilder().GetConsultaCamposDisponiblesTrazabilidad(42);
            Assert.StartsWith("SELECT ld.IdLineaDocumento, d.IdSeccion ,tcf.IdCampoTipoFicha, tcf.Valor ", sql);
            Assert.Contains("INNER JOIN TRAZA_CampoFicha tcf ON tcf.IdFicha = ld.IdFichaTrazabilidad", sql);
            Assert.EndsWith("WHERE ld.IdLineaDocumento=42 ", sql);
        }
    }
}
