/*
 * Edits one security profile held in Current: it creates, saves, reverts and deletes it through
 * the security data service from the container. The entity's IsNew and IsModified flags decide
 * whether Guardar inserts or updates. The class listens to the current entity's PropertyChanged
 * and re-raises changes of IsModified as OnModifiedChanged.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class FichaPerfilSeguridad : NotifyPropertyClass, IFichaPerfilSeguridad
    {
        private PerfilSeguridad current;
        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old entity to the new one, so
        /// only the profile held here reaches current_PropertyChanged. The "Current" notification
        /// is raised only for a non-null value, so setting null notifies no one.
        /// </summary>
        public PerfilSeguridad Current
        {
            get { return current; }
            set
            {
                // unsubscribe from previous
                if (this.current != null)
                {
                    (this.current as NotifyPropertyClass).PropertyChanged -= new PropertyChangedEventHandler(current_PropertyChanged);
                }
                // set new value
                current = value;
                // subscribe to new
                if (this.current != null)
                {
                    (this.current as NotifyPropertyClass).PropertyChanged += new PropertyChangedEventHandler(current_PropertyChanged);
                    this.SendPropertyChanged("Current");
                }
            }
        }

        public PerfilSeguridad Nuevo()
        {
            // The profile is marked new and modified so that Guardar inserts it.
            Current = new PerfilSeguridad();
            Current.IsNew = true;
            Current.IsModified = true;
            return Current;
        }

        public bool ComprobarPasswordUnico()
        {
            IDataServiceSeguridad dataService = Container.Instance.Get<IDataServiceSeguridad>();
            // Passes both the password and the profile's id to the data service; Current must not
            // be null here.
            return dataService.ComprobarPasswordUnico(Current.Password, Current.IdPerfilSeguridad);
        }

        /// <summary>
        /// Inserts a new profile or updates a modified one, then clears both flags; an unchanged
        /// profile causes no call. If the data service throws, the flags are not cleared.
        /// </summary>
        public void Guardar()
        {
            if (Current != null)
            {
                if (Current.IsModified || Current.IsNew)
                {
                    IDataServiceSeguridad dataService = Container.Instance.Get<IDataServiceSeguridad>();
                    if (Current.IsNew)
                    {
                        dataService.InsertPerfilSeguridad(Current);
                    }
                    else if (Current.IsModified)
                    {
                        dataService.UpdatePerfilSeguridad(Current);
                    }
                    Current.IsModified = false;
                    Current.IsNew = false;
                }
            }
        }

        public void CancelarCambios()
        {
            // Only a saved profile with changes is reverted; a new profile is left as it is. The
            // stored values are copied into the existing object through Assign, so the
            // subscription on Current stays in place.
            if (Current != null && Current.IsModified && !Current.IsNew)
            {
                IDataServiceSeguridad dataService = Container.Instance.Get<IDataServiceSeguridad>();
                //retrieve from DB
                this.Current.Assign(dataService.GetPerfilSeguridad(this.Current.IdPerfilSeguridad));
                Current.IsModified = false;
                Current.IsNew = false;
            }
        }

        public void Borrar()
        {
            // Deleting leaves Current and its flags unchanged.
            if (this.Current != null)
            {
                IDataServiceSeguridad dataService = Container.Instance.Get<IDataServiceSeguridad>();
                dataService.DeletePerfilSeguridad(this.Current);
            }
        }

        private void current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsModified is forwarded; other property changes are ignored.
            if (e.PropertyName == "IsModified")
                SendModifiedChanged();
        }

        #region IFichaPerfilSeguridad

        private void SendModifiedChanged()
        {
            if (hn != null)
                hn(this, new EnabledChangedEventArgs(Current.IsModified));
        }

        /// <summary>
        /// Backing delegate for OnModifiedChanged. The synchronized add and remove lock on this
        /// instance, so handlers subscribed at the same time are not lost.
        /// </summary>
        private EnabledChangedEventHandler hn;
        public event EnabledChangedEventHandler OnModifiedChanged
	    {
            [MethodImpl(MethodImplOptions.Synchronized)]
		    add { hn += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
		    remove { hn -= value; }
	    }

        #endregion IFichaPerfilSeguridad

    }
}
