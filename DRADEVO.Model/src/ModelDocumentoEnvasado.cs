/*
 * Records a packaging sale as a finalized single-line document and cancels such documents. It also
 * keeps article stock in step when the terminal is set to pass packaging sales on to stock.
 * GuardarDocumentoEnvasado computes the line, builds the document from ValoresDefecto, totals it,
 * stores it through DataService and then updates stock. CancelarDocumentoEnvasado marks the
 * document cancelled and takes its units back off the sold count. IsDocumentoStockable decides for
 * both methods whether stock is touched.
 */
namespace DRADEVO.Model
{
    using DRADEVO.Base;
    using DRADEVO.Entities;
    using System;
    using System.Collections.Generic;

    public class ModelDocumentoEnvasado : ModelDocumento, IModelDocumentoEnvasado
    {
        public Documento GuardarDocumentoEnvasado(LineaDocumento linea, Guid idRegistroEntrada, Guid idArqueo, int idPlantilla, bool isOnLine)
        {
            // Line amounts are computed before the line is added, so CalcularImportesTotal below
            // sums finished values.
            CalcularImportesLinea(linea);

            Documento documento = new Documento();

            documento.Moneda = ValoresDefecto.Moneda;
            documento.IdGlobal = System.Guid.NewGuid();
            documento.TipoDocumento = (int)TipoDocumento.Envasado;
            documento.IdSeccion = ValoresDefecto.Terminal.IdSeccion;
            documento.NumeroTerminal = ValoresDefecto.Terminal.Numero;
            documento.ImpuestosIncluidos = ValoresDefecto.ImpuestosIncluidos;
            documento.IdUsuario = linea.IdUsuario;
            documento.IdContacto = 0;
            documento.IdMoneda = ValoresDefecto.Moneda.IdMoneda;
            documento.NumeroTerminal = ValoresDefecto.Terminal.Numero;
            documento.IdArqueo = Guid.Empty;
            documento.Fecha = DateTime.Today;
            documento.Hora = TimeToHora(DateTime.Now);
            documento.PorcentajeDescuento = 0M;
            documento.IdRegistroEntrada = idRegistroEntrada;

            // The caller's idArqueo replaces the Guid.Empty assigned a few lines above.
            documento.IdArqueo = idArqueo;
            documento.IdBalanza = ValoresDefecto.Terminal.IdBalanza;

            // A document saved while offline is marked local.
            documento.IsLocal = !isOnLine;
            documento.IdPlantilla = idPlantilla;

            documento.IsFinalizado = true;

            documento.Lineas.Add(linea);
            CalcularImportesTotal(documento);

            DataService.InsertDocumentoFinalizado(documento, isOnLine);

            if (this.IsDocumentoStockable(documento))
            {
                ActualizarStockArticulos(documento);
            }

            return documento;
        }

        public void CancelarDocumentoEnvasado(Documento documento)
        {
            if (documento == null)
            {
                return;
            }

            documento.IsCancelado = true;

            IDataServiceDocumento service = Container.Instance.Get<IDataServiceDocumento>();
            service.CancelarDocumento(documento, ControlConexion.Instance.IsOnLine);

            if (this.IsDocumentoStockable(documento))
            {
                // Quantities are summed per article as negative values. Two lines of article 7
                // with 2 and 3 units give {7: -5}, and the whole map is passed to
                // ActualizarUnidadesVendidas in one call.
                Dictionary<int, decimal> idsArticulosCantidades = new Dictionary<int, decimal>();

                foreach (LineaDocumento lineaDocumento in documento.Lineas)
                {
                    if (!idsArticulosCantidades.ContainsKey(lineaDocumento.IdArticulo))
                    {
                        idsArticulosCantidades.Add(lineaDocumento.IdArticulo, 0.0M);
                    }

                    idsArticulosCantidades[lineaDocumento.IdArticulo] -= lineaDocumento.UnidadesTotal;
                }

                IDataServiceStock serviceStock = Container.Instance.Get<IDataServiceStock>();
                serviceStock.ActualizarUnidadesVendidas(idsArticulosCantidades);
            }
        }

        private bool IsDocumentoStockable(Documento documento)
        {
            // Training-mode documents touch stock only when HasModeTrainingStock is set; a null
            // document skips this test.
            if (documento != null
                && documento.ModoTraining
                && !HelperConfigManager.HasModeTrainingStock)
            {
                return false;
            }

            IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
            Terminal terminal = serviceSistema.GetTerminal();

            // Otherwise the terminal's RepercutirStockVentasEnvasado flag decides, and a missing
            // terminal means no stock change.
            return (terminal != null 
                && terminal.RepercutirStockVentasEnvasado);
        }
    }
}
