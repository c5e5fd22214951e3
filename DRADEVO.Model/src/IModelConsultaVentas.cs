using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Looks up sales documents, by latest or by number, locally or online.
    /// </summary>
    public interface IModelConsultaVentas
    {
        void LoadUltimosDocumentos();

        List<int> TiposDocumento { get; }
        SourceUltimosDocumentos SourceUltimosDocumentos { get; }
        /// <summary>
        /// Fills SourceDocumentosPorNumero with documents having the given number.
        /// </summary>
        void LoadDocumentosPorNumero(int numero);
        SourceDocumento SourceDocumentosPorNumero { get; }
        /// <summary>
        /// When true the query returns training mode documents.
        /// </summary>
        bool ModoTraining { get; set; }
        bool IsConsultaOnLine { get; }
        bool HasTerminalTipoConexionCliente { get; }
        /// <summary>
        /// Where documents are looked up.
        /// </summary>
        UbicacionDocumento UbicacionBusquedaDocumentos { set; get; }

        /// <summary>
        /// GetDocumentAVisualizar
        /// </summary>
        /// <param name="documento"></param>
        /// <returns>devuelve el documento original si es una factura, devuelve el documento ticket o el documento original si no tiene</returns>
        Documento GetDocumentoAVisualizar(Documento documento);

        /// <summary>
        /// Returns the ticket template for printing the document.
        /// </summary>
        PlantillaTiquet GetPlantillaTiquet(Documento documento);

        IPlantillaEtiqueta GetPlantillaEtiqueta(Documento documento);

        /// <summary>
        /// Prints a label for one document line with the given template.
        /// </summary>
        void ImprimirEtiqueta(int idPlantilla, int idLineaDocumento);
        /// <summary>
        /// Returns false when the report could not be printed.
        /// </summary>
        bool ImprimirInforme(Documento documento, DRADEVO.Base.Informes.Informe informe);
    }
}
