/*
 * Abstract base for a data source that delivers records in blocks. Derived classes implement
 * GetBloqueDatos, NumeroTotalRegistros and GetNumeroRegistro and report loaded blocks through
 * SendBloqueDatosLoaded. It also tracks a current record with cancelable change notification and
 * raises SourceChanged when the set of records changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;

namespace DRADEVO.Base
{
    public abstract class VirtualSource : IVirtualSource, INotifyPropertyChanged
    {
        public abstract void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion);
        public abstract int GetNumeroRegistro(object registro);
        protected object current;
        /// <summary>
        /// Captured by the field initializer, so it belongs to the thread that constructs the
        /// instance.
        /// </summary>
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        protected Dispatcher Dispatcher
        {
            get
            {
                return dispatcher;
            }
        }
        public object Current
        {
            get
            {
                return current;
            }
            set
            {

                // Compares references, so a newly boxed value equal to the old one still counts as
                // a change. The order is CurrentChanging, which may cancel, then the assignment,
                // then PropertyChanged("Current"), then CurrentChanged.
                if (current != value)
                {
                    bool isCancel = SendCurrentChanging();
                    if (!isCancel)
                    {
                        this.current = value;
                        this.SendPropertyChanged("Current");
                        this.SendCurrentChanged();
                    }
                }
            }
        }
        public event EventHandler CurrentChanged;
        protected void SendCurrentChanged()
        {
            if (CurrentChanged != null)
            {
                CurrentChanged(this, new EventArgs());
            }
        }
        public event EventHandler<System.ComponentModel.CurrentChangingEventArgs> CurrentChanging;
        protected bool SendCurrentChanging()
        {
            bool isCancel = false;
            if (CurrentChanging != null)
            {
                // Passing true makes the event cancelable. All handlers share one args object, so
                // the Cancel value left by the last handler decides.
                System.ComponentModel.CurrentChangingEventArgs e = new System.ComponentModel.CurrentChangingEventArgs(true);
                CurrentChanging(this, e);
                isCancel = e.Cancel;
            }
            return isCancel;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void SendPropertyChanged(string propertyChanged)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
        }
        public event EventHandler<SourceChangedEventArgs> SourceChanged;
        protected void SendSourceChanged()
        {
            if (SourceChanged != null)
            {
                // The parameterless overload reports a general SourceChanged action with no item.
                SourceChanged(this, new SourceChangedEventArgs(SourceChangedAction.SourceChanged, null));
            }
        }
        protected void SendSourceChanged(SourceChangedAction action, object itemAction)
        {
            if (SourceChanged != null)
            {
                SourceChanged(this, new SourceChangedEventArgs(action, itemAction));
            }
        }

        public abstract int NumeroTotalRegistros { get; }

        public event BloqueDatosLoadedEventHandler BloqueDatosLoaded;
        /// <summary>
        /// The request id passes unchanged into the event args, along with the block's bounds.
        /// </summary>
        protected void SendBloqueDatosLoaded(int registroInicial,int registroFinal, List<Object> bloqueDatos, long idPeticion)
        {
            if (BloqueDatosLoaded != null)
            {
                BloqueDatosLoaded(this, new BloqueDatosLoadedEventArgs(registroInicial, registroFinal, bloqueDatos,idPeticion));
            }
        }
    }

}
