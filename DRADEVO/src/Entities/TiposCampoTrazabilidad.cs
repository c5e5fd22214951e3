namespace DRADEVO.Entities
{
    /// <summary>
    /// Tipo de un campo de trazabilidad (valor de TipoCampo). 1, 2, 3 y 4 son los que trata
    /// CampoFichaTrazabilidad: cadena, número, fecha y tabla de valores.
    /// </summary>
    public enum TiposCampoTrazabilidad : short
    {
        Cadena = 1,
        Numero = 2,
        Fecha = 3,
        TablaValores = 4,
        EsImagen = 5
    }
}
