using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Contiene la información del evento OnSourceChanged que es lanzado por
    /// una GenericCollectionView.
    /// </summary>
    public class SourceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="action">Accion realizada actualizacion de la vista</param>
        public SourceChangedEventArgs(SourceChangedAction action, object itemAction)
        {
            // Both values are fixed at construction, because the private setters keep one handler
            // from changing them for later subscribers.
            this.Action = action;
            this.ItemAction = itemAction;
        }

        /// <summary>
        /// Accion realizada actualizacion de la vista
        /// </summary>
        public SourceChangedAction Action { get; private set; }

        /// <summary>
        /// Item implicado en la accion
        /// </summary>
        public object ItemAction { get; private set; }
    }
}
