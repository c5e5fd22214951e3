/*
 * Loads data for its Plantilla from a document line, an EtiquetaTotal or a Documento; every
 * overload takes an isOnline flag.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public interface ILoaderDataSourceEtiqueta
    {
        IPlantillaEtiqueta Plantilla { get; set; }

        void Cargar(TipoDocumentoEtiqueta tipoDocumento, Int32 idLineaDocumento, Boolean isOnline);

        void Cargar(EtiquetaTotal etiquetaTotal, Boolean isOnline);

        void Cargar(Documento documento, Boolean isDocumentoVistaPrevia, Boolean isOnline);
    }
}
