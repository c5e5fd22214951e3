/*
 * Gives entities change notification and edit-state flags. NotifyPropertyClass raises
 * PropertyChanged for a named property when a handler is attached. Entidad adds IsNew, IsModified
 * and IsDeleted, but only IsModified notifies, and only when its value really changes.
 */
using System.ComponentModel;
using System.Runtime.Serialization;


namespace DRADEVO.Base
{
    [DataContract]
    public class NotifyPropertyClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void SendPropertyChanged(string propertyName)
        {
            if( PropertyChanged != null )
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }


    [DataContract]
    public class Entidad : NotifyPropertyClass, IEntidad
    {
        [DataMember]
        public bool IsNew { get; set; }

        bool isModified;
        [DataMember]
        public bool IsModified
        {
            get { return isModified; }
            set
            {
                // The equality guard means repeated sets of true from derived setters raise a
                // single IsModified notification.
                if (isModified != value)
                {
                    isModified = value;
                    SendPropertyChanged("IsModified");
                }
            }
        }

        [DataMember]
        public bool IsDeleted { get; set; }

        public virtual void ClearState()
        {
            IsNew = false;
            IsDeleted = false;
            IsModified = false;
        }

    }
}
