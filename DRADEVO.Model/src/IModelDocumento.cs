/*
 * Contracts for a sale document. IModelDocumento holds the current Documento, edits the selected
 * lines or the whole document, and exposes CalculoImportes for amounts. Three derived interfaces
 * add the steps for ordinary, packaged and self-service sales, and listeners get
 * OnDocumentoChanged and OnNotificacion.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelDocumento
    {
        IValoresDefectoDocumento ValoresDefecto { get; }
        Documento Documento { set; get; }
        IModelCalculoImportes CalculoImportes { get; }
        void CalcularImportesTotal(Documento documento);
        void GuardarDocumento();
        void Finalizar();
        void CalcularImportesLinea(LineaDocumento linea);
        void CambiarPrecioLineasSeleccionadas(decimal nuevoPrecio);
        void CambiarUnidadesLineasSeleccionadas(decimal unidades);
        void CambiarDescuentoLineasSeleccionadas(decimal descuento);
        void InvitarLineasSeleccionadas();
        void BorrarLineasSeleccionadas();
        /// <summary>
        /// The only selected-line edit that returns a bool; price, units, discount, invite and
        /// delete return nothing.
        /// </summary>
        bool AbonarLineasSeleccionadas();
        void CambiarDescuentoTotal(decimal descuento);
        void CambiarTarifa(Tarifa tarifa);

        event NotificacionVentaEventHandler OnNotificacion;
        event EventHandler OnDocumentoChanged;
    }

    /// <summary>
    /// Adds loading the active document for a Usuario, creating a new one from a first line and
    /// adding lines, each with a user id and an online flag, plus the IModelCobro used for payment.
    /// </summary>
    public interface IModelDocumentoVenta : IModelDocumento
    {
        void LoadDocumentoActivo(Usuario usuario, bool isOnLine);
        void CrearNuevoDocumento(LineaDocumento linea, int idUsuario, bool isOnLine);
        void AddLineaToDocumentoActivo(LineaDocumento linea, int idUsuario, bool isOnLine);
        /// <summary>
        /// Takes an explicit Documento instead of the active one, with no user id or online flag.
        /// </summary>
        void AddLineaToDocumento(Documento documento, LineaDocumento linea);

        IModelCobro ModelCobro { get; }
    }

    /// <summary>
    /// Adds saving a packaged document from one line, with a RegistroEntrada Guid, an Arqueo Guid
    /// and a template id, returning the Documento, and cancelling that Documento.
    /// </summary>
    public interface IModelDocumentoEnvasado : IModelDocumento
    {
        Documento GuardarDocumentoEnvasado(LineaDocumento linea, Guid idRegistroEntrada, Guid idArqueo, int idPlantilla, bool isOnLine);
        void CancelarDocumentoEnvasado(Documento documento);
    }

    /// <summary>
    /// Unlike the packaged variant, this save returns nothing.
    /// </summary>
    public interface IModelDocumentoAutoServicio : IModelDocumento
    {
        void GuardarDocumentoAutoServicio(LineaDocumento linea, int idPlantilla, Guid idArqueo, bool isOnLine);
    }
}
