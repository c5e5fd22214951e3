/*
 * Settings panel for the ticket printer, bound through DataContext to an ApmPrinter whose status
 * and configuration the XAML displays. It labels its controls with localized strings and does not
 * write settings back to the printer itself; instead it tracks whether the chosen speed differs
 * from the printer's stored value and exposes that as IsModified, raising PropertyChanged so a
 * container can react. The reset button forwards directly to the printer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelImpresoraTiquets : UserControl, INotifyPropertyChanged
    {
        private bool isModified;

        public PanelImpresoraTiquets()
        {
            InitializeComponent();
            tbImpresoraTiquets.Text = Strings.Get("sImpresoraTiquets");
            tbStatus.Text = Strings.Get("sEstado");
            tbConfiguracion.Text = Strings.Get("sConfiguracion");
            tbOnLine.Text = Strings.Get("sConectada");
            tbEndOfPaper.Text = Strings.Get("sFinPapel");
            tbPowerSupply.Text = Strings.Get("sFuenteAlimentacion");
            tbPrinterInUse.Text = Strings.Get("sImpresoraEnUso");
            tbVelocidad.Text = Strings.Get("sVelocidad");
            tbContraste.Text = Strings.Get("sContraste");
            chkSlow.Content = Strings.Get("sLento");
            chkNormal.Content = Strings.Get("sNormal");
            chkFast.Content = Strings.Get("sRapido");
            tbOffLine.Text = Strings.Get("sDesconectada");
            btResetTiquets.Content = Strings.Get("sResetear");
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return isModified;
            }
            set
            {
                isModified = value;
                SendPropertyChanged("IsModified");
            }
        }

        /// <summary>
        /// A null DataContext yields null, which both click handlers check for; a DataContext of
        /// another type makes the cast throw.
        /// </summary>
        public ApmPrinter PrinterTiquets { get { return (ApmPrinter)DataContext; } }

        /// <summary>
        /// Maps the checked option to a speed of -1 (slow), 0 (normal) or 1 (fast); with nothing
        /// checked it defaults to 0.
        /// </summary>
        private void CheckSpeed_Click(object sender, RoutedEventArgs e)
        {
            if (PrinterTiquets == null) {
                return;
            }
            int speed = 0;
            if (chkSlow.IsChecked == true) {
                speed = -1;
            } else if (chkNormal.IsChecked == true) {
                speed = 0;
            } else if (chkFast.IsChecked == true) {
                speed = 1;
            }
            // Only sets the flag, never clears it: choosing fast over a stored 0 marks the panel
            // modified, and going back to normal leaves it marked.
            if (speed != PrinterTiquets.PrinterData.Velocidad) {
                IsModified = true;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void SendPropertyChanged(string pName)
        {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(pName));
            }
        }

        /// <summary>
        /// The reset request is sent immediately and does not touch IsModified.
        /// </summary>
        private void btResetTiquets_Click(object sender, RoutedEventArgs e)
        {
            if (PrinterTiquets == null) {
                return;
            }
            PrinterTiquets.SendResetRequest();
        }
        
    }

}
