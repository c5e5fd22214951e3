/*
 * Shows progress while the regional configuration is initialized for a Region. Each
 * InicializarConfiguracionRegional call creates a new model, hooks its progress and completion
 * events, and starts InicializarAsync. Progress reports set the bar. On completion the handlers
 * are unhooked and the installation controller moves to the next step on success or back on
 * failure. Loading the control resets the bar and the message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Instalacion
{
    public partial class RegionInicializacionRegional : UserControl, IRegionInicializacionRegional
    {
        public RegionInicializacionRegional()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(RegionInicializacionRegional_Loaded);
        }

        void RegionInicializacionRegional_Loaded(object sender, RoutedEventArgs e)
        {
            this.progressBar.Value = 0;
            this.tbMessage.Text = DRADEVO.Recursos.Strings.Get("sInicializandoConfigRegional") + " ...";
        }

        private IControllerInstalacion Controller
        {
            get
            {
                // A direct cast, so a DataContext of another type throws InvalidCastException,
                // while a null DataContext yields null, which the completion handler checks.
                return (IControllerInstalacion)this.DataContext;
            }
        }

        public IModelInicializacionRegional ModelInicializacionRegional { get; private set; }

        #region Public

        public void InicializarConfiguracionRegional(Region region)
        {
            this.progressBar.Value = 0;
            this.ModelInicializacionRegional = new ModelInicializacionRegional();
            this.ModelInicializacionRegional.OnProgress += new EventHandler<ProgressEventArgs>(model_OnProgress);
            this.ModelInicializacionRegional.OnInicializacionCompleted += new EventHandler<InicializacionCompletedEventArgs>(model_OnInicializacionCompleted);
            this.ModelInicializacionRegional.InicializarAsync(region);
        }

        void model_OnInicializacionCompleted(object sender, InicializacionCompletedEventArgs e)
        {
            this.ModelInicializacionRegional.OnProgress -= new EventHandler<ProgressEventArgs>(model_OnProgress);
            this.ModelInicializacionRegional.OnInicializacionCompleted -= new EventHandler<InicializacionCompletedEventArgs>(model_OnInicializacionCompleted);
            // Without a controller the result is dropped and no step change happens.
            if (Controller != null)
            {
                if (e.Ok)
                    Controller.NextStep(null);
                else
                    Controller.PreviousStep(null);
            }
        }

        void model_OnProgress(object sender, ProgressEventArgs e)
        {
            // Porcentaje is assigned straight to Value, so it is interpreted within the bar's own
            // Minimum and Maximum.
            this.progressBar.Value = e.Porcentaje;
        }
        #endregion

    }
}
