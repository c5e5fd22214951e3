namespace DRADEVO.Model
{
    /// <summary>
    /// Momento en que se envia el total a la linea alfanumerica de la balanza; el valor son los
    /// segundos que se muestra: al pulsar Total se queda hasta que la venta sigue (0), y al
    /// finalizar la venta se muestra unos segundos.
    /// </summary>
    public enum TipoLineaDocumento
    {
        Total = 0,
        Fin = 3
    }
}
