/*
 * Declares the sale process, which IModelVenta exposes as Proceso. Its state is Estado, and it
 * reports through OnEstadoVentaChanged, OnNotificacion and OnException. Unlike IModelVenta, it
 * takes resolved objects: an Articulo with its PrecioArticulo and traceability flag instead of an
 * id, and a decoded barcode with a tariff instead of raw text. SubTotalSeleccionado and
 * TotalSeleccionado return void here, FinalizarVenta returns bool, and Free releases the process.
 */
using DRADEVO.Entities;
using System;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public interface IProcesoVenta
    {
        IModelScale ModelScale { get; }

        ModelPermisosVenta ModelPermisos { get; }

        TipoVenta TipoVenta { get; set; }

        EstadoVenta Estado { get; set; }

        int NumeroBalanza { get; set; }

        bool IsImpresionCancelada { get; set; }

        bool IsModoAutoEnvasado { get; set; }

        void VendedorSeleccionado(Usuario vendedor);

        void ArticuloSeleccionado(Articulo articulo, PrecioArticulo precio, bool tieneTrazabilidad);

        void ArticulosVariosSeleccionado(Articulo articuloVarios);

        void PrecioSeleccionado(int precio);

        /// <summary>
        /// Separate from PrecioSeleccionado, though it takes the same int price.
        /// </summary>
        void PrecioPorRangoChanged(int precio);

        void UnidadesSeleccionadas(int unidades);

        void SubTotalSeleccionado();

        void TotalSeleccionado();

        bool FinalizarVenta();

        void ClearSeleccionado();

        void KSeleccionada();

        void FichaTrazabilidadSeleccionada(FichaTrazabilidad ficha);

        void NumeroCopiasEnvasadoSeleccionado(int numeroCopias);

        void ArticuloFijado();

        void GenerarEtiquetaArticulo();

        void CancelarEtiquetaArticulo();

        void ImprimirTiquet(DRADEVO.Entities.Documento documento);

        void CodigoBarrasCapturado(ResultCodigoBarrasDecoder codBarras, int idTarifa);

        /// <summary>
        /// Public, so callers outside the process can raise the state event too.
        /// </summary>
        void SendEstadoVentaChanged();

        event EstadoVentaChangedEventHandler OnEstadoVentaChanged;

        event NotificacionVentaEventHandler OnNotificacion;

        event EventHandler<ExceptionEventArgs> OnException;

        void Free();
    }
}
