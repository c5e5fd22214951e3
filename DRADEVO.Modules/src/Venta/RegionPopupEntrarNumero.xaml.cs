/*
 * Popup for typing a number of copies. Making it visible clears the text box, schedules focus and
 * shows the panel. Either the OK button or a keyboard exit from the box reads the number and caps
 * it at 9999. It then hands the number to the sale controller taken from DataContext, if one is
 * present, and raises OnNumeroSeleccionado followed by OnClosed. If the panel closes by itself,
 * only OnClosed is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    public partial class RegionPopupEntrarNumero : UserControl, IRegionPopupEntrarNumero
    {
        #region Atributos

        private bool isRegionVisible;

        #endregion

        #region Construtores, inicializacion

        public RegionPopupEntrarNumero()
        {
            InitializeComponent();

            tbTitulo.Text = Strings.Get("sNumeroCopias");
            tboxNumero.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tboxNumero_OnExitPorTeclado);
            btOk.Click += new RoutedEventHandler(btOk_Click);
            Panel.OnPanelClosed += new EventHandler((sender, e) => { SendClosed(); });
        }

        #endregion

        #region IRegionPopupEntrarNumero

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                // Setting the same value again does nothing, so setting true while visible does
                // not clear the text already typed.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;

                    if (isRegionVisible)
                    {
                        tboxNumero.UnMaskedText = "";                        
                        FocusTextBox();
                        Panel.Show();
                    }
                    else
                        Panel.Hide();
                }
            }
        }

        private void tboxNumero_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            SetValue();           
        }

        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            SetValue();
        }

        private void SetValue()
        {
            int numeroCopias = GetValue();
            // For example, 12345 becomes 9999. Empty or unreadable input arrives here as 0 and is
            // passed on as 0.
            if (numeroCopias > 9999) //si el valor es superior a 9999, el valor es el máximo 9999
                numeroCopias = 9999;

            // When DataContext is not an IControllerVenta, the controller is skipped, but
            // OnNumeroSeleccionado and OnClosed are still raised.
            if (Controller != null)
                Controller.ModelVenta.NumeroCopiasEnvasadoSeleccionado(numeroCopias);

            SendNumero(numeroCopias);
            SendClosed();
        }

        public bool PosicionFlechaArriba
        {
            get { return Panel.PosicionFlecha == PosicionFlecha.Arriba; }
            set
            {
                if (value)
                {
                    Panel.PosicionFlecha = PosicionFlecha.Arriba;
                    canvasPanel.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    Panel.PosicionFlecha = PosicionFlecha.Derecha;
                    // With the arrow on the right, the canvas moves 20 to the right and 10 up.
                    // Choosing the top arrow resets the margin to zero.
                    canvasPanel.Margin = new Thickness(20, -10, 0, 0);
                }
            }
        }

        private IControllerVenta Controller
        {
            get { return DataContext as IControllerVenta; }
        }

        public event EventHandler OnClosed;

        private void SendClosed()
        {
            // The text is cleared on every close, including a close started by the panel itself.
            tboxNumero.UnMaskedText = ""; //para limpiar

            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        public event IndexSelectedEventHandler OnNumeroSeleccionado;

        private void SendNumero(int numero)
        {
            if (OnNumeroSeleccionado != null)
                OnNumeroSeleccionado(this, new IndexSelectedEventArgs(numero));
        }

        #endregion

        private int GetValue()
        {
            try
            {
                // Emptiness is checked on the unmasked text, while the conversion reads Text. Any
                // conversion failure, such as a value too large for an int, is caught and gives 0.
                if (!string.IsNullOrEmpty(tboxNumero.UnMaskedText))
                    return Convert.ToInt32(tboxNumero.Text);
                else
                    return 0;
            }
            catch
            {
                return 0;
            }            
        }

        private void FocusTextBox()
        {
            // Focus is queued at SystemIdle priority so it runs after the panel has been shown.
            // All text is then selected, so typing replaces it.
            Dispatcher.BeginInvoke(
               System.Windows.Threading.DispatcherPriority.SystemIdle,
               new System.Threading.ThreadStart(
                   delegate()
                   {
                       Keyboard.Focus(tboxNumero);
                       tboxNumero.SelectionStart = 0;
                       tboxNumero.SelectionLength = tboxNumero.Text.Length;
                   }));
        }
    }
}
