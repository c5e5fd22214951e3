/*
 * Lets the user choose which families of demo data to include, organised by family group. On load
 * it builds a fresh model, fills the group list and shows the families of the first group. Picking
 * another group reloads the family list and copies each family's IsSelected flag into the list
 * selection. Those flags are the shared state: a mouse-up toggles one, the select-all and
 * deselect-all buttons set them for the current group, and Accept passes the model's selected
 * families to the installation controller. The controller comes from DataContext, and the buttons
 * do nothing while it is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

namespace DRADEVO.Modules.Instalacion
{
    public partial class RegionSeleccionDatosDemo : UserControl, IRegionSeleccionDatosDemo
    {
        public RegionSeleccionDatosDemo()
        {
            this.InitializeComponent();
            // Texts and the model are set up in Loaded rather than in the constructor. Each load
            // therefore creates a new model and discards earlier choices.
            this.Loaded += RegionSeleccionDatosDemo_Loaded;

            this.listBoxGruposFamilia.ItemSelected += this.listBoxGruposFamilia_ItemSelected;
            this.botReiniciar.Click += botReiniciar_Click;
            this.botAceptar.Click += botAceptar_Click;
        }

        private void RegionSeleccionDatosDemo_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbTitulo.Text = Recursos.Strings.Get("sSeleccionDatosDemo");
            this.btSeleccionarTodasFamilias.Content = Recursos.Strings.Get("sSeleccionarTodas");
            this.btDeseleccionarTodasFamilias.Content = Recursos.Strings.Get("sDeseleccionarTodas");
            this.botReiniciar.Content = Recursos.Strings.Get("sReiniciar");
            this.botAceptar.Content = Recursos.Strings.Get("sAceptar");

            this.ModelSeleccionDatosDemo = new Model.ModelSeleccionDatosDemo();
            this.ModelSeleccionDatosDemo.Inicializar();

            this.listBoxFamilias.SelectedItems.Clear();

            if (this.ModelSeleccionDatosDemo.GrupoFamilias != null)
            {
                this.listBoxGruposFamilia.ItemsSource = this.ModelSeleccionDatosDemo.GrupoFamilias;

                if (this.ModelSeleccionDatosDemo.GrupoFamilias.Count > 0)
                {
                    var selectedItem = this.ModelSeleccionDatosDemo.GrupoFamilias[0];
                    this.listBoxGruposFamilia.SelectedItem = selectedItem;
                    // The first group name is checked for null or empty before it is used to fetch
                    // families.
                    if (!String.IsNullOrEmpty(selectedItem))
                    {
                        this.listBoxFamilias.ItemsSource = this.ModelSeleccionDatosDemo.GetFamilias(selectedItem);
                    }
                }
            }
            else
            {
                // With no groups at all, both lists are emptied.
                this.listBoxGruposFamilia.ItemsSource = null;
                this.listBoxFamilias.ItemsSource = null;
            }
        }

        private IControllerInstalacion Controller
        {
            // This is a direct cast, so a DataContext of another type throws InvalidCastException.
            // A null DataContext yields null, and the button handlers then skip their work.
            get { return (IControllerInstalacion)DataContext; }
        }
        public Model.IModelSeleccionDatosDemo ModelSeleccionDatosDemo { get; private set; }

        private void listBoxGruposFamilia_ItemSelected(object sender, Base.ItemSelectedEventArgs e)
        {
            // A selected value that is not a string reaches GetFamilias as null. A null result
            // empties the family list.
            List<Entities.Familia> familias = this.ModelSeleccionDatosDemo.GetFamilias(e.Value as string);
            if (familias != null)
            {
                this.listBoxFamilias.ItemsSource = familias;
                this.listBoxFamilias.SelectedItems.Clear();
                // The list selection is rebuilt from the flags on the entities, so the flags, not
                // the list, keep the user's choice when switching between groups.
                foreach (Entities.Familia familia in familias)
                {
                    if (familia.IsSelected)
                    {
                        this.listBoxFamilias.SelectedItems.Add(familia);
                    }
                }
            }
            else
            {
                this.listBoxFamilias.ItemsSource = null;
            }
        }

        private void Familia_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The family comes from the clicked element's DataContext; clicks on elements bound to
            // anything else are ignored. Toggling the flag here does not change
            // listBoxFamilias.SelectedItems.
            Entities.Familia familia = ((FrameworkElement)sender).DataContext as Entities.Familia;
            if (familia != null)
            {
                familia.IsSelected = !familia.IsSelected; 
            }
        }

        private void botReiniciar_Click(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null)
            {
                this.Controller.Restart();
            }
        }

        private void botAceptar_Click(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null)
            {
                // The controller receives a one-element object array holding the list of selected
                // families.
                List<Entities.Familia> familias = this.ModelSeleccionDatosDemo.GetFamiliasSeleccionadas();
                this.Controller.NextStep(new Object[] { familias });
            }
        }

        private void btSeleccionarTodasFamilias_Click(object sender, RoutedEventArgs e)
        {
            string currentGroup = this.listBoxGruposFamilia.SelectedItem as string;
            if (!string.IsNullOrEmpty(currentGroup))
            {
                this.listBoxFamilias.SelectedItems.Clear();
                // For example, if the current group has three families, all three get IsSelected
                // true and are added to the list selection.
                foreach (Entities.Familia familia in this.ModelSeleccionDatosDemo.GetFamilias(currentGroup))
                {
                    familia.IsSelected = true;
                    this.listBoxFamilias.SelectedItems.Add(familia);
                }
            }
        }

        private void btDeseleccionarTodasFamilias_Click(object sender, RoutedEventArgs e)
        {
            string currentGroup = this.listBoxGruposFamilia.SelectedItem as string;
            if (!string.IsNullOrEmpty(currentGroup))
            {
                // Unlike select-all, this only clears the list selection and resets the flags;
                // nothing is added back.
                this.listBoxFamilias.SelectedItems.Clear();
                foreach (Entities.Familia familia in this.ModelSeleccionDatosDemo.GetFamilias(currentGroup))
                {
                    familia.IsSelected = false;
                }
            }
        }
    }
}
