/*
 * Provides a ticket template search control: a text entry filters a SourcePlantillaTiquet that is
 * bound to a list, and events report a close, a chosen template or a request for a new one. Each
 * text change refilters the source. Loaded clears the selection guard, focuses the entry and, only
 * if the source holds no records, loads it with an empty filter. A template is sent at most once
 * per load, because yaSeleccionado blocks later selections until Loaded runs again. The
 * IsNuevoEnabled dependency property controls whether the new-template button is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class FrameBusquedaTiquets : UserControl, IFrameBusquedaTiquets
    {
        /// <summary>
        /// Defaults to true, so the new button shows unless this is set to false; every change goes
        /// through NuevoIsEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty IsNuevoEnabledProperty =
            DependencyProperty.Register("IsNuevoEnabled", typeof(bool), typeof(FrameBusquedaTiquets),
            new PropertyMetadata(true, NuevoIsEnabledChanged));

        /// <summary>
        /// One-shot guard that is set when the first template is sent and cleared only in Loaded,
        /// so repeated list selections raise at most one event per load.
        /// </summary>
        private bool yaSeleccionado;
        private SourcePlantillaTiquet sourcePlantillas;
        public event EventHandler OnClosed;
        public event EventHandler<PlantillaTiquetSeleccionadaEventArgs> OnPlantillaTiquetSeleccionada;
        public event EventHandler OnNuevaPlantillaTiquet;

        public FrameBusquedaTiquets()
        {
            this.InitializeComponent();
            sourcePlantillas = new SourcePlantillaTiquet();
            ListBoxTiquets.ItemsSource = sourcePlantillas;
            // Selections in the list reach SendTiquetSeleccionado through this handler.
            ListBoxTiquets.ItemSelelected += new DRADEVO.Base.ItemSelectedEventHandler(ListBoxTiquets_ItemSelected);
            BarraTitulo.Titulo = Strings.Get("sDisenoTiquets");
            tbBusqueda.Text = Strings.Get("sEntreAquiSuBusqueda");            
            btNuevo.Content = Strings.Get("sNuevoDisenoTiquet");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            btNuevo.Click += new RoutedEventHandler(btNuevo_Click);
            Loaded += new RoutedEventHandler(FrameBusquedaTiquets_Loaded);
        }

        void FrameBusquedaTiquets_Loaded(object sender, RoutedEventArgs e)
        {
            yaSeleccionado = false;
            HelperView.SetFocus(tbEntrada);
            // The list is reloaded only when it is empty. A source that still holds rows keeps its
            // current filter and entry text when the control is loaded again.
            if (sourcePlantillas.NumeroTotalRegistros == 0)
            {
                tbEntrada.UnMaskedText = "";
                sourcePlantillas.Filtrar("");
            }
        }

        /// <summary>
        /// Reapplies the filter using the entry's unmasked text, for example after the templates
        /// have changed.
        /// </summary>
        public void Refresh()
        {
            sourcePlantillas.Filtrar(tbEntrada.UnMaskedText);
        }

        private void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            sourcePlantillas.Filtrar(tbEntrada.Text);
        }

        public bool IsNuevoEnabled
        {
            get { return (bool)GetValue(IsNuevoEnabledProperty); }
            set { SetValue(IsNuevoEnabledProperty, value); }
        }

        protected static void NuevoIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (FrameBusquedaTiquets)d;
            // A value of false collapses the button instead of hiding it, so it takes no layout
            // space.
            control.btNuevo.Visibility = (bool)e.NewValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        public void Close()
        {
            if (OnClosed!= null)
                OnClosed(this, new EventArgs());
        }

        private void ListBoxTiquets_ItemSelected(object sender, DRADEVO.Base.ItemSelectedEventArgs e)
        {
            // The `as` cast turns a value that is not a PlantillaTiquet into null, which
            // SendTiquetSeleccionado then drops.
            if (e.Value != null)
                SendTiquetSeleccionado(e.Value as PlantillaTiquet);
        }

        public void SendTiquetSeleccionado(PlantillaTiquet tiquet)
        {
            // After one template has been sent, every later call is ignored until the next Loaded.
            if (yaSeleccionado)
                return;

            // The guard is set only when there is a subscriber and a non-null template. A null
            // template, or no handler, leaves selection open.
            if (OnPlantillaTiquetSeleccionada != null && tiquet != null)
            {
                yaSeleccionado = true;
                OnPlantillaTiquetSeleccionada(this, new PlantillaTiquetSeleccionadaEventArgs(tiquet));
            }            
        }

        private void btNuevo_Click(object sender, RoutedEventArgs e)
        {
            if (OnNuevaPlantillaTiquet != null)
                OnNuevaPlantillaTiquet(this, new EventArgs());
        }
    }

    public class PlantillaTiquetSeleccionadaEventArgs : EventArgs
    {
        public PlantillaTiquetSeleccionadaEventArgs(PlantillaTiquet tiquet)
	    {
            PlantillaTiquet = tiquet;
	    }

        /// <summary>
        /// The template chosen in the list; it can be set only through the constructor.
        /// </summary>
        public PlantillaTiquet PlantillaTiquet { get; private set; }
    }
}
