/*
 * Shows a searchable list of security profiles and reports the user's choice through events. Each
 * change to the input text refilters the source bound to the list. Picking an item raises the
 * profile-selected event at most once per load of the frame. The new-profile button and the title
 * bar's close each raise an event of their own, so the owner of the frame decides what happens
 * next.
 */
using System;
using DRADEVO.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Utils;
using DRADEVO.Recursos;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Carries the chosen profile to subscribers of OnPerfilSeleccionado; the private setter keeps
    /// it fixed after construction.
    /// </summary>
    public class PerfilSeguridadSeleccionadoEventArgs : EventArgs
    {
        public PerfilSeguridadSeleccionadoEventArgs(PerfilSeguridad perfil)
        {
            Perfil = perfil;
        }

        public PerfilSeguridad Perfil
        {
            get;
            private set;
        }
    }

    public partial class FrameBusquedaFichaSeguridad : UserControl
    {
        private SourcePerfilSeguridad sourcePerfilSeguridad;
        /// <summary>
        /// Ensures only one profile-selected event is sent for each time the frame is loaded, so
        /// repeated taps do not raise it again. It is reset in Loaded.
        /// </summary>
        private bool yaSeleccionado = false;

        public FrameBusquedaFichaSeguridad()
            : base()
        {
            InitializeComponent();

            sourcePerfilSeguridad = new SourcePerfilSeguridad();

            // The list shows whatever the source holds, so every call to Filtrar changes the
            // visible items without touching the list itself.
            ListBox.ItemsSource = sourcePerfilSeguridad;

            BarraTitulo.Titulo = Strings.Get("sPerfilSeguridad");
            tbBusqueda.Text = Strings.Get("sEntreAquiSuBusqueda");

            btNuevo.Content = Strings.Get("sNuevoPerfil");

            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);

            Loaded += new RoutedEventHandler(FrameBusquedaFichaSeguridad_Loaded);
            ListBox.ItemSelelected += new ItemSelectedEventHandler(ListBox_ItemSelected);

            btNuevo.Click += new RoutedEventHandler(btNuevo_Click);
        }


        void FrameBusquedaFichaSeguridad_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load clears the search and focuses the input, and the cleared text refilters
            // the list.
            tbEntrada.UnMaskedText = "";
            HelperView.SetFocus(tbEntrada);
            yaSeleccionado = false;
        }

        public void LoadAllPerfilesSeguridad()
        {
            // An empty filter lists every profile.
            sourcePerfilSeguridad.Filtrar("");
        }

        private void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            sourcePerfilSeguridad.Filtrar(tbEntrada.Text);
        }

        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (e.Value != null){
                // A value that is not a PerfilSeguridad becomes null here, and
                // SendPerfilSeleccionado then ignores it without setting the flag.
                SendPerfilSeleccionado(e.Value as PerfilSeguridad);
            }
        }

        public void SendPerfilSeleccionado(PerfilSeguridad perfil)
        {
            if (yaSeleccionado) {
                return;
            }

            // A null profile, or having no subscriber, leaves yaSeleccionado unset so a later
            // selection can still go through.
            if ((OnPerfilSeleccionado != null) && (perfil != null)) {
                // The flag is set before the event is raised, so a handler that calls back into
                // this method is ignored.
                yaSeleccionado = true;
                OnPerfilSeleccionado(this, new PerfilSeguridadSeleccionadoEventArgs(perfil));
            }
        }

        public event EventHandler<PerfilSeguridadSeleccionadoEventArgs> OnPerfilSeleccionado;

        private void btNuevo_Click(object sender, RoutedEventArgs e)
        {
            SendOnNuevoPerfil();
        }

        private void SendOnNuevoPerfil()
        {
            if (OnNuevoPerfil != null) {
                // Unlike the profile selection, this event has no once-per-load guard, so each
                // click raises it again.
                OnNuevoPerfil(this, new EventArgs());
            }
        }

        public event EventHandler OnNuevoPerfil;

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only raises OnClosed and does not hide or remove the control, so subscribers must close
        /// it themselves.
        /// </summary>
        public void Close()
        {
            if (OnClosed != null) {
                OnClosed(this, new EventArgs());
            }
        }

        public event EventHandler OnClosed;
    }
}
