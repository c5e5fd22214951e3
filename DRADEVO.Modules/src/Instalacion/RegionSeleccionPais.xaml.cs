/*
 * Handles the country and region choice step of the installation wizard. The constructor creates
 * the selection model and wires the panel events. On Loaded the texts are set, the first continent
 * is selected, and the model's country view is bound to the list. Each continent, country or
 * region choice is forwarded to the model, followed by RefreshEstadoControles, which rebuilds the
 * region list from the chosen country and decides what is visible. Accept asks the model to finish
 * and hands the chosen region to the wizard controller's NextStep, while reset restarts the
 * wizard. The controller is read from the DataContext, which the wizard sets through IRegion.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace DRADEVO.Modules.Instalacion
{
    /// <summary>
    /// Interaction logic for RegionSeleccionPais.xaml
    /// </summary>
    public partial class RegionSeleccionPais : UserControl, IRegionSeleccionPais, IRegion
    {
        #region Constructor

        public RegionSeleccionPais()
        {
            InitializeComponent();

            this.ModelSeleccionPais = new DRADEVO.Model.ModelSeleccionPais();

            this.Loaded += new RoutedEventHandler(RegionSeleccionPais_Loaded);
            this.panelSeleccionContinente.OnIndexSelelected += new IndexSelectedEventHandler(panelSeleccionContinente_OnIndexSelelected);
            this.listBoxPaises.ItemSelected += new ItemSelectedEventHandler(listBoxPaises_ItemSelected);
            this.listBoxRegiones.ItemSelected += new ItemSelectedEventHandler(listBoxRegiones_ItemSelected);
            this.botAceptar.Click += new RoutedEventHandler(botAceptar_Click);
            this.botReiniciar.Click += new RoutedEventHandler(botReiniciar_Click);
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// A null DataContext gives null, which the button handlers check for. A non-null
        /// DataContext of another type makes the cast throw.
        /// </summary>
        private IControllerInstalacion Controller
        {
            get
            {
                return (IControllerInstalacion)this.DataContext;
            }
        }

        public DRADEVO.Model.IModelSeleccionPais ModelSeleccionPais { get; private set; }

        #endregion

        private void RegionSeleccionPais_Loaded(object sender, RoutedEventArgs e)
        {
            tbConfiguracionRegional.Text = Strings.Get("sConfiguracionRegional");

            botAceptar.Content = Strings.Get("sAceptar");
            botReiniciar.Content = Strings.Get("sReiniciar");
            tbSeleccioneRegion.Text = Strings.Get("sSeleccioneUnaRegion");
            tbSeleccionePais.Text = Strings.Get("sSeleccioneUnPais");

            // Runs once here and again after the model has loaded, so the controls already have a
            // visibility state before any data arrives.
            RefreshEstadoControles();

            // Seleccionamos Europa
            this.panelSeleccionContinente.IndexSelected = 0;

            // The model is initialized and then given the index already set on the panel, so the
            // model and the panel start on the same continent.
            this.ModelSeleccionPais.Inicializar();
            this.ModelSeleccionPais.SeleccionarContinente(this.panelSeleccionContinente.IndexSelected);

            if(ModelSeleccionPais.Paises != null)
            {
                // The list binds to the collection's View. When the model has no countries, the
                // list is emptied rather than left with old items.
                this.listBoxPaises.ItemsSource = this.ModelSeleccionPais.Paises.View;
            }else
            {
                this.listBoxPaises.ItemsSource = null;
            }

            RefreshEstadoControles();
        }

        private void panelSeleccionContinente_OnIndexSelelected(object sender, IndexSelectedEventArgs e)
        {
            if (this.ModelSeleccionPais != null)
            {
                this.ModelSeleccionPais.SeleccionarContinente(e.Index);
                RefreshEstadoControles();
            }
        }

        private void listBoxPaises_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (this.ModelSeleccionPais != null)
            {
                ModelSeleccionPais.SeleccionarPais(e.Value as Pais);
                RefreshEstadoControles();
            }
        }

        private void listBoxRegiones_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (this.ModelSeleccionPais != null)
            {
                ModelSeleccionPais.SeleccionarRegion(e.Value as Region);
                RefreshEstadoControles();
            }
        }

        private void RefreshEstadoControles()
        {
            if (this.ModelSeleccionPais == null)
            {
                return;
            }

            Pais pais = this.ModelSeleccionPais.GetPaisSeleccionado();
            if(pais != null)
            {
                // The region list is only rebound when a country is chosen. With no country, the
                // old binding stays but is hidden by the check below.
                this.listBoxRegiones.ItemsSource = pais.Regiones;
            }

            // The region list and its header only appear when the country has two or more regions.
            // A country with one region, or with none, never shows the list.
            if(pais != null && pais.Regiones != null && pais.Regiones.Count > 1)
            {
                this.listBoxRegiones.Visibility = System.Windows.Visibility.Visible;
                this.scrollRegiones.Visibility = System.Windows.Visibility.Visible;
                this.tbSeleccioneRegion.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.listBoxRegiones.Visibility = System.Windows.Visibility.Collapsed;
                this.scrollRegiones.Visibility = System.Windows.Visibility.Collapsed;
                this.tbSeleccioneRegion.Visibility = System.Windows.Visibility.Collapsed;
            }


            // Accept is shown only while the model reports a selected region, so botAceptar_Click
            // normally runs with a region available.
            Region regionSeleccionada = this.ModelSeleccionPais.GetRegionSeleccionada();
            if (regionSeleccionada != null)
            {
                this.botAceptar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.botAceptar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void botAceptar_Click(object sender, RoutedEventArgs e)
        {
            if(this.ModelSeleccionPais != null && this.Controller != null)
            {
                // The model returns the chosen region. When it returns null, nothing happens and
                // the step does not advance.
                Region regionSeleccionada = this.ModelSeleccionPais.Finalizar();

                // The region becomes parametros[0] of NextStep, which the InicializacionRegional
                // case of the controller's ShowStep reads.
                if (regionSeleccionada != null)
                {
                    // Destruimos el datacontext para evitar que el model reaccione
                    this.listBoxPaises.ItemsSource = null;

                    // Continuamos
                    Controller.NextStep(regionSeleccionada);
                }
            }
        }

        private void botReiniciar_Click(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null)
            {
                // Restart goes back to the first wizard step without clearing this region's model.
                Controller.Restart();
            }
        }

        #region IRegion
        /// <summary>
        /// The explicit IRegion member forwards to the control's own DataContext, so the controller
        /// the wizard sets through IRegion is the one the Controller property reads.
        /// </summary>
        object IRegion.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
        #endregion
    }
}
