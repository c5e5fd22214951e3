/*
 * Shows and edits the external printer configuration: a check box for using that printer for
 * reports, and the printer name caption. The constructor loads the stored configuration and
 * ignores any load failure. It still fills the controls from whatever the object holds.
 * SetPrinterName updates both the configuration and the controls. SaveChanges persists only when
 * IsChanged is set, then publishes the name to ServidorImpresion.ExternalPrinter, and ignores any
 * exception.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Model;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Recursos;
using System.ComponentModel;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para PanelImpresoraInformes.xaml
    /// </summary>
    public partial class PanelImpresoraExterna : UserControl, INotifyPropertyChanged
    {
        #region Miembros

        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region Propiedades

        private ExternalPrinterConfiguration Configuration { get; set; }

        #endregion

        #region Constructores
        public PanelImpresoraExterna()
        {
            InitializeComponent();

            Configuration = new ExternalPrinterConfiguration();
            try
            {
                Configuration.Load();
            }
            catch
            {
            }
            finally
            {
                // Runs in finally, so the controls are filled even when Load throws, showing the
                // configuration object's unloaded values.
                AsignarValoresConfiguracion();
            }
            tbImpresoraInformes.Text = Strings.Get("sImpresoraExterna");
            chkUsarImpresoraImpresionInformes.Content = Strings.Get("sUsarImpresoraExternaImpresionInformes");
        }
        #endregion

        #region Metodos
        #region Internos
        private void chkUsarImpresoraImpresionInformes_Click(object sender, RoutedEventArgs e)
        {
            // The click writes straight into the configuration; nothing is stored until
            // SaveChanges.
            Configuration.IsReportPrinter = (sender as CheckBox).IsChecked.Value;
        }

        private void AsignarValoresConfiguracion()
        {
            chkUsarImpresoraImpresionInformes.IsChecked = Configuration.IsReportPrinter;
            lookUpReportPrinter.Caption = Configuration.PrinterName;
        }

        public void SetPrinterName(string printerName)
        {
            Configuration.PrinterName = printerName;
            AsignarValoresConfiguracion();
        }
        #endregion

        public void SaveChanges()
        {
            try
            {
                if (Configuration.IsChanged)
                {
                    Configuration.Save();
                    // The print server receives the new name only after Save returns. If Save
                    // throws, the catch skips this line and the server keeps its previous printer.
                    ServidorImpresion.ExternalPrinter = Configuration.PrinterName;
                }
            }
            catch
            {
            }
        }

        private void SendPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
