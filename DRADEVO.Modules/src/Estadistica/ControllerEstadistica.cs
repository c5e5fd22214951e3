/*
 * Opens the statistics view and switches between its regions. Execute resolves the view from the
 * container, binds this controller as its DataContext, shows it and starts on the schema region.
 * ShowRegion initializes a requested region and falls back to the schema region, with an error
 * message, if that throws. Close unbinds and hides the view before the base close.
 */
using System;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using System.ComponentModel;
using System.Windows;

namespace DRADEVO.Modules.Estadistica
{
    public class ResultEstadistica
    {
        public bool ConfiguracionCancelada { get; set; }
    }

    public class ControllerEstadistica : Controller, IControllerEstadistica, INotifyPropertyChanged
    {
        /// <summary>
        /// The region shown last; it keeps the enum default until ShowRegion succeeds.
        /// </summary>
        private TipoRegionEstadistica currentRegion;

        public IViewEstadistica ViewEstadistica { get; set; }

        public void Execute()
        {
            this.ViewEstadistica = Container.Instance.Get<IViewEstadistica>();
            this.ViewEstadistica.DataContext = this;
            this.ViewManager.ShowView(this.ViewEstadistica);
            this.ViewEstadistica.ShowRegion(TipoRegionEstadistica.RegionEsquemaEstadistica);
        }

        /// <summary>
        /// Depends on Execute having set ViewEstadistica earlier.
        /// </summary>
        public override void Close(object args)
        {
            this.ViewEstadistica.DataContext = null;
            this.ViewManager.HideView(this.ViewEstadistica);

            base.Close(args);
        }

        public void ShowRegion(TipoRegionEstadistica region, object param)
        {
            this.FreeRegionData(this.currentRegion);

            try
            {
                IRegionEstadistica regionEstadistica = this.ViewEstadistica.GetRegion(region);
                regionEstadistica.Initialize();
                this.currentRegion = region;
            }
            catch (Exception ex)
            {
                // On failure the schema region is used, so the ShowRegion call below never
                // receives the region that failed.
                this.currentRegion = TipoRegionEstadistica.RegionEsquemaEstadistica;
                this.ShowMessageException(ex);
            }
            this.ViewEstadistica.ShowRegion(this.currentRegion);
        }

        private void FreeRegionData(TipoRegionEstadistica region)
        {     
        }

        private void ShowMessageException(Exception ex)
        {
            // The view manager is resolved from the container; if none is registered the exception
            // is dropped without a message.
            IViewManager viewManager = Container.Instance.Get<IViewManager>();
            if (viewManager == null)
            {
                return;
            }

            string msgError = ex.Message;

            viewManager.ShowMessageBox(MessageType.Error, new string[] { msgError });
        }
    }
}
