/*
 * Frame holding a readable and writable Documento for a presentation.
 */
using DRADEVO.Entities;

namespace DRADEVO.Modules
{
    public interface IFrameDocumentoPresentacion
    {
        Documento Documento { get; set; }
    }
}
