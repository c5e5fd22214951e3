/*
 * Event data for sale notifications, built by one of four constructors: a plain kind, a kind with
 * a message, a data-service exception, or a scale error.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class NotificacionVentaEventArgs : EventArgs
    {
        public NotificacionVentaEventArgs(TipoNotificacionVenta tipoMensaje) 
            : base()
        {
            this.TipoMensaje = tipoMensaje;
            this.DataServiceException = null;
        }
        public NotificacionVentaEventArgs(TipoNotificacionVenta tipoMensaje, string message)
            : base()
        {
            this.TipoMensaje = tipoMensaje;
            this.Message = message;
            this.DataServiceException = null;
        }
        /// <summary>
        /// Sets the kind to DataServiceException; Message stays null.
        /// </summary>
        public NotificacionVentaEventArgs(DataServiceException exception)
            : base()
        {
            this.TipoMensaje = TipoNotificacionVenta.DataServiceException;
            this.DataServiceException = exception;
        }
        /// <summary>
        /// Sets the kind to ScaleException and stores the scale error type; Message stays null.
        /// </summary>
        public NotificacionVentaEventArgs(EPELSA.TypeScaleError scaleError)
            : base()
        {
            this.TipoMensaje = TipoNotificacionVenta.ScaleException;
            this.TipoErrorBalanza = scaleError;
            this.DataServiceException = null;
        }
        public string Message { get; private set; }
        public TipoNotificacionVenta TipoMensaje { get; private set; }
        public EPELSA.TypeScaleError TipoErrorBalanza { get; private set; }
        public DataServiceException DataServiceException { get; private set; }
    }
}
