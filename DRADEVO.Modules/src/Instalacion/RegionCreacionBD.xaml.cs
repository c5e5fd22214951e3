/*
 * Runs database creation through its model and reports it on screen. The constructor builds the
 * model and resets the label and progress bar on each load. CrearDatabase hooks the progress and
 * completion handlers and starts the asynchronous creation. When creation completes, both handlers
 * are unhooked and the installation controller taken from DataContext moves forward on success or
 * back on failure.
 */
using DRADEVO.Modules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Instalacion
{
    public partial class RegionCreacionBD : UserControl, IRegionCreacionBD
    {
        public RegionCreacionBD()
        {
            InitializeComponent();

            this.ModelCreacionBD = new DRADEVO.Model.ModelCreacionBD();
            this.Loaded += new RoutedEventHandler(RegionCreacionBD_Loaded);
        }

        private void RegionCreacionBD_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbCreandoBD.Text = DRADEVO.Recursos.Strings.Get("sCreandoBD") + @" ...";
            this.progressBar.Value = 0;
        }

        private IControllerInstalacion Controller
        {
            get
            {
                // A null DataContext gives null here, and the caller checks for it.
                return (IControllerInstalacion)this.DataContext;
            }
        }

        public DRADEVO.Model.IModelCreacionBD ModelCreacionBD
        {
            get;
            private set;
        }

        public void CrearDatabase()
        {
            // Skipping while a creation is running keeps a second set of handlers from being
            // attached.
            if(!this.ModelCreacionBD.IsCreatingDatabase)
            {
                this.progressBar.Value = 0;

                this.ModelCreacionBD.OnCreacionCompleted += new EventHandler<DRADEVO.Model.CreacionBDCompletedEventArgs>(ModelCreacionBD_OnCreacionCompleted);
                this.ModelCreacionBD.OnProgressChanged += new EventHandler<DRADEVO.Base.ProgressEventArgs>(ModelCreacionBD_OnProgressChanged);
                this.ModelCreacionBD.CrearAsync();
            }
        }

        private void ModelCreacionBD_OnProgressChanged(object sender, DRADEVO.Base.ProgressEventArgs e)
        {
            // Multiplying by 100d first makes the division floating-point. For example, step 3 of
            // 12 gives 25.
            this.progressBar.Value = e.CurrentStep * 100d / e.MaxStep;
        }

        private void ModelCreacionBD_OnCreacionCompleted(object sender, DRADEVO.Model.CreacionBDCompletedEventArgs e)
        {
            // Unhooking here lets the next CrearDatabase call attach the handlers again without
            // doubling them.
            this.ModelCreacionBD.OnCreacionCompleted -= new EventHandler<DRADEVO.Model.CreacionBDCompletedEventArgs>(ModelCreacionBD_OnCreacionCompleted);
            this.ModelCreacionBD.OnProgressChanged -= new EventHandler<DRADEVO.Base.ProgressEventArgs>(ModelCreacionBD_OnProgressChanged);

            if(this.Controller != null)
            {
                if(e.Ok)
                {
                    this.Controller.NextStep(null);
                }
                else
                {
                    this.Controller.PreviousStep(null);
                }         
            }
        }
    }
}
