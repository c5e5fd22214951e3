using System;
using System.ComponentModel;

using DRADEVO.Base;

using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Ficha de edición de un código de barras <see cref="ConfigCodigoBarras"/> asociado a un artículo <see cref="Articulo"/>
    /// </summary>
    public class FichaCodigoBarras : NotifyPropertyClass, IFichaCodigoBarras
    {
        #region Miembros

        /// <summary>
        /// The editor subscribes to PropertyChanged on the current code so IsCurrentModified tracks
        /// its edits.
        /// </summary>
        private ConfigCodigoBarras current;

        private bool isCurrentModified;

        #endregion Miembros

        #region Propiedades

        /// <summary>
        /// Obtiene o establece el código de barras que se está editando.
        /// </summary>
        public ConfigCodigoBarras Current
        {
            get { return this.current; }
            set
            {
                // The handler is detached from the previous code, so it no longer raises change
                // flags once replaced.
                if (this.current != null)
                {
                    this.current.PropertyChanged -= new PropertyChangedEventHandler(current_PropertyChanged);
                }

                this.current = value;

                if (this.current != null)
                {
                    this.current.PropertyChanged += new PropertyChangedEventHandler(current_PropertyChanged);
                    this.IsCurrentModified = this.current.IsModified || this.current.IsNew;
                    // Current is only notified for a non-null value; setting it to null raises no
                    // Current change.
                    this.SendPropertyChanged("Current");
                }
                else
                {
                    this.IsCurrentModified = false;
                }
            }
        }

        /// <summary>
        /// Evento de cambio en las propiedades del código de barras actual.
        /// </summary>
        private void current_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recomputed on every property change of the code, including changes to IsModified and
            // IsNew themselves.
            this.IsCurrentModified = this.current.IsModified || this.current.IsNew;
        }

        /// <summary>
        /// Indica si el código de barras actual tiene modificaciones pendientes de guardar.
        /// </summary>
        public bool IsCurrentModified
        {
            get
            {
                return this.isCurrentModified;
            }
            set
            {
                if (this.isCurrentModified != value)
                {
                    this.isCurrentModified = value;
                    this.SendPropertyChanged("IsCurrentModified");
                    // The Modified event is raised only when the value actually changes.
                    this.SendModifiedChanged();
                }
            }
        }

        #endregion Propiedades

        #region IFichaCodigoBarras

        /// <summary>
        /// A code still being edited is saved before the new one replaces it, so switching never
        /// drops pending edits.
        /// </summary>
        public void Nuevo(string tipo)
        {
            //guardar el que estaba en edición si procede
            if (this.Current != null)
            {
                this.Guardar();
            }

            this.Current = new ConfigCodigoBarras();
            // A new Guid is assigned right away, so the code has an identity before its first
            // insert.
            this.Current.IdCodigoBarras = Guid.NewGuid();
            this.Current.IsNew = true;
            this.Current.Tipo = tipo;
            this.Current.Mascara = "";
            // Marked modified at once, so the blank code counts as pending even before any edit.
            this.IsCurrentModified = true;
        }

        public void Guardar()
        {
            if (this.Current != null)
            {
                if (this.Current.IsModified || this.Current.IsNew)
                {
                    var serviceCodigoBarras = Container.Instance.Get<IDataServiceCodigoBarras>();
                    if (this.Current.IsNew)
                    {
                        // Insert takes precedence: a code that is new and also modified is
                        // inserted, not updated.
                        serviceCodigoBarras.InsertCodigoBarras(this.Current);
                    }
                    else if (this.Current.IsModified)
                    {
                        serviceCodigoBarras.UpdateCodigoBarras(this.Current);
                    }

                    // Flags are cleared only after the service call returns; a throwing insert or
                    // update leaves them set and propagates.
                    this.Current.IsModified = false;
                    this.Current.IsNew = false;
                    this.IsCurrentModified = false;
                }
            }
        }

        /// <summary>
        /// Deletes through the service but keeps Current and its flags unchanged.
        /// </summary>
        public void Borrar()
        {
            if (this.Current != null)
            {
                var serviceCodigoBarras = Container.Instance.Get<IDataServiceCodigoBarras>();
                serviceCodigoBarras.DeleteCodigoBarras(this.Current);
            }
        }

        /// <summary>
        /// True for a code created with Nuevo and not yet filled in.
        /// </summary>
        public bool CurrentIsNewAndEmpty()
        {
            return this.Current != null && (this.Current.IsNew && this.Current.IsEmpty);
        }

        /// <summary>
        /// Enviar un mensaje de que la propiedad IsModified ha cambiado.
        /// </summary>
        private void SendModifiedChanged()
        {
            if (this.OnModifiedChanged != null)
            {
                this.OnModifiedChanged(this, new EnabledChangedEventArgs(this.IsCurrentModified));
            }
        }

        /// <summary>
        /// Evento para notificación de que la propiedad IsModified ha cambiado.
        /// </summary>
        public event EnabledChangedEventHandler OnModifiedChanged;

        #endregion IFichaCodigoBarras
    }
}
