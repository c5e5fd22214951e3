using System.Windows;
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    /// <summary>
    /// Esta región se encarga de la selección de un idioma para instalar.
    /// </summary>
    public partial class RegionSeleccionIdioma : IRegionSeleccionIdioma
    {
        public RegionSeleccionIdioma()
            : base()
        {
            InitializeComponent();

            //creamos el modelo de idiomas:

            ModelIdioma = new ModelIdioma();

            //asociamos los idiomas a checkbox de selección:

            ListBox.ItemsSource = ModelIdioma.IdiomasDisponibles;
            ListBox.ItemSelected += ListBox_ItemSelected;

            //inicializamos control, removemos la posibilidad de continuar sin seleccionar un idioma:

            botAceptar.Visibility = Visibility.Collapsed;
            botAceptar.Click += botAceptar_Click;
        }

        private IControllerInstalacion Controller
        {
            // The cast throws if DataContext holds something other than an IControllerInstalacion.
            // It yields null only when no DataContext is set.
            get { return (IControllerInstalacion)this.DataContext; }
        }

        #region IRegion

        /// <summary>
        /// Forwards the region contract to the control's own DataContext, so the controller
        /// property reads what the region is given.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion IRegion

        #region IRegionSeleccionIdioma

        public IModelIdioma ModelIdioma { get; private set; }

        #endregion IRegionSeleccionIdioma

        #region eventos

        private void botAceptar_Click(object sender, RoutedEventArgs e)
        {
            // Without a controller, the click does nothing.
            if (Controller != null)
            {
                Controller.NextStep(null);
            }
        }

        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Values that are not an Idioma are ignored, and the button stays hidden.
            DRADEVO.Entities.Idioma idioma = e.Value as DRADEVO.Entities.Idioma;

            if (idioma != null)
            {
                // Set the culture before reading "sAceptar" so the button caption comes out in the
                // language just picked.
                ModelIdioma.SetCurrentCulture(idioma.Cultura, true);

                //actualizo el botón y lo hago visible: (podría no ser visible desde el inicio)
                botAceptar.Content = DRADEVO.Recursos.Strings.Get("sAceptar");
                botAceptar.Visibility = Visibility.Visible;
            }
        }

        #endregion eventos
    }
}
