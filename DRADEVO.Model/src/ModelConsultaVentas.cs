using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Consulta de ventas: últimos documentos finalizados y documentos por número, en local o en el
    /// servidor, con su plantilla de tiquet o etiqueta para verlos y reimprimirlos.
    /// </summary>
    public class ModelConsultaVentas : IModelConsultaVentas
    {
        private const int NUMERO_ULTIMOS_DOCUMENTOS = 20;

        private List<int> tiposDocumento = new List<int>() { (int)TipoDocumento.Factura, (int)TipoDocumento.Tiquet };
        private SourceUltimosDocumentos sourceUltimosDocumentos = new SourceUltimosDocumentos();
        private SourceDocumento sourceDocumentosPorNumero = new SourceDocumento();

        public List<int> TiposDocumento { get { return tiposDocumento; } }
        public SourceUltimosDocumentos SourceUltimosDocumentos { get { return sourceUltimosDocumentos; } }
        public SourceDocumento SourceDocumentosPorNumero { get { return sourceDocumentosPorNumero; } }
        public bool ModoTraining { get; set; }
        public UbicacionDocumento UbicacionBusquedaDocumentos { get; set; }

        public bool IsConsultaOnLine
        {
            get { return UbicacionBusquedaDocumentos == UbicacionDocumento.OnLine; }
        }

        public bool HasTerminalTipoConexionCliente
        {
            get { return ControlConexion.Instance.IsClienteRed; }
        }

        public void LoadUltimosDocumentos()
        {
            FiltroUltimosDocumentos filtro = new FiltroUltimosDocumentos();
            filtro.NumeroDocumentos = NUMERO_ULTIMOS_DOCUMENTOS;
            filtro.TiposDocumento = new List<int>(tiposDocumento);
            filtro.Ubicacion = UbicacionBusquedaDocumentos;
            filtro.ModoTraining = ModoTraining;
            sourceUltimosDocumentos.Filtrar(filtro);
        }

        public void LoadDocumentosPorNumero(int numero)
        {
            FiltroDocumento filtro = new FiltroDocumento();
            filtro.Numero = numero;
            filtro.TiposDocumento = new List<int>(tiposDocumento);
            filtro.Ubicacion = UbicacionBusquedaDocumentos;
            filtro.ModoTraining = ModoTraining;
            sourceDocumentosPorNumero.Filtrar(filtro);
        }

        /// <summary>
        /// Carga el documento completo (líneas, impuestos y medios de pago) de la cabecera de la
        /// lista; si ya no se encuentra, devuelve la cabecera.
        /// </summary>
        public Documento GetDocumentoAVisualizar(Documento documento)
        {
            try
            {
                IDataServiceDocumento service = Container.Instance.Get<IDataServiceDocumento>();
                Documento completo = service.GetDocumento(documento.IdDocumento, IsConsultaOnLine);
                if (completo == null)
                    return documento;
                completo.IsLoadedOnLine = IsConsultaOnLine;
                completo.Moneda = documento.Moneda;
                completo.Vendedor = documento.Vendedor;
                service.AsociarImpuestosYMediosPago(completo);
                return completo;
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return documento;
            }
        }

        public PlantillaTiquet GetPlantillaTiquet(Documento documento)
        {
            try
            {
                // Plantilla 0: la del sistema.
                int id = documento.IdPlantilla != 0 ? documento.IdPlantilla : GetSistema().IdTiquetDefecto;
                return Container.Instance.Get<IDataServicePlantillasTiquet>().GetPlantillaById(id);
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return null;
            }
        }

        public IPlantillaEtiqueta GetPlantillaEtiqueta(Documento documento)
        {
            try
            {
                int id = documento.IdPlantilla != 0 ? documento.IdPlantilla : GetSistema().IdEtiquetaDefecto;
                return Container.Instance.Get<IDataServiceEtiqueta>().GetPlantilla(id, IsConsultaOnLine);
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return null;
            }
        }

        public void ImprimirEtiqueta(int idPlantilla, int idLineaDocumento)
        {
            try
            {
                new ImpresorEtiqueta().ImprimirEtiquetaArticulo(idPlantilla, idLineaDocumento, ServidorImpresion.ImpresoraEtiquetas);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        /// <summary>
        /// Imprime el informe en la impresora de tiquets y guarda el número de copias del documento.
        /// </summary>
        public bool ImprimirInforme(Documento documento, DRADEVO.Base.Informes.Informe informe)
        {
            Impresora impresora = ServidorImpresion.ImpresoraTiquets;
            if (impresora == null || informe == null)
                return false;
            try
            {
                if (!impresora.Imprimir(informe, true))
                    return false;
                Container.Instance.Get<IDataServiceDocumento>().UpdateDocumento(documento, IsConsultaOnLine);
                return true;
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return false;
            }
        }

        private Sistema GetSistema()
        {
            return Container.Instance.Get<IDataServiceSistema>().GetSistema() ?? new Sistema();
        }

        private void HandleError(Exception ex)
        {
            // Connection errors only switch to offline mode and show no message.
            if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
            {
                ControlConexion.Instance.IsOnLine = false;
            }
            else
            {
                Container.Instance.Get<IViewManager>().ShowMessageBox(MessageType.Error, ex.Message);
            }
        }
    }
}
