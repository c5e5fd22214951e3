using System;
using DRADEVO.Entities;
using DRADEVO.Base;
using EPELSA;

namespace DRADEVO.Model
{
    /// <summary>
    /// Implementación del modelo de Documentos originados por un equipo de Auto Servicio (ICGPOS)
    /// </summary>
    public class ModelDocumentoAutoServicio : ModelDocumento, IModelDocumentoAutoServicio
    {
        /// <summary>
        /// Guardar un documento en la locallib
        /// </summary>
        /// <param name="linea"></param>
        /// <param name="idPlantilla"></param>
        /// <param name="idArqueo"></param>
        /// <param name="isOnLine"></param>
        public void GuardarDocumentoAutoServicio(LineaDocumento linea, int idPlantilla, Guid idArqueo, bool isOnLine)
        {
            // Line amounts are computed before the line is attached, so the document totals below
            // can be summed from already-priced lines.
            CalcularImportesLinea(linea);

            Documento doc = new Documento();
            doc.Moneda = ValoresDefecto.Moneda;
            doc.IdGlobal = Guid.NewGuid();
            doc.TipoDocumento = 3;
            doc.IdSeccion = ValoresDefecto.Terminal.IdSeccion;
            doc.NumeroTerminal = ValoresDefecto.Terminal.Numero;
            doc.ImpuestosIncluidos = ValoresDefecto.ImpuestosIncluidos;
            doc.IdUsuario = 0;
            doc.IdContacto = 0;
            doc.IdMoneda = ValoresDefecto.Moneda.IdMoneda;
            doc.NumeroTerminal = ValoresDefecto.Terminal.Numero;
            doc.IdArqueo = idArqueo;
            doc.Fecha = DateTime.Today;
            doc.Hora = TimeToHora(DateTime.Now);
            doc.PorcentajeDescuento = 0;
            doc.IdPlantilla = idPlantilla;
            doc.IsFinalizado = true;
            doc.IdBalanza = ValoresDefecto.Terminal.IdBalanza;
            //Documento no nació en LOCALLIB, subió de replicación
            doc.IsLocal = !isOnLine;

            doc.Lineas.Add(linea);
            // Totals are calculated only after the single line is added; moving this above the Add
            // would leave the document with zero totals.
            CalcularImportesTotal(doc);

            // Stock is updated only after the insert returns, so a failing insert throws before
            // any stock is discounted.
            DataService.InsertDocumentoFinalizado(doc, isOnLine);
            ActualizarStockArticulos(doc);
        }
    }
}
