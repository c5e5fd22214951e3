/*
 * User control that lists the model's available languages, preselects the current one and lets the
 * user confirm a choice. Initilize must receive the model before Accept is clicked, because the
 * click handler reads Model. Accepting a language sets it as the current culture, marks the back
 * office as configured and raises OnClosed. Closing from the title bar raises OnClosed without
 * changing anything. The Accept button is enabled only while a language is selected, and this is
 * rechecked on load, on initialisation and on each selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.BackOffice
{
    public partial class RegionConfiguracionBackOffice : UserControl, IRegionConfiguracionBackOffice
    {
        public RegionConfiguracionBackOffice()
        {
            InitializeComponent();
            BarraTitulo.OnClose += BarraTitulo_OnClose;
            ListBox.ItemSelected += ListBox_ItemSelected;
            this.Loaded += RegionConfiguracionBackOffice_Loaded;
        }

        private void RegionConfiguracionBackOffice_Loaded(object sender, RoutedEventArgs e)
        {
            // Texts are set at Loaded rather than in the constructor.
            BarraTitulo.Titulo = Strings.Get("sConfiguracion");
            btAceptar.Content = Strings.Get("sAceptar");
            RefreshEstadoBotonAceptar();
        }

        public event EventHandler<EventArgs> OnClosed;
        public IModelConfiguracionBackOffice Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Model is assigned first, so it stays set even if reading the languages throws; such
        /// errors are shown as an error message box instead of propagating.
        /// </summary>
        public void Initilize(IModelConfiguracionBackOffice model)
        {
            try
            {
                Model = model;
                ListBox.ItemsSource = Model.ModelIdioma.IdiomasDisponibles;
                ListBox.SelectedItem = Model.ModelIdioma.GetCurrentIdioma();
                RefreshEstadoBotonAceptar();
            }
            catch (Exception ex)
            {
                var viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnClosed();
        }

        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            RefreshEstadoBotonAceptar();
        }

        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            var idioma = ListBox.SelectedItem as Idioma;

            // With no Idioma selected, the language and configured flag are left unchanged and the
            // control only closes.
            if (idioma != null)
            {
                Model.ModelIdioma.SetCurrentCulture(idioma.Cultura, true);
                // The back office is marked configured only after the culture has been applied.
                Model.SetBackOfficeConfigurado(true);
            }

            SendOnClosed();
        }

        private void RefreshEstadoBotonAceptar()
        {
            btAceptar.IsEnabled = ListBox.SelectedItem != null;
        }

        /// <summary>
        /// OnClosed is raised only when there is at least one subscriber.
        /// </summary>
        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// IRegion.DataContext reads and writes the control's own DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get { return base.DataContext; }
            set { base.DataContext = value; }
        }
    }
}
