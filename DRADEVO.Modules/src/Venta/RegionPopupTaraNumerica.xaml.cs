/*
 * Popup where the user types a numeric tare for the scale. Setting IsRegionVisible to true clears
 * the box, focuses it and opens the panel. Confirming with the OK button or through the text box's
 * keyboard exit event sends the value to the sale controller's scale model. Only an accepted
 * nonzero tare closes the popup, through SendClosed, which also runs when the panel closes itself.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    public partial class RegionPopupTaraNumerica : UserControl, IRegionPopupTaraNumerica
    {
        private bool isRegionVisible;
        public event EventHandler OnClosed;

        public RegionPopupTaraNumerica()
        {
            InitializeComponent();
            tbIntroduzcaTara.Text = Recursos.Strings.Get("sIntroduzcaUnaTara");
            tboxTare.OnExitPorTeclado += tboxTare_OnExitPorTeclado;

            btOk.Click += btOk_Click;
            Panel.OnPanelClosed += delegate { SendClosed(); };
        }

        /// <summary>
        /// Muestra la Region, limpia el TB, Invalida al control de TET
        /// </summary>
        public bool IsRegionVisible
        {
            get
            {
                return isRegionVisible;
            }

            set
            {
                // Acts only on a real change, so setting the same value twice does not clear the
                // box again.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                    {
                        tboxTare.UnMaskedText = "";
                        FocusTextBox();
                        Panel.Show();
                    }
                    else
                    {
                        Panel.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Obtiene el texto del TB y lo convierte en Integer
        /// </summary>
        private int GetValue()
        {
            // Empty input, or text that Convert.ToInt32 rejects, both give 0, which SetNumericTare
            // treats as no tare; "250" gives 250.
            try
            {
                if (!string.IsNullOrEmpty(tboxTare.UnMaskedText))
                {
                    return Convert.ToInt32(tboxTare.Text);
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Resolved from DataContext on each access; because it uses as, a context of another type
        /// gives null.
        /// </summary>
        private IControllerVenta Controller
        {
            get { return DataContext as IControllerVenta; }
        }

        private void SetNumericTare(bool isfixed)
        {
            int tare = GetValue();
            // A zero tare is never sent and the box simply regains focus; a rejected tare also
            // keeps the popup open for another try.
            if (tare != 0)
            {
                bool isOk = Controller.ModelVenta.ModelScale.SetNumericTare(tare);
                if (isOk) SendClosed();
                else FocusTextBox();
            }
            else FocusTextBox();
        }

        private void tboxTare_OnExitPorTeclado(object sender, Controls.TeclaPulsadaEventArgs e)
        {
            SetNumericTare(true);
        }

        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            SetNumericTare(true);
        }

        private void FocusTextBox()
        {
            // Deferred to SystemIdle so focus and selection apply after pending layout and input
            // work; selecting the whole text means typing replaces it.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(() =>
            {
                Keyboard.Focus(tboxTare);
                tboxTare.SelectionStart = 0;
                tboxTare.SelectionLength = tboxTare.Text.Length;
            }));
        }

        public bool PosicionFlechaArriba
        {
            get { return Panel.PosicionFlecha == Controls.PosicionFlecha.Superior; }
            set
            {
                // With the arrow on top the canvas has no margin; with the arrow at the bottom it
                // shifts 20 right and 10 up.
                if (value)
                {
                    Panel.PosicionFlecha = Controls.PosicionFlecha.Superior;
                    canvasPanel.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    Panel.PosicionFlecha = Controls.PosicionFlecha.Inferior;
                    canvasPanel.Margin = new Thickness(20, -10, 0, 0);
                }
            }
        }

        private void SendClosed()
        {
            // Clears the text before notifying, so the box is empty the next time the popup opens.
            tboxTare.UnMaskedText = "";
            if (OnClosed != null)
            {
                OnClosed(this, new System.EventArgs());
            }
        }
    }
}
