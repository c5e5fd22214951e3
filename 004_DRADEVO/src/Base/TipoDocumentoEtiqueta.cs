namespace DRADEVO.Base
{
    /// <summary>
    /// Passed to ILoaderDataSourceEtiqueta.Cargar together with a line id.
    /// </summary>
    public enum TipoDocumentoEtiqueta
    {
        Documento,
        LineaDocumento
    }
}
