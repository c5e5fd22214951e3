using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
    /// <summary>
    /// Result of editing a document: blocked by a sale on hold for the user, by a series or
    /// number that is not defined, or by a refund that could not be stored.
    /// </summary>
    public enum ResultEditarDocumento { OK, ExisteVentaEsperaUsuario, SerieNumeroNoDefinido, NOTITULARIDAD = ExisteVentaEsperaUsuario, NUMERADORNODEFINIDO = SerieNumeroNoDefinido, AbonoNoRealizado }

    /// <summary>
    /// Front end of a sale: it reacts to keys and scans and hands the work to Proceso.
    /// </summary>
    public interface IModelVenta
    {
        /// <summary>
        /// Sets the starting sale type; the Load methods then fill in sellers, rate, payment
        /// methods and document defaults.
        /// </summary>
        void Initialize(DRADEVO.Entities.TipoVenta tipoVenta);

        void LoadVendedores();

        void LoadTarifaDefecto();
        void LoadMediosPago();

        void LoadValoresDefectoDocumento();

        TipoVenta TipoVenta { get; }

        IProcesoVenta Proceso { get; }

        /// <summary>
        /// Scale number shared with Proceso.
        /// </summary>
        int NumeroBalanza { get; set; }

        IModelScale ModelScale { get; }

        IModelUsuario ModelUsuario { get; }

        IModelLoteOrden ModelLote { get; }

        IModelArqueo ModelArqueo { get; }

        /// <summary>
        /// Settable, so the card entry and electronic payment parts can be replaced.
        /// </summary>
        IModelEntradaNumeroTarjeta ModelEntradaNumeroTarjeta { get; set; }

        IModelDocumentoVenta ModelDocumento { get; }

        IModelCobroElectronico ModelCobroElectronico { get; set; }

        IModelInfoArticulo InfoArticulo { get; }

        DRADEVO.Entities.TipoFichaTrazabilidad TipoFichaTrazabilidad { get; set; }

        DRADEVO.Entities.Usuario CurrentVendedor { get; }

        DRADEVO.Entities.FichaTrazabilidad CurrentFichaTrazabilidad { get; set; }

        /// <summary>
        /// True when the current payment method is electronic, which takes the
        /// ModelCobroElectronico path.
        /// </summary>
        bool IsMedioPagoCobroElectronico { get; }

        void ChangeTipoVenta(TipoVenta tipoVenta);

        void VendedorSeleccionado(DRADEVO.Entities.Usuario vendedor);

        void ArticuloSeleccionado(int idArticulo);

        void ArticulosVariosSeleccionado();

        /// <summary>
        /// Price and units arrive as integers typed on the keypad.
        /// </summary>
        void PrecioSeleccionado(int precio);

        void UnidadesSeleccionadas(int unidades);

        /// <summary>
        /// Returns false when a subtotal cannot be made in the current state.
        /// </summary>
        bool SubTotalSeleccionado();

        /// <summary>
        /// Comprueba que esté todo bien para hacer el total de una venta
        /// </summary>
        /// <param name="isEjecutadoDesdeSubTotal">Indica si viene de ejecutar un subtotal antes 
        /// de ejecutar directamente un total. Generalmente por un envasado directo.</param>
        /// <returns>Resultado de la ejecución (true o false)</returns>
        bool TotalSeleccionado(bool isEjecutadoDesdeSubTotal);

        void ClearSeleccionado();

        void KSeleccionada();

        void SignoCambiado();

        /// <summary>
        /// Receives raw barcode text; decoding takes place before Proceso is called.
        /// </summary>
        void CodigoBarrasCapturado(string text);

        void FichaTrazabilidadSeleccionada(DRADEVO.Entities.FichaTrazabilidad ficha);

        void ArticuloFijado();

        void NumeroCopiasEnvasadoSeleccionado(int numeroCopias);

        void AbrirCajon();

        void DesbloquearCurrentVenta();

        /// <summary>
        /// Clears the anchored selections.
        /// </summary>
        void ResetAnclas();

        event NotificacionVentaEventHandler OnNotificacion;

        event EstadoVentaChangedEventHandler OnEstadoVentaChanged;

        /// <summary>
        /// Errors from the sale process are reported through this event.
        /// </summary>
        event EventHandler<ExceptionEventArgs> OnException;
    }
}
