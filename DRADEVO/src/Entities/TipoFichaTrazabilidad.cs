using System.Collections.ObjectModel;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Informadciión de los tipos de ficha de trazabilidad
    /// </summary>
    public class TipoFichaTrazabilidad:DRADEVO.Base.Entidad
    {
        /// <summary>
        /// Crea un nuevo Tipo de Ficha de Trazabilidad
        /// </summary>
        public TipoFichaTrazabilidad()
        {
            Campos = new ObservableCollection<CampoTipoFichaTrazabilidad>();
            // Subscribed once here. The private setter on Campos stops the collection from being
            // replaced, which would lose this handler.
            Campos.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Campos_CollectionChanged);
        }

        /// <summary>
        /// Identificador del Tipo de la Ficha de Trazabilidad
        /// </summary>
        public int IdTipoFicha { get; set; }

        string descripcion;
        /// <summary>
        /// Nombre del Tipo de Ficha
        /// </summary>
        public string Descripcion
        {
            get { return descripcion; }
            set
            {
                if (descripcion != value)
                {
                    descripcion = value;
                    IsModified = true;
                    this.SendPropertyChanged("Descripcion");
                }
            }
        }
        
        /// <summary>
        /// Indica si está vacio. Consideramos vacio si no tiene descripción ni campos
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool retorno = false;
                // Both conditions must hold. A type with a description but no fields, or with
                // fields but no description, is not empty.
                if (string.IsNullOrEmpty(this.Descripcion) && Campos.Count == 0)
                {
                    retorno = true;
                }
                return retorno;
            }
        }



        /// <summary>
        /// Campos de la Ficha
        /// </summary>
        public ObservableCollection<CampoTipoFichaTrazabilidad> Campos { get; private set; }

        /// <summary>
        /// Cuando la coleccion de campos cambie, hay que añadir los eventos de cambios de las entidades, para que
        /// si son modificadas marquen esta entidad como modificada.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Campos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // New fields are subscribed so that their own edits mark this entity as modified.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (CampoTipoFichaTrazabilidad campo in e.NewItems)
                {
                    campo.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(campo_PropertyChanged);
                }
            }
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (CampoTipoFichaTrazabilidad campo in e.OldItems)
                {
                    // Removed fields are unsubscribed so they stop marking this entity.
                    campo.PropertyChanged -= campo_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Si un campo es modificado tenemos que cambiar el estado de la entidad aunque sea un campo interior.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void campo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CampoTipoFichaTrazabilidad campo = sender as CampoTipoFichaTrazabilidad;
            if (campo != null)
            {
                // Only sets IsModified to true, never back to false. The flag is reset only
                // through ClearState.
                if (campo.IsModified || campo.IsNew)
                {
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Limpiar el estado de cambios en la entidad y todas las entidades hijas
        /// </summary>
        public override void ClearState()
        {
            // Clears this entity first, then every field, so that a later edit to any field marks
            // the parent again.
            base.ClearState();
            if (Campos != null)
            {
                foreach (CampoTipoFichaTrazabilidad campo in Campos)
                {
                    campo.ClearState();
                }
            }
        }
    }
}
