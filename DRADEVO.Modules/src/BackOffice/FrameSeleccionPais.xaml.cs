/*
 * Lets the user choose a continent, then a country, then a region when the country has more than
 * one, and reports the chosen region to subscribers. Initialize must run first, because it creates
 * the model. Until then, each selection handler does nothing and refreshes nothing. Each
 * continent, country or region selection goes to the model, and then RefreshEstadoControles
 * rebuilds the visible state from what the model reports. The accept button raises
 * OnRegionSeleccionada with the selected region. The back button raises it as cancelled, with no
 * region.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Model;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Modules.Instalacion;

namespace DRADEVO.Modules.BackOffice
{
    /// <summary>
    /// Interaction logic for FrameSeleccionPais.xaml
    /// </summary>
    public partial class FrameSeleccionPais : UserControl, IFrameSeleccionPais
    {
        #region CREACION --------------------------------------------------------

        /// <summary>
        ///  constructor
        /// </summary>
        public FrameSeleccionPais()
        {
            InitializeComponent();
            this.panelSeleccionContinente.OnIndexSelelected += new IndexSelectedEventHandler(panelSeleccionContinente_OnIndexSelelected);
            this.listBoxPaises.ItemSelected += new ItemSelectedEventHandler(listBoxPaises_ItemSelected);
            this.listBoxRegiones.ItemSelected += new ItemSelectedEventHandler(listBoxRegiones_ItemSelected);
            this.btAceptar.Click += new RoutedEventHandler(btAceptar_Click);
            this.btAnterior.Click += new RoutedEventHandler(btAnterior_Click);
            this.Loaded += new RoutedEventHandler(FrameSeleccionPais_Loaded);
        }

        #endregion

        #region PROPIEDADES -----------------------------------------------------

        /// <summary>
        /// Assigned only in Initialize. The three selection handlers and RefreshEstadoControles
        /// check it for null, so they are inert before Initialize.
        /// </summary>
        public IModelSeleccionPais ModelSeleccionPais { get; private set; }

        #endregion

        #region METODOS PUBLICOS ------------------------------------------------

        /// <summary>
        /// Inicializa model y vistas
        /// </summary>
        public void Initialize()
        {
            //*********************************************
            // Inicilaizamos el contienente
            //*********************************************
            this.panelSeleccionContinente.IndexSelected = 0;

            //*********************************************
            // Inicilaizamos el model de paises. Envia primer continente
            //*********************************************
            this.ModelSeleccionPais = new ModelSeleccionPais();
            // The model is initialized before any continent is selected. The country list is then
            // read from the model after SeleccionarContinente, so it reflects continent index 0.
            this.ModelSeleccionPais.Inicializar();
            this.ModelSeleccionPais.SeleccionarContinente(this.panelSeleccionContinente.IndexSelected);
            // With no country collection the list is cleared, so it does not keep showing the
            // countries of a previous call.
            if (this.ModelSeleccionPais.Paises != null)
                this.listBoxPaises.ItemsSource = this.ModelSeleccionPais.Paises.View;
            else
                this.listBoxPaises.ItemsSource = null;

            //*********************************************
            // Refresco
            //*********************************************
            this.RefreshEstadoControles();
        }

        #endregion

        #region EVENTOS ---------------------------------------------------------

        /// <summary>
        /// Handler para Loaded
        /// </summary>
        private void FrameSeleccionPais_Loaded(object sender, RoutedEventArgs e)
        {
            // Labels are set from the localized string table each time Loaded fires, not in the
            // constructor.
            this.tbConfiguracionRegional.Text = Strings.Get("sConfiguracionRegional");
            this.btAceptar.Content = Strings.Get("sCrearTienda");
            this.btAnterior.Content = Strings.Get("sAnterior");            
            this.tbSeleccioneRegion.Text = Strings.Get("sSeleccioneUnaRegion");
            this.tbSeleccionePais.Text = Strings.Get("sSeleccioneUnPais");
        }

        /// <summary>
        /// Handler para indice de continente selecionado
        /// </summary>
        private void panelSeleccionContinente_OnIndexSelelected(object sender, IndexSelectedEventArgs e)
        {
            // The model is null until Initialize, so continent changes made before it, including
            // the one Initialize itself makes by setting IndexSelected to 0, are not passed on
            // here.
            if (this.ModelSeleccionPais != null)
            {
                //*********************************************
                // Response
                //*********************************************
                this.ModelSeleccionPais.SeleccionarContinente(e.Index);
                // The country list stays bound to the model's Paises view, so only the region list
                // and the accept button need refreshing after the continent changes.
                this.RefreshEstadoControles();
            }
        }

        /// <summary>
        /// Handler para pais seleccionado
        /// </summary>
        private void listBoxPaises_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
           
            // The selected value is cast with "as", so anything that is not a Pais reaches the
            // model as null.
            if (this.ModelSeleccionPais != null)
            {
                //*********************************************
                // Response
                //*********************************************
                this.ModelSeleccionPais.SeleccionarPais(e.Value as Pais);
                // Refreshing after the model call lets the region list follow the new country. A
                // country with several regions shows them, and one with fewer collapses them.
                this.RefreshEstadoControles();
                
            }
            
        }

        /// <summary>
        /// Handler para region seleccionada
        /// </summary>
        private void listBoxRegiones_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Values that are not a Region reach the model as null through the "as" cast.
            if (this.ModelSeleccionPais != null)
            {
                //*********************************************
                // Response
                //*********************************************
                this.ModelSeleccionPais.SeleccionarRegion(e.Value as Region);
                // The refresh re-enables or disables accept, based on whether the model now
                // reports a selected region.
                this.RefreshEstadoControles();
            }
        }

        /// <summary>
        /// Handler para boton Aceptar
        /// </summary>
        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            // The region is asked from the model at click time, not cached from the last selection
            // event.
            Region region = this.ModelSeleccionPais.GetRegionSeleccionada();
            if (region != null)
            {
                // Subscribers get isCancelled false together with a non-null region. If no region
                // is selected, the click raises nothing.
                this.SendOnRegionSeleccionada(false, region);
            }
        }

        /// <summary>
        /// Handler para boton Anterior
        /// </summary>
        private void btAnterior_Click(object sender, RoutedEventArgs e)
        {
            // Going back always raises the event, with isCancelled true and a null region.
            this.SendOnRegionSeleccionada(true, null);
        }

        #endregion

        #region METODOS PRIVADOS ------------------------------------------------

        /// <summary>
        /// Actualiza los estados de visibildiad de los controles dependiendo del model
        /// </summary>
        private void RefreshEstadoControles()
        {
            // Nothing to reflect before Initialize has created the model.
            if (this.ModelSeleccionPais == null) return;

            //*********************************************
            // Visibildiad del viewer de regiones:
            // SI: hay mas de 1
            // NO: hay 1 o ninguna
            //*********************************************
            Pais pais = this.ModelSeleccionPais.GetPaisSeleccionado();
            // When no country is selected, the region list keeps its previous source but is
            // collapsed below.
            if (pais != null)
                this.listBoxRegiones.ItemsSource = pais.Regiones;
           
            // The region list and its heading show only for more than one region. For example, a
            // country with 3 regions shows them, while one with 1 region, an empty list or a null
            // list collapses all three elements.
            if (pais != null && pais.Regiones != null && pais.Regiones.Count > 1)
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

            //*********************************************
            // Boton aceptar tienda
            //*********************************************
            this.btAceptar.IsEnabled = this.ModelSeleccionPais.GetRegionSeleccionada() != null;
        }

        #endregion

        #region EVENTOS Y SUS METODOS SEND --------------------------------------

        /// <summary>
        /// Region seleccionada
        /// </summary>
        public event EventHandler<RegionSeleccionadaEventArgs> OnRegionSeleccionada;
        /// <summary>
        /// Raises OnRegionSeleccionada with this control as sender. The null check skips raising
        /// when nobody has subscribed.
        /// </summary>
        private void SendOnRegionSeleccionada(bool isCancelled, Region region)
        {
            if (this.OnRegionSeleccionada != null)
            {
                this.OnRegionSeleccionada(this, new RegionSeleccionadaEventArgs(isCancelled, region));
            }
        }

        #endregion
    }
}
