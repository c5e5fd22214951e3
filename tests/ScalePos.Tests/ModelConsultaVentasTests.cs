using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    /// <summary>
    /// The sales lookup asks the data service with the screen's choices: number, document types,
    /// location and training mode.
    /// </summary>
    [Collection("Container")]
    public class ModelConsultaVentasTests
    {
        [Fact]
        public void LaConsultaPasaAlServicioElNumeroLosTiposLaUbicacionYElModoTraining()
        {
            FiltroDocumento porNumero = null;
            FiltroUltimosDocumentos ultimos = null;
            var documentos = new Fake<IDataServiceDocumento>()
                .On("GetDocumentos", a => { porNumero = (FiltroDocumento)a[0]; return new List<Documento>(); })
                .On("GetUltimosDocumentos", a => { ultimos = (FiltroUltimosDocumentos)a[0]; return new List<Documento>(); });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceDocumento>(documentos.Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().Object);
            Container.Instance.RegisterInstance<IDataServiceUsuario>(new Fake<IDataServiceUsuario>().On("GetUsuarios", a => new List<Usuario>()).Object);

            var model = new ModelConsultaVentas { ModoTraining = true, UbicacionBusquedaDocumentos = UbicacionDocumento.OnLine };
            model.TiposDocumento.Remove((int)TipoDocumento.Factura);
            model.LoadDocumentosPorNumero(42);
            model.LoadUltimosDocumentos();

            Assert.Equal(42, porNumero.Numero);
            Assert.Equal(new[] { (int)TipoDocumento.Tiquet }, porNumero.TiposDocumento);
            Assert.Equal(UbicacionDocumento.Servidor, porNumero.Ubicacion);
            Assert.True(porNumero.ModoTraining);
            Assert.Equal(new[] { (int)TipoDocumento.Tiquet }, ultimos.TiposDocumento);
            Assert.Equal(UbicacionDocumento.Servidor, ultimos.Ubicacion);
            Assert.True(ultimos.ModoTraining);
            Assert.True(model.IsConsultaOnLine);
        }
    }
}
