namespace DRADEVO.Base
{
    /// <summary>
    /// Constantes compartidas: tipos de documento (mismos valores que TipoDocumento) y marcas de
    /// papel de la impresora de etiquetas (las de ApmPrinter.SendPaper).
    /// </summary>
    public static class Constantes
    {
        public enum TiposDocumentos
        {
            FACTURA = 0,
            TICKET = 1,
            PEDIDO = 2,
            PRESUPUESTO = 3
        }

        public const int MARCA_CONTINUOS = 0;
        public const int MARCA_TICKET = 1;
    }
}
