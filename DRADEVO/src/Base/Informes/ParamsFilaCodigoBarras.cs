/*
 * Carries the settings FormatoFila uses to draw a barcode row; it holds the row's size, label
 * visibility, Documento and the online flag.
 */
namespace DRADEVO.Base.Informes
{
    using DRADEVO.Entities;

    public class ParamsFilaCodigoBarras
    {
        public ConfigCodigoBarras CodigoBarras { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool IsLabelVisible { get; set; }
        public Documento Documento { get; set; }
        public LineaDocumento LineaDocumento { get; set; }
        public bool IsOnline { get; set; }
    }
}
