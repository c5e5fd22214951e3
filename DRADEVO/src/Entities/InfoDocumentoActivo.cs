/*
 * Plain data pairing a user Id with whether an active document exists and that document's Id.
 */
using System;

namespace DRADEVO.Entities
{
    public class InfoDocumentoActivo
    {
        public Int32 IdUsuario { get; set; }
        public Boolean ExisteDocumentoActivo { get; set; }
        public Int32 IdDocumento { get; set; }
    }
}
