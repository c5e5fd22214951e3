/*
 * Hosts a presence-control region inside a WPF user control and hands closing back to the
 * controller taken from the DataContext. ShowRegionControlPresencia creates the region, listens
 * for its OnClosed, initializes it and puts it in the host. When the region closes, the handler
 * drops the listener and the reference, then asks the controller to close.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.ControlPresencia
{
    /// <summary>
    /// Interaction logic for ViewControlPresencia.xaml
    /// </summary>
    public partial class ViewControlPresencia : System.Windows.Controls.UserControl, IViewControlPresencia
    {
        #region Constructor
        public ViewControlPresencia()
        {
            InitializeComponent();
        }
        #endregion

        #region IViewControlPresencia Members

        public IControllerControlPresencia Controller
        {
            get
            {
                // Cast with as, so this is null whenever the DataContext is not an
                // IControllerControlPresencia.
                return this.DataContext as IControllerControlPresencia;
            }
        }

        #endregion

        #region IView Members

        public UIElementCollection Children
        {
            get
            {
                return this.root.Children;
            }
        }

        public IRegionControlPresencia RegionControlPresencia
        {
            get;
            private set;
        }

        public void ShowRegionControlPresencia()
        {
            this.RegionControlPresencia = new RegionControlPresencia();
            this.RegionControlPresencia.OnClosed += RegionControlPresenecia_OnClosed;
            this.RegionControlPresencia.Inicializar();
            this.host.Content = this.RegionControlPresencia;
        }

        void RegionControlPresenecia_OnClosed(object sender, EventArgs e)
        {
            // Unsubscribing before clearing the reference leaves the closed region holding no
            // handler that points back to this view.
            this.RegionControlPresencia.OnClosed -= RegionControlPresenecia_OnClosed;
            this.RegionControlPresencia = null;
            this.Controller.Close(null);
        }
        #endregion

        /// <summary>
        /// Explicit IRegion implementation that forwards to the WPF DataContext, the same value
        /// Controller reads.
        /// </summary>
        object DRADEVO.Base.IRegion.DataContext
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
    }
}
