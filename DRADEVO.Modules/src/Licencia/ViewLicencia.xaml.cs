/*
 * Hosts a licence region in its content host and, when the region reports closing, detaches from
 * it, drops it and hands its result to the controller taken from the data context.
 */
namespace DRADEVO.Modules.Licencia {
    using System.Windows;
    using System.Windows.Controls;

    public partial class ViewLicencia : UserControl, IViewLicencia {
        public ViewLicencia() {
            this.InitializeComponent();
        }

        #region
        /// <summary>
        /// Read from DataContext on each access, so it yields null whenever the DataContext is not
        /// an IControllerLicencia.
        /// </summary>
        public IControllerLicencia Controller { get { return DataContext as IControllerLicencia; } }
        #endregion

        #region Children
        public UIElementCollection Children { get { return root.Children; } }
        #endregion

        #region IViewLicencia
        public IRegionLicencia RegionLicencia { get; set; }
        public void ShowRegionLicencia() {
            RegionLicencia = new RegionLicencia();
            RegionLicencia.OnClosed += RegionLicencia_OnClosed;
            RegionLicencia.Inicializar();
            host.Content = RegionLicencia;
        }

        void RegionLicencia_OnClosed(object sender, Base.ClosedEventArgs e) {
            // Unhooking and clearing first means a later ShowRegionLicencia starts with a fresh
            // region.
            RegionLicencia.OnClosed -= RegionLicencia_OnClosed;
            RegionLicencia = null;

            Controller.Close(e.Result);
        }

        /// <summary>
        /// Forwards the region interface's DataContext to the control's own.
        /// </summary>
        object Base.IRegion.DataContext { get { return DataContext; } set { DataContext = value; } }
        #endregion
    }
}
