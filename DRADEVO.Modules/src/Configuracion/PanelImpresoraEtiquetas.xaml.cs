/*
 * Configuration panel for an ApmPrinter label printer bound as DataContext. It localizes its
 * labels, and its click, focus and numeric-input handlers compare the user's entries with the
 * printer's stored PrinterData, setting IsModified when they differ. IsModified is only ever set
 * to true here, and each set raises PropertyChanged so an owner can react to pending changes. The
 * reset button sends a reset request straight to the printer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base.Dispositivos;
using System.ComponentModel;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelImpresoraEtiquetas : UserControl, INotifyPropertyChanged 
    {
        #region declaraciones
        private bool isModified;

        #region Eventos
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion Eventos
        #endregion declaraciones

        #region Constructora
        public PanelImpresoraEtiquetas()
        {
            #region Inicializar componentes
            InitializeComponent();
            #endregion

            #region Asignar traducciones
            this.tbImpresoraEtiquetas.Text = DRADEVO.Recursos.Strings.Get("sImpresoraEtiquetas");
            this.txtStatus.Text = DRADEVO.Recursos.Strings.Get("sEstado");
            // The unit suffixes are appended unlocalized: label length is in mm, and the gap is in
            // dot lines.
            this.tbLabelLen.Text = DRADEVO.Recursos.Strings.Get("sLongitudEtiqueta") + " (mm)";
            this.tbGapLen.Text = DRADEVO.Recursos.Strings.Get("sEspacioEntreEtiqueta") + " (dot lines)";
            this.tbOnLine.Text = DRADEVO.Recursos.Strings.Get("sConectada");
            this.tbHeadTemperature.Text = DRADEVO.Recursos.Strings.Get("sTemperaturaCabezal");
            this.tbEndOfPaper.Text = DRADEVO.Recursos.Strings.Get("sFinPapel");
            this.tbPowerSupply.Text = DRADEVO.Recursos.Strings.Get("sFuenteAlimentacion");
            this.tbPrinterInUse.Text = DRADEVO.Recursos.Strings.Get("sImpresoraEnUso");
            this.tbConfiguracion.Text = DRADEVO.Recursos.Strings.Get("sConfiguracion");
            this.tbContraste.Text = DRADEVO.Recursos.Strings.Get("sContraste");
            this.tbDistanciaCabezal.Text = DRADEVO.Recursos.Strings.Get("sDistanciaCabezal");
            this.chkRewinder.Content = DRADEVO.Recursos.Strings.Get("sRebobinador");
            this.tbVelocidad.Text = DRADEVO.Recursos.Strings.Get("sVelocidad");
            this.chkSlow.Content = DRADEVO.Recursos.Strings.Get("sLento");
            this.chkNormal.Content = DRADEVO.Recursos.Strings.Get("sNormal");
            this.chkFast.Content = DRADEVO.Recursos.Strings.Get("sRapido");
            this.tbPapel.Text = DRADEVO.Recursos.Strings.Get("sPapel");
            this.chkContinuous.Content = DRADEVO.Recursos.Strings.Get("sContinuo");
            this.chkLabel.Content = DRADEVO.Recursos.Strings.Get("sEtiqueta");
            this.tbOffLine.Text = DRADEVO.Recursos.Strings.Get("sDesconectada");
            this.btResetEtiquetas.Content = DRADEVO.Recursos.Strings.Get("sResetear");
            this.tbPapelDefecto.Text = DRADEVO.Recursos.Strings.Get("sPapelDefecto");
            this.chkContinuousDefecto.Content = DRADEVO.Recursos.Strings.Get("sContinuo");
            this.chkLabelDefecto.Content = DRADEVO.Recursos.Strings.Get("sEtiqueta");
            #endregion
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// The setter always raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return this.isModified;
            }
            set
            {
                this.isModified = value;
                SendPropertyChanged("IsModified");
            }
        }
        public ApmPrinter PrinterEtiquetas
        {
            get
            {
                // A cast of DataContext, so it is null while the panel is unbound.
                return (ApmPrinter)this.DataContext;
            }
        }
        #endregion

        #region Eventos WindForms
        private void CheckSpeed_Click(object sender, RoutedEventArgs e)
        {
            if (this.PrinterEtiquetas == null)
                return;

            // Speed is encoded as -1 slow, 0 normal, 1 fast; with no box checked it stays 0, the
            // same as normal. For example, checking fast with a stored 0 gives 1 != 0, which sets
            // IsModified.
            int velocidad = 0;

            if (this.chkSlow.IsChecked == true) velocidad = -1;
            else if (this.chkNormal.IsChecked == true) velocidad = 0;
            else if (this.chkFast.IsChecked == true) velocidad = 1;

            // Only a difference sets the flag; returning to the stored value doesn't clear it.
            if (velocidad != this.PrinterEtiquetas.PrinterData.Velocidad)
                this.IsModified = true;
        }

        private void chkRewinder_Click(object sender, RoutedEventArgs e)
        {
            // Any rewinder toggle counts as a change, with no comparison against stored data.
            this.IsModified = true;
        }

        /// <summary>
        /// Compares the lookup's Content with the stored head distance when focus leaves it; like
        /// the speed handler, it skips the comparison while no printer is bound.
        /// </summary>
        private void txtHeadDistance_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            int distanciaCabezal = 0;
            try
            {
                // Content that fails to convert has its exception swallowed and stays 0, so it is
                // compared as a distance of 0.
                distanciaCabezal = Convert.ToInt32(lookUpDistanciaCabezal.Content);
            }
            catch (Exception)
            {            }

            if (this.PrinterEtiquetas != null && distanciaCabezal != this.PrinterEtiquetas.PrinterData.DistanciaCabezal)
                this.IsModified = true;
        }

        private void CheckPapel_Click(object sender, RoutedEventArgs e)
        {
            // Each box is compared with IsContinuosPaper in turn; a null IsChecked never equals
            // the bool, so it always sets the flag. For example, with stored true, continuous
            // checked and label unchecked, the first test matches and the second sets the flag.
            if (this.chkContinuous.IsChecked != this.PrinterEtiquetas.PrinterData.IsContinuosPaper)
            {
                this.IsModified = true;
            }
            else if (this.chkLabel.IsChecked != this.PrinterEtiquetas.PrinterData.IsContinuosPaper)
            {
                this.IsModified = true;
            }
        }

        private void CheckPapelDefecto_Click(object sender, RoutedEventArgs e)
        {
            // Any default-paper toggle counts as a change, with no comparison.
            this.IsModified = true;
        }

        private void BalloonEntradaNumericaDistanciaCabezal_NumeroSeleccionado(object sender, DRADEVO.Controls.NumeroSeleccionadoEventArgs e)
        {
            // Mostramos en el lookup el valor
            lookUpDistanciaCabezal.Caption = e.Value.ToString();
            // The caption is updated before the comparison, so the display shows the entered
            // number even while no printer is bound.
            if (this.PrinterEtiquetas != null && (int)e.Value != this.PrinterEtiquetas.PrinterData.DistanciaCabezal)
                this.IsModified = true;
        }

        private void lookUpDistanciaCabezal_Click(object sender, EventArgs e)
        {
            // The chosen number comes back through
            // BalloonEntradaNumericaDistanciaCabezal_NumeroSeleccionado.
            this.BalloonEntradaNumericaDistanciaCabezal.ShowInput();
        }

        private void btResetEtiquetas_Click(object sender, RoutedEventArgs e)
        {
            if (this.PrinterEtiquetas == null)
                return;

            // The reset goes straight to the device and leaves IsModified untouched.
            this.PrinterEtiquetas.SendResetRequest();
        }
        #endregion

        #region Eventos PropertyChanged
        public void SendPropertyChanged(string pName)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if the last subscriber detaches in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(pName));
            }
        }
        #endregion
    }
}
