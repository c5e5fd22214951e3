/*
 * Holds the result of decoding one barcode: whether it matched, what kind of content it has and
 * the fields read from it, such as article, amount, units, weight and ticket data.
 */
namespace DRADEVO.Model
{
    public class ResultCodigoBarrasDecoder
    {
        public bool IsFound { get; set; }
        public TipoContenidoCodBarras TipoContenido { get; set; }

        /// <summary>
        /// The sale model treats -1 as a code that was read but has no known article.
        /// </summary>
        public int IdArticulo { get; set; }
        public string CodigoBarras { get; set; }
        public decimal Importe { get; set; }
        public decimal Precio { get; set; }
        public decimal Peso { get; set; }
        public int Unidades { get; set; }
        public string CodigoArticulo { get; set; }
        public string NumeroTiquet { get; set; }
        public string NumeroBalanza { get; set; }
        public string Mostrador { get; set; }
        public string CodigoVendedor { get; set; }
        public string CodigoCliente { get; set; }
        public string NumeroLote { get; set; }
        public string NumeroOrden { get; set; }
        public DRADEVO.Entities.Articulo Articulo { get; set; }
    }
}
