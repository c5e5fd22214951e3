/*
 * Shows a progress bar while a model object initializes the system asynchronously. When it
 * finishes, the installation controller moves forward on success or back on failure. Each
 * InicializarSistema call creates a new model, subscribes to its progress and completion events
 * and starts it. The completion handler unsubscribes before reporting the result. Controller is
 * the DataContext cast to IControllerInstalacion, so the DataContext must hold such a controller
 * by the time initialization completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Instalacion
{
    public partial class RegionInicializacionSistema : System.Windows.Controls.UserControl,  IRegion, IRegionInicializacionSistema
    {
        public RegionInicializacionSistema()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(RegionInicializacionSistema_Loaded);
        }

        /// <summary>
        /// Each time the region loads, the bar is reset and the localized initializing message is
        /// shown.
        /// </summary>
        void RegionInicializacionSistema_Loaded(object sender, RoutedEventArgs e)
        {
            progressBar.Value = 0;
            tbMessage.Text = Strings.Get("sInicializandoSistema") + @" ...";
        }

        /// <summary>
        /// Explicit IRegion member that forwards to the element's own DataContext, which is also
        /// where Controller reads from.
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

        /// <summary>
        /// A DataContext of another type throws InvalidCastException here. A null DataContext
        /// yields null, and the later NextStep or PreviousStep call then fails.
        /// </summary>
        private IControllerInstalacion Controller
        {
            get
            {
                return (IControllerInstalacion)this.DataContext;
            }
        }

        public IModelInicializacionSistema ModelInicializacionSistema { get; private set; }

        public void InicializarSistema()
        {
            progressBar.Value = 0;
            this.ModelInicializacionSistema = new ModelInicializacionSistema();
            this.ModelInicializacionSistema.OnInicializacionCompleted += new EventHandler<InicializacionCompletedEventArgs>(model_OnInicializacionCompleted);
            this.ModelInicializacionSistema.OnProgress += new EventHandler<ProgressEventArgs>(model_OnProgress);
            this.ModelInicializacionSistema.InicializarAsync();
        }

        private void model_OnInicializacionCompleted(object sender, InicializacionCompletedEventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method. Unsubscribing first stops the model from reaching this view after it has
            // finished.
            this.ModelInicializacionSistema.OnInicializacionCompleted -= new EventHandler<InicializacionCompletedEventArgs>(model_OnInicializacionCompleted);
            this.ModelInicializacionSistema.OnProgress -= new EventHandler<ProgressEventArgs>(model_OnProgress);

            if (e.Ok)
            {
                this.Controller.NextStep(null);
            }
            else
            {
                this.Controller.PreviousStep(null);
            }
        }

        private void model_OnProgress(object sender, ProgressEventArgs e)
        {
            // The bar is driven directly by the model's reported percentage.
            progressBar.Value = e.Porcentaje;
        }
    }
}
