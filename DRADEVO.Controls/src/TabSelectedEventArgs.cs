using System;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Evento que se produce cuando se selecciona un <see cref="TabSelector"/>
    /// </summary>
    public class TabSelectedEventArgs : EventArgs
    {

        /// <summary>
        /// Inicializa una nueva instancia de la clase.
        /// </summary>
        /// <param name="tabId"></param>
        public TabSelectedEventArgs(short tabId)
        {
            // This overload leaves Host null, so handlers must check it before acting on it.
            TabId = tabId;
            Host = null;
        }

        /// <summary>
        /// Inicializa una nueva instancia de la clase.
        /// </summary>
        /// <param name="tabId">Id de tab Al que estoy asociado</param>
        /// <param name="host">Control host</param>
        public TabSelectedEventArgs(short tabId, System.Windows.Controls.ContentControl host)
        {
            // TabId and Host have private setters, so they are fixed after construction.
            TabId = tabId;

            Host = host;
        }

        /// <summary>
        /// Id de tab Al que estoy asociado
        /// </summary>
        public short TabId { get; private set; }

        /// <summary>
        /// Host en el que actuar
        /// </summary>
        public System.Windows.Controls.ContentControl Host { get; private set; }
    }
}
