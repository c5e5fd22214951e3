/*
 * Data access for sales documents. It covers each user's active document, adding lines, inserting,
 * finishing, cancelling and updating documents, linking a refund, numbering by counter and scale,
 * and locking the active document. Most calls take an isOnLine flag. The summary, list, lock,
 * dirty-check and backup calls do not.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public interface IDataServiceDocumento
    {
        #region Métodos de Documento

        InfoDocumentoActivo GetInfoDocumentoActivo(int idUsuario, bool isOnLine);
        IList<int> GetUsuariosConVentas(bool isOnLine);
        bool ExisteUsuario(int idUsuario, bool isOnLine);
        Documento GetDocumento(int idDocumento, bool isOnLine);
        /// <summary>
        /// This works on a document object already in hand and takes no isOnLine flag.
        /// </summary>
        void AsociarImpuestosYMediosPago(Documento documento);

        Documento GetDocumentoActivo(int idUsuario, bool isOnLine);
        void AddLineaToDocumento(int idDocumento, LineaDocumento linea, bool isOnLine);
        void InsertDocumento(Documento documento, bool isOnLine);
        void InsertDocumentoFinalizado(Documento documento, bool isOnLine);
        void FinalizarDocumento(Documento documento, bool isOnLine);
        void CancelarDocumento(Documento documento, bool isOnLine);
        void UpdateDocumento(Documento documento, bool isOnLine);
        void AsignarAbonoDocumento(int idDocumento, int idAbono, bool isOnLine);
        #endregion

        IList<ResumenVentaDia> GetResumenVentasDia(FiltroDocumento filtro);

        IList<Documento> GetDocumentos(FiltroDocumento filtro);
        IList<Documento> GetUltimosDocumentos(FiltroUltimosDocumentos filtro);

        #region Métodos de NumeracionDocumentos
		
        NumeracionDocumentos GetNumeracionDocumentos(short tipoNumeracion, int idMostrador, int numeroBalanza, bool isOnLine);
        void SetNumeracionDocumentos(short tipoNumeracion, TipoDocumento tipoDocumento, int nuevoNumero, int idMostrador, int numeroBalanza, bool isOnLine);
        /// <summary>
        /// Here the scale number is named numeroTerminal, while the other numbering call names it
        /// numeroBalanza.
        /// </summary>
        void CambiarTipoNumeracionDocumentos(short idTipoNumeracion, int idMostrador, int numeroTerminal, bool isOnLine);

        #endregion
		
        #region Otros Métodos
        
        /// <summary>
        /// GetNewAnchor returns a long of the same type that IsDocumentoActivoDirty takes.
        /// </summary>
        long GetNewAnchor(bool isOnLine);
        bool TestSharedConnection();
        bool IsDocumentoActivoDirty(long anchor);
        /// <summary>
        /// The bool value sets or clears the lock on a user's active document for a given scale.
        /// GetBloqueoDocumento reads the lock back as a BloqueoBalanza.
        /// </summary>
        void BloquearDocumentoActivo(int idUsuario, int numeroBalanza, bool value);
        BloqueoBalanza GetBloqueoDocumento(int idUsuario);
        int GetLastIdDocumento();
        void SetUltimoDocumentoBackup(int id);
        
        #endregion
    }
	
}
