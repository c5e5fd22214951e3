/*
 * Plain data holder for an IPlantillaEtiqueta, an IdLineaDocumento number and an IsOnline flag.
 */
using DRADEVO.Entities;

namespace DRADEVO.Controls
{
    public class SourcePlantillaEtiqueta
    {
        public IPlantillaEtiqueta Plantilla { get; set; }
        public int IdLineaDocumento { get; set; }
        public bool IsOnline { get; set; }
    }
}
