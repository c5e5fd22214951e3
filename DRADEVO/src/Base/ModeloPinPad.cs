/*
 * Bindable, selectable list entry with an id and a title. Each setter stores the value and then
 * raises PropertyChanged with that property's name.
 */
using System.ComponentModel;

namespace DRADEVO.Base
{
    public class ModeloPinPad : INotifyPropertyChanged
    {
        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                SendPropertyChanged("IsSelected");
            }
        }

        int id;
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                SendPropertyChanged("Id");
            }
        }

        string titulo;
        public string Titulo
        {
            get { return titulo; }
            set
            {
                titulo = value;
                SendPropertyChanged("Titulo");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises the event only when there are subscribers. The setters call it on every
        /// assignment, even when the value has not changed.
        /// </summary>
        public void SendPropertyChanged(string pName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(pName));
        }

        #endregion
    }
}
