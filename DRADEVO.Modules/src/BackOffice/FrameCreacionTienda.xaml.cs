/*
 * Starts a store creation on a model, shows the database-creation progress on a progress bar and
 * passes the result on to this control's own subscribers. CrearTienda resets the bar, keeps the
 * model, subscribes to its progress and completion events and only then starts the asynchronous
 * creation. Each progress event turns the step count into a percentage for the bar. On completion
 * both handlers are removed from the model before OnCreacionTiendaCompleted is raised with the
 * model's Ok flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Base;

namespace DRADEVO.Modules.BackOffice
{
    public partial class FrameCreacionTienda : UserControl, IFrameCreacionTienda
    {
        private IModelTienda model;

        public FrameCreacionTienda()
        {
            InitializeComponent();

            // The status text is filled with the localized string only once the control is loaded.
            this.Loaded += (s, e) =>
            {
                this.tbCreandoBD.Text = Strings.Get("sCreandoBD") + " ...";
            };
        }

        public void CrearTienda(IModelTienda model, Region region)
        {
            progressBar.Value = 0;
            this.model = model;
            // Both subscriptions come before CrearTiendaAsync, so progress or completion raised as
            // soon as creation starts is not missed.
            this.model.ModelCreacionBD.OnProgressChanged += ModelCreacionBD_OnProgressChanged;
            this.model.OnCreacionTiendaCompleted += new EventHandler<CreacionTiendaCompletedEventArgs>(model_OnCreacionTiendaCompleted);
            this.model.CrearTiendaAsync(region);
        }

        void ModelCreacionBD_OnProgressChanged(object sender, ProgressEventArgs e)
        {
            // The double literal makes the division floating point, so step 3 of 12 gives 25
            // rather than a truncated value.
            progressBar.Value = (e.CurrentStep * 100d / e.MaxStep);
        }

        #region IFrameCreacionTienda Members

        /// <summary>
        /// Private backing delegate behind the explicit add/remove accessors below, raised only
        /// through SendOnCreacionTiendaCompleted.
        /// </summary>
        event EventHandler<Model.CreacionTiendaCompletedEventArgs> eh;
        public event EventHandler<CreacionTiendaCompletedEventArgs> OnCreacionTiendaCompleted
        {
            add { eh += value; }
            remove { eh -= value; }
        }

        void SendOnCreacionTiendaCompleted(bool ok)
        {
            // Does nothing when no one has subscribed.
            if (eh != null) eh(this, new CreacionTiendaCompletedEventArgs(ok));
        }

        void model_OnCreacionTiendaCompleted(object sender, CreacionTiendaCompletedEventArgs e)
        {
            // Unsubscribing here means a later CrearTienda call on the same model does not attach
            // a second set of handlers and update the bar twice.
            model.ModelCreacionBD.OnProgressChanged -= ModelCreacionBD_OnProgressChanged;
            model.OnCreacionTiendaCompleted -= model_OnCreacionTiendaCompleted;
            SendOnCreacionTiendaCompleted(e.Ok);
        }

        #endregion

        #region IRegion Members

        /// <summary>
        /// Explicit IRegion implementation that reads and writes the control's own WPF DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion
    }
}
