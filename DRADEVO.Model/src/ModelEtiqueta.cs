/*
 * Browses and edits label templates. The list is loaded once from IDataServiceEtiqueta using the
 * current online state and wrapped in a CollectionView. FichaEtiqueta.ChangeCurrent is called each
 * time the view's current item moves, so the form shows the selected template.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System.ComponentModel;
using System.Windows.Data;

namespace DRADEVO.Model
{
    public class ModelEtiqueta : NotifyPropertyClass, IModelEtiqueta
    {
        private ICollectionView itemsSource;
        private List<PlantillaEtiqueta> plantillas;

        /// <summary>
        /// The form starts on the view's first item, or null when the list is empty.
        /// </summary>
        public ModelEtiqueta ()
	    {
            this.plantillas = Container.Instance.Get<IDataServiceEtiqueta>().GetPlantillas(ControlConexion.Instance.IsOnLine);
            this.ItemsSource = new CollectionView(this.plantillas);
            this.Ficha = new FichaEtiqueta();
            this.Ficha.ChangeCurrent(this.ItemsSource.CurrentItem as PlantillaEtiqueta);
    	}

        #region Propiedades

        public ICollectionView ItemsSource
        {
            get { return this.itemsSource; }
            set
            {
                this.itemsSource = value;
                SendPropertyChanged("ItemsSource");
            }
        }

        public FichaEtiqueta Ficha { get; set; }

        #endregion

        #region Métodos

        public void Nuevo()
        {
            // New templates start at 57 by 60 millimetres and are added only to the in-memory
            // list. Refresh makes the view see the added item before it moves to the end.
            PlantillaEtiqueta newPlantilla = new PlantillaEtiqueta();
            newPlantilla.WidthEnMilimetros = 57;
            newPlantilla.HeightEnMilimetros = 60;
            this.plantillas.Add(newPlantilla);
            this.ItemsSource.Refresh();
            if (this.ItemsSource.MoveCurrentToLast())
            {
                this.Ficha.ChangeCurrent(this.ItemsSource.CurrentItem as PlantillaEtiqueta);
            }
        }

        /// <summary>
        /// When already at the last item, the view's call returns false and the form keeps its
        /// current template.
        /// </summary>
        public bool MoveToNext()
        {
            if (this.ItemsSource.MoveCurrentToNext())
            {
                this.Ficha.ChangeCurrent(this.ItemsSource.CurrentItem as PlantillaEtiqueta);
                return true;
            }
            return false;
        }

        public bool MoveToPrevious()
        {
            if (this.ItemsSource.MoveCurrentToPrevious())
            {
                this.Ficha.ChangeCurrent(this.ItemsSource.CurrentItem as PlantillaEtiqueta);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes the current template from storage and the list, then moves on. After the removal
        /// the form shows the next template, or the last one (null if none) when no next one exists.
        /// </summary>
        public void Borrar()
        {
            Container.Instance.Get<IDataServiceEtiqueta>().Borrar(this.Ficha.Current, ControlConexion.Instance.IsOnLine);
            this.plantillas.Remove(this.Ficha.Current);
            this.ItemsSource.Refresh();
            // MoveToNext updates the form itself on success, so only the fallback needs an
            // explicit ChangeCurrent.
            if (!this.MoveToNext())
            {
                this.ItemsSource.MoveCurrentToLast();
                this.Ficha.ChangeCurrent(this.ItemsSource.CurrentItem as PlantillaEtiqueta);
            }
        }

        #endregion
    }
}
