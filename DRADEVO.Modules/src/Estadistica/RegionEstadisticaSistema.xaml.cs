/*
 * Shows a print preview of a system statistics report inside an embedded report region. Its close
 * is relayed as this control's own OnClosed event. Initialize builds an InformeSistema, passing
 * the external printer setting for default report printing, and shows it under the localized
 * "sSistema" title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Model.Estadistica;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionEstadisticaSistema : UserControl, IRegionEstadistica
    {
        public event EventHandler OnClosed;
        
        public IControllerEstadistica Controller
        {
            get
            {
                // Null when DataContext is unset or doesn't implement IControllerEstadistica.
                return DataContext as IControllerEstadistica;
            }
        }

        public RegionEstadisticaSistema()
        {
            InitializeComponent();

            // Subscribed once in the constructor, so closing the embedded preview closes this
            // region too.
            regionInformeEstadistica.OnClosed += regionInformeEstadistica_OnClosed;
        }

        public void Initialize()
        {
            try
            {
                InformeSistema informe = new InformeSistema(ExternalPrinterConfiguration.IsDefaultReportPrinter);

                this.regionInformeEstadistica.ShowPreview(informe, Strings.Get("sSistema"));
            }
            catch (Exception e)
            {
                // A failure building or previewing the report is shown as an error message box and
                // is not rethrown.
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, e.Message);
            }
        }

        void regionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            SendOnClosed();
        }

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
    }
}
