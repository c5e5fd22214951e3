/*
 * Installation step where the user sets up the network connection before moving on. It creates its
 * own network model. That model is initialized, and handed to the connection type frame, only once
 * the control is loaded. The model's configured-OK notifications then enable or disable the accept
 * button. Accept and restart are passed to the installation controller taken from the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Model;
using DRADEVO.Base;

namespace DRADEVO.Modules.Instalacion
{
    public partial class RegionConfiguracionRed : UserControl, IRegionConfiguracionRed
    {
        public RegionConfiguracionRed()
        {
            InitializeComponent();

            // inicializamos modelo
            ModelNetwork = new ModelNetwork();
            // Subscribed in the constructor, before Loaded runs Initialize, so status changes
            // raised from then on reach the accept button.
            ModelNetwork.IsConfiguredOkChanged += new IsOkEventHandler(ModelNetwork_IsConfiguredOkChanged);            
            Loaded += new RoutedEventHandler(RegionConfiguracionRed_Loaded);

            botAceptar.Click += new RoutedEventHandler(botAceptar_Click);
            botReiniciar.Click += new RoutedEventHandler(botReiniciar_Click);
                                    
            // forzar en modo inicialización
            frameTipoConexion.PanelConexionCentral.SetModoInicializacion();
        }

        private void RegionConfiguracionRed_Loaded(object sender, RoutedEventArgs e)
        {
            ModelNetwork.Initialize();
            frameTipoConexion.Initialize(ModelNetwork);

            botReiniciar.Content = Strings.Get("sReiniciar");
            botAceptar.Content = Strings.Get("sAceptar");
            tbConfiguracionBalanza.Text = Strings.Get("sConfiguracionBalanza");

            // Accept starts enabled after loading; later configured-OK changes override this.
            botAceptar.IsEnabled = true;
        }

        private IControllerInstalacion Controller
        {
            // A direct cast: a DataContext of another type throws here, while a null DataContext
            // gives null and the button handlers then do nothing.
            get { return (IControllerInstalacion)DataContext; }
        }

        public IModelNetwork ModelNetwork { get; private set; }

        private void ModelNetwork_IsConfiguredOkChanged(object sender, IsOkEventArgs e)
        {
            botAceptar.IsEnabled = e.IsOk;
        }

        private void RefreshEstadoBotonAceptar()
        {
            botAceptar.IsEnabled = false;
        }

        private void botReiniciar_Click(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
                Controller.Restart();
        }

        private void botAceptar_Click(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
                Controller.NextStep();
        }
    }
}
