namespace DRADEVO.Base
{
    /// <summary>
    /// Passed to ILoaderDataSourceEtiqueta.Cargar together with a line id.
    /// </summary>
    public enum TipoDocumentoEtiqueta
    {
        Documento,
        LineaDocumento,
        // The sale's label of a line (ImpresorEtiqueta) also reads the article's descriptions and
        // the line's traceability, which the data service reads for Documento.
        Ticket = Documento
    }
}
