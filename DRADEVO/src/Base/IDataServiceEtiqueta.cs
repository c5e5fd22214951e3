/*
 * Contract for label template data: listing, searching, loading, saving and deleting templates,
 * and filling template elements with values. Every member takes an isOnline flag, so each call
 * states whether it works online.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceEtiqueta
    {
        List<PlantillaEtiqueta> GetPlantillas(bool isOnline);
        void Cargar(IPlantillaEtiqueta plantilla, bool isOnline);
        void Guardar(IPlantillaEtiqueta plantilla, bool isOnline);
        void Borrar(IPlantillaEtiqueta plantilla, bool isOnline);
        IPlantillaEtiqueta GetPlantilla(int idPlantilla, bool isOnline);
        IList<PlantillaEtiqueta> GetPlantillasPorDescripcion(string textoABuscar, bool isOnline);
        /// <summary>
        /// The three overloads differ only in where values come from: a document line by type and
        /// id, a total label, or a whole document. All return void, so results reach the caller
        /// through the given elements.
        /// </summary>
        void CargarValoresElementos(TipoDocumentoEtiqueta tipoDocumento, int idLineaDocumento, IEnumerable<ElementoEtiqueta> elementosCampo, bool isOnline);
        void CargarValoresElementos(EtiquetaTotal etiquetaTotal, IEnumerable<ElementoEtiqueta> elementosCampo, bool isOnline);
        void CargarValoresElementos(Documento documento, bool isDocumentoVistaPrevia, IEnumerable<ElementoEtiqueta> elementosCampo, bool isOnline);
        String GetDescripcionPlantillaEtiqueta(int idEtiqueta, bool isOnline);
        int GetPrimeraLineaDocumento(bool isOnline);
        string GetDatosCodigoBarras(Documento documento, ConfigCodigoBarras configCodigoBarras, bool isOnline);
    }
}
