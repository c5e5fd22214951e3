using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Contiene la información del evento OnVisibiltyChanged
    /// </summary>
    public class VisibilityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VisibilityChangedEventArgs(bool isVisible)
        {
            // Set once here; the private setter keeps handlers from changing it.
            this.IsVisible = isVisible;
        }

        /// <summary>
        /// Indica si la vista es visible
        /// </summary>
        public bool IsVisible { get; private set; }
    }
}
