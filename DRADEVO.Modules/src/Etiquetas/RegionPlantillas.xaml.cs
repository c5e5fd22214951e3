/*
 * Shows the label templates in listBoxPlantillas and keeps the list's selection in step with the
 * current item of the controller's ModelEtiqueta.ItemsSource. The controller is read from
 * DataContext, so all syncing runs in event handlers after construction. On load, and after the
 * previous, next and new-template buttons, the model's current item is copied into the list. A
 * pick in the list goes the other way, through Ficha.ChangeCurrent.
 */
namespace DRADEVO.Modules.Etiquetas
{
    using DRADEVO.Base;
    using DRADEVO.Controls;
    using DRADEVO.Entities;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Runtime.CompilerServices;

    public partial class RegionPlantillas : UserControl, INotifyPropertyChanged
    {
        private PropertyChangedEventHandler propertyChangedHandler;

        public RegionPlantillas()
        {
            this.InitializeComponent();
            this.regionTeclado.ShowTecladoAlfabetico(true);
            this.Loaded += new RoutedEventHandler(this.RegionPlantillas_Loaded);
        }

        private void RegionPlantillas_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on Loaded rather than in the constructor because Controller reads
            // DataContext, which the constructor never sets.
            this.listBoxPlantillas.SelectedItem = this.Controller.ModelEtiqueta.ItemsSource.CurrentItem;
        }

        public IControllerEtiqueta Controller
        {
            get
            {
                // This is a direct cast, so a DataContext that is not a ControllerEtiqueta throws
                // InvalidCastException. A null DataContext yields null, and callers then fail on
                // .ModelEtiqueta.
                return (ControllerEtiqueta)base.DataContext;
            }
        }

        private void listBoxPlantillas_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // The as cast yields null for any value that is not a PlantillaEtiqueta, and that null
            // is what ChangeCurrent receives.
            this.Controller.ModelEtiqueta.Ficha.ChangeCurrent(e.Value as PlantillaEtiqueta);
        }

        private void btIrAnteriorFamilia_Click(object sender, RoutedEventArgs e)
        {
            // The list selection follows only when MoveToPrevious returns true; when it returns
            // false the selection is left unchanged.
            if (this.Controller.ModelEtiqueta.MoveToPrevious())
            {
                this.listBoxPlantillas.SelectedItem = this.Controller.ModelEtiqueta.ItemsSource.CurrentItem;
            }
        }

        private void btIrSiguienteFamilia_Click(object sender, RoutedEventArgs e)
        {
            if (this.Controller.ModelEtiqueta.MoveToNext())
            {
                this.listBoxPlantillas.SelectedItem = this.Controller.ModelEtiqueta.ItemsSource.CurrentItem;
            }
        }

        private void btNuevaPlantilla_Click(object sender, RoutedEventArgs e)
        {
            this.Controller.ModelEtiqueta.Nuevo();
            // Unlike the move buttons, this sets the selection unconditionally, so whatever Nuevo
            // leaves as the current item ends up selected.
            this.listBoxPlantillas.SelectedItem = this.Controller.ModelEtiqueta.ItemsSource.CurrentItem;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Combine(this.propertyChangedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Remove(this.propertyChangedHandler, value);
            }
        }

        private void SendPropertyChanged(string pName)
        {
            if (this.propertyChangedHandler != null)
            {
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(pName));
            }
        }
    }
}
