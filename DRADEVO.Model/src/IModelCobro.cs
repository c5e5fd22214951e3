/*
 * Contract for paying a document. It exposes the available payment methods, the payment lines
 * already on the document and the current line. Callers can change the amount, method or currency,
 * delete lines and delete virtual payment methods. Notifications and entry-focus requests go out
 * through OnNotificacion and OnFijarFocoEntrada.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelCobro
    {
        void InicializarCobro();
        void CambiarImporte(decimal importe);
        /// <summary>
        /// Returns a bool, while the other change methods here return nothing.
        /// </summary>
        bool CambiarMedioPago(MedioPago medioPago);
        void CambiarMonedaCurrentMedioPago(Moneda moneda);
        void BorrarLinea(MedioPagoDocumento medioPago);

        SourceMediosPagoDisponibles MediosPagoDisponibles { get; }
        SourceMediosPagoDocumento MediosPagoDocumento { get; }
        MedioPagoDocumento CurrentLineaMedioPago { get; }

        bool AreTodosLosMediosPagoEnUnaMonedaSecundaria();
        void CambiarMoneda(MedioPagoDocumento lineaMedioPago, Moneda moneda);

        bool ImporteChanged();
        void SetImporteSinConfirmar(decimal importe);

        void DeleteMediosPagoVirtuales();

        event NotificacionVentaEventHandler OnNotificacion;
        event EventHandler OnFijarFocoEntrada;
    }
}
