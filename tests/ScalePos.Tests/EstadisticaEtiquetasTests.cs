using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Modules.Etiquetas;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Estadistica
{
    /// <summary>
    /// The fields the label designer offers to place on a label, by the label's type.
    /// </summary>
    [Collection("Container")]
    public class EstadisticaEtiquetasTests
    {
        private static List<CampoDisponible> Campos(SourceCamposDisponibles source)
        {
            return Enumerable.Range(0, source.NumeroTotalRegistros).Select(i => source.GetElementAt(i)).ToList();
        }

        [Fact]
        public void LaCabeceraDeUnaEtiquetaDeEnvasadoSonSusTotales_LaDeArticuloLaDelTiquet()
        {
            var campos = new SourceCamposDisponibles { TipoEtiqueta = TipoEtiqueta.EtiquetaTotalEnvasado };
            campos.LoadCamposCabeceraTiquet();
            Assert.Equal(new long[] { 560, 561, 562 }, Campos(campos).Select(c => c.IdCampo));
            Assert.All(Campos(campos), c => Assert.Equal(CampoDisponible.GRUPO_TOTALENVASADO, c.IdGrupo));

            campos.TipoEtiqueta = TipoEtiqueta.EtiquetaArticulo;
            campos.LoadCamposCabeceraTiquet();
            Assert.Contains(500L, Campos(campos).Select(c => c.IdCampo));
            Assert.All(Campos(campos), c => Assert.Equal(CampoDisponible.GRUPO_CABECERATIQUET, c.IdGrupo));
        }

        [Fact]
        public void LaLineaDeUnaEtiquetaDeEnvasadoNoOfrecePrecioNiImporte()
        {
            var campos = new SourceCamposDisponibles { TipoEtiqueta = TipoEtiqueta.EtiquetaTotalVenta };
            campos.LoadCamposLineaTiquet();
            Assert.Contains(151L, Campos(campos).Select(c => c.IdCampo));

            campos.TipoEtiqueta = TipoEtiqueta.EtiquetaTotalEnvasado;
            campos.LoadCamposLineaTiquet();
            var ids = Campos(campos).Select(c => c.IdCampo).ToList();
            Assert.Contains(100L, ids);
            Assert.DoesNotContain(151L, ids);
            Assert.DoesNotContain(153L, ids);
        }

        [Fact]
        public void LosCamposDeTrazabilidadVienenDelTipoDeFicha_SalvoEnLaEtiquetaDeTotalVenta()
        {
            var tipoFicha = new TipoFichaTrazabilidad();
            tipoFicha.Campos.Add(new CampoTipoFichaTrazabilidad { IdCampoTipoFicha = 7, Descripcion = "Lote" });
            var ds = new Fake<IDataServiceTrazabilidad>().On("GetTipoFicha", a => tipoFicha);
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceTrazabilidad>(ds.Object);

            var campos = new SourceCamposDisponibles { TipoEtiqueta = TipoEtiqueta.EtiquetaArticulo };
            campos.LoadCamposTrazabilidad(3);
            var campo = Assert.Single(Campos(campos));
            Assert.Equal(CampoDisponible.GRUPO_TRAZABILIDAD, campo.IdGrupo);
            Assert.Equal(7, campo.IdCampoTrazabilidad);
            Assert.Equal("Lote", campo.Descripcion);

            campos.TipoEtiqueta = TipoEtiqueta.EtiquetaTotalVenta;
            campos.LoadCamposTrazabilidad(3);
            Assert.Empty(Campos(campos));
            Assert.Single(ds.Llamadas);
        }
    }
}
