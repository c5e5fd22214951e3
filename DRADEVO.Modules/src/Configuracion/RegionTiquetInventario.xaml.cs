/*
 * Keeps a list box of stock lines and scrolls a requested stock entry into view once the UI thread
 * is idle.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using System;
using System.Windows.Threading;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionTiquetInventario : System.Windows.Controls.UserControl
    {
        private Dispatcher dispatcher;

        public RegionTiquetInventario()
        {
            this.InitializeComponent();
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        #region Métodos públicos

        public void ShowLineaStock(Stock stock)
        {
            // ApplicationIdle priority delays the scroll until higher-priority dispatcher work,
            // such as layout, has run.
            this.dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Delegate)new Action(() => this.ListBoxLineas.ScrollIntoView((object)stock, false)));
        }

        #endregion
    }
}
