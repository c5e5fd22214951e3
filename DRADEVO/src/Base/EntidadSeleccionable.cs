/*
 * Adds a selection flag to an entity. A real change to IsSelected raises SelectedChanged with the
 * new value first, then a property-changed notification for IsSelected.
 */
using System;

namespace DRADEVO.Base
{
    public class EntidadSeleccionable : Entidad, ISeleccionable
    {
        public event EventHandler<SelectedChangedEventArgs> SelectedChanged;

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Assigning the value the flag already holds raises neither event.
                if (isSelected != value)
                {
                    isSelected = value;

                    if (SelectedChanged != null)
                        SelectedChanged(this, new SelectedChangedEventArgs(value));

                    SendPropertyChanged("IsSelected");
                }
            }
        }
    }
}
