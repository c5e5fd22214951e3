using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase utilizada en el evento Selected/Deselected IEntidadSeleccionable.
    /// </summary>
    public class SelectedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Construye un nuevo objeto SelectedChangedEventArgs.
        /// </summary>
        /// <param name="isSelected"></param>
        public SelectedChangedEventArgs(bool isSelected)
        {
            // true means selected and false means deselected.
            IsSelected = isSelected;
        }

        /// <summary>
        /// Obtiene si se ha seleccionado (true) o deseleccionado (false).
        /// </summary>
        public bool IsSelected { get; private set; }
    }
}
