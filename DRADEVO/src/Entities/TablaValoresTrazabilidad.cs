using System.Collections.ObjectModel;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Tabla de valores (lookup) de la trazabilidad: una descripción y su lista de valores. Añadir,
    /// quitar o editar un valor marca la tabla como modificada.
    /// </summary>
    public class TablaValoresTrazabilidad : DRADEVO.Base.Entidad
    {
        public TablaValoresTrazabilidad()
        {
            Valores = new ObservableCollection<ValorTablaValoresTrazabilidad>();
            Valores.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Valores_CollectionChanged);
        }

        public int IdTablaValoresTrazabilidad { get; set; }

        string descripcion;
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
        /// Vacía cuando no tiene descripción ni valores.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(this.Descripcion) && Valores.Count == 0; }
        }

        public ObservableCollection<ValorTablaValoresTrazabilidad> Valores { get; private set; }

        void Valores_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ValorTablaValoresTrazabilidad valor in e.NewItems)
                    valor.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(valor_PropertyChanged);
            }
            if (e.OldItems != null)
            {
                foreach (ValorTablaValoresTrazabilidad valor in e.OldItems)
                    valor.PropertyChanged -= valor_PropertyChanged;
            }
            IsModified = true;
        }

        void valor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ValorTablaValoresTrazabilidad valor = sender as ValorTablaValoresTrazabilidad;
            if (valor != null && (valor.IsModified || valor.IsNew))
            {
                IsModified = true;
            }
        }

        /// <summary>
        /// Limpia el estado de la tabla y de todos sus valores.
        /// </summary>
        public override void ClearState()
        {
            base.ClearState();
            foreach (ValorTablaValoresTrazabilidad valor in Valores)
            {
                valor.ClearState();
            }
        }
    }
}
