namespace DRADEVO.Base
{
    /// <summary>
    /// Passed to ILoaderDataSourceEtiqueta.Cargar together with a line id.
    /// </summary>
    public enum TipoDocumentoEtiqueta
    {
        Documento,
        LineaDocumento,
        // Names the other parts use for the same values.
        Ticket = LineaDocumento
    }
}
