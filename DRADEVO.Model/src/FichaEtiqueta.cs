/*
 * Holds the label template currently being edited, notifies bindings when it changes, and writes
 * it through the label data service only when it has pending modifications.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class FichaEtiqueta
        : NotifyPropertyClass
    {
        private PlantillaEtiqueta current = null;
        public PlantillaEtiqueta Current
        {
            get { return current; }
            set
            {
                current = value;
                SendPropertyChanged("Current");
            }
        }

        public void Save()
        {
            // Nothing is written unless the template reports changes, and ClearState after the
            // write keeps the next Save from writing it again.
            if (Current != null && Current.IsModified)
            {
                IDataServiceEtiqueta dataService = Container.Instance.Get<IDataServiceEtiqueta>();
                dataService.Guardar(current, ControlConexion.Instance.IsOnLine);
                Current.ClearState();
            }
        }

        /// <summary>
        /// Only this path raises OnCurrentChanged; assigning Current directly raises
        /// PropertyChanged alone.
        /// </summary>
        public void ChangeCurrent(PlantillaEtiqueta newCurrent)
        {
            Current = newCurrent;
            if (OnCurrentChanged != null)
            {
                OnCurrentChanged(this, new EventArgs());
            }
        }

        public event EventHandler OnCurrentChanged;
    }
}
