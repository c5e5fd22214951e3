/*
 * Runs the demo-data initialisation step of installation. The control creates its own model and
 * resets the progress bar and message on load. InicializarDatosDemo subscribes to the model's
 * progress and completion events before starting the asynchronous work. Progress events move the
 * bar. Completion unsubscribes both handlers, then calls NextStep or PreviousStep on the
 * controller from DataContext, depending on success.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;


namespace DRADEVO.Modules.Instalacion
{
    /// <summary>
    /// Interaction logic for RegionInicializacionDatosDemo.xaml
    /// </summary>
    public partial class RegionInicializacionDatosDemo : UserControl, IRegionInicializacionDatosDemo
    {
        /// <summary>
        /// A direct cast of DataContext: a null DataContext gives null, which the completion
        /// handler checks, and a DataContext of another type throws.
        /// </summary>
        IControllerInstalacion Controller
        {
            get { return (IControllerInstalacion)DataContext; }
        }

        public IModelInicializacionDatosDemo ModelInicializacionDatosDemo { get; private set; }

        public RegionInicializacionDatosDemo()
        {
            InitializeComponent();
            ModelInicializacionDatosDemo = new ModelInicializacionDatosDemo();

            this.Loaded += new RoutedEventHandler(RegionInicializacionDatosDemo_Loaded);
        }

        void RegionInicializacionDatosDemo_Loaded(object sender, RoutedEventArgs e)
        {
            progressBar.Value = 0;
            tbMessage.Text = Strings.Get("sInicializandoDatosDemo") + " ...";
        }
        
        
        public void InicializarDatosDemo(IList<Familia> familias)
        {
            progressBar.Value = 0;
            // Handlers are attached before the work starts so that no early event is missed.
            // Calling this again before completion attaches a second copy of each handler.
            ModelInicializacionDatosDemo.OnInicializacionCompleted += model_OnInicializacionCompleted;
            ModelInicializacionDatosDemo.OnProgress += model_OnProgress;
            ModelInicializacionDatosDemo.InicializarAsync(familias);
        }

        void model_OnInicializacionCompleted(object sender, InicializacionCompletedEventArgs e)
        {
            // Detaching here lets the same model be started again without handlers piling up.
            ModelInicializacionDatosDemo.OnInicializacionCompleted -= model_OnInicializacionCompleted;
            ModelInicializacionDatosDemo.OnProgress -= model_OnProgress;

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
            // WPF keeps the assigned value within the bar's Minimum and Maximum.
            progressBar.Value = e.Porcentaje;
        }

        #region IRegion Members

        /// <summary>
        /// Explicit IRegion member that forwards to the control's own DataContext, so setting it
        /// through the interface also changes what Controller returns.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion IRegion Members

    }
}
