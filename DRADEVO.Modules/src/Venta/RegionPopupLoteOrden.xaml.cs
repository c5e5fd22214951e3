/*
 * Popup for entering a lot and its order number during a sale. Showing it through IsRegionVisible
 * fills both boxes from the sale's lot model and focuses the lot box. Leaving the lot box asks the
 * model to fix the lot and shows the order it returns. Leaving the order box by keyboard stores an
 * order the user changed. Accept, remove, keyboard exit and closing the panel all clear the boxes
 * and then raise OnClosed. The OnEdicionLote events let the host react when lot editing starts and
 * ends.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Model;
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    public partial class RegionPopupLoteOrden : UserControl, IRegionPopupLoteOrden
    {
        /// <summary>
        /// Backing value for IsRegionVisible; it also gates the lost-focus and keyboard-exit
        /// handlers, so edits do not reach the model while the popup is hidden.
        /// </summary>
        private bool isRegionVisible;
        /// <summary>
        /// Order last returned by the model for the typed lot, or 0 when the lot was empty;
        /// GuardarOrden sends an order to the model only when it differs from this value.
        /// </summary>
        private int ordenCalculado; 

    	// Events
    	public event EventHandler OnClosed;
        public event EventHandler OnEdicionLoteIniciada;
        public event EventHandler OnEdicionLoteFinalizada;

        public RegionPopupLoteOrden()
        {
            InitializeComponent();

            btAceptar.Click += new RoutedEventHandler(btAceptar_Click);
            btQuitar.Click += new RoutedEventHandler(btQuitar_Click);
            tboxLote.LostFocus += new RoutedEventHandler(tboxLote_LostFocus);
            tboxOrden.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tboxOrden_OnExitPorTeclado);

            // Closing the panel by its own means goes through the same cleanup and close
            // notification as the buttons.
            Panel.OnPanelClosed += (sender, e) =>
            {
                FinalizarEdicion();
                SendClosed();
            };

            tbLote.Text = Strings.Get("sLote");
            tbOrden.Text = Strings.Get("sOrden");
            btAceptar.Content = Strings.Get("sAceptar");
            btQuitar.Content = Strings.Get("sQuitar");
        }

        private IControllerVenta Controller
        {
            // Gives null when the DataContext is missing or of another type.
            get { return DataContext as IControllerVenta; }
        }

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                // Setting the same value again does nothing, so the boxes are refilled only when
                // the popup changes from hidden to shown.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;

                    if (isRegionVisible)
                    {
                        // A stored lot is shown with its order; with no controller or an empty lot
                        // both boxes start blank.
                        if (Controller != null && !string.IsNullOrEmpty(Controller.ModelVenta.ModelLote.Lote))
                        {
                            tboxLote.UnMaskedText = Controller.ModelVenta.ModelLote.Lote;
                            tboxOrden.UnMaskedText = Controller.ModelVenta.ModelLote.Orden.ToString();
                        }
                        else
                        {
                            tboxLote.UnMaskedText = "";
                            tboxOrden.UnMaskedText = "";
                        }

                        // Focus is queued on the dispatcher, so it takes effect after Show has
                        // run.
                        FocusTextBox(tboxLote);
                        Panel.Show();
                    }
                    else
                    {
                        Panel.Hide();
                    }
                }

            }
        }

        public bool PosicionFlechaArriba
        {
            get { return Panel.PosicionFlecha == PosicionFlecha.Arriba; }
            set 
            {
                // With the arrow on top the canvas has no margin; otherwise it gets a left margin
                // of 20 and a top margin of -10.
                if (value)
                {
                    Panel.PosicionFlecha = PosicionFlecha.Arriba;
                    // poner un margin left y top de 0px para ajustar
                    canvasPanel.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    Panel.PosicionFlecha = PosicionFlecha.Repos;
                    canvasPanel.Margin = new Thickness(20, -10, 0, 0);
                }
            }
        }

        /// <summary>
        /// Removes the lot from the model without reading the boxes, then clears the boxes and
        /// closes.
        /// </summary>
        private void btQuitar_Click(object sender, RoutedEventArgs e)
        {
            Controller.ModelVenta.ModelLote.QuitarLote();
            FinalizarEdicion();
            SendClosed();
        }

        private void btTeclado_Click(object sender, RoutedEventArgs e)
        {
            FocusTextBox(tboxLote);
            SendOnEdicionLoteIniciada();
        }

        /// <summary>
        /// Leaving the lot box is where the order gets calculated; the end of lot editing is
        /// signalled even when the popup is hidden.
        /// </summary>
        private void tboxLote_LostFocus(object sender, RoutedEventArgs e)
        {
            if (isRegionVisible)
                CalcularOrden();
            SendOnEdicionLoteFinalizada();
        }

        /// <summary>
        /// Example: typing a lot and leaving the box calls FijarLote with the current online state.
        /// It reads back Orden, say 7, shows 7 in the order box and keeps 7 in ordenCalculado. An
        /// empty lot removes the lot from the model and leaves ordenCalculado at 0.
        /// </summary>
        private void CalcularOrden()
        {
            ordenCalculado = 0;
            string lote = tboxLote.UnMaskedText;
            if (!string.IsNullOrEmpty(lote))
            {
                Controller.ModelVenta.ModelLote.FijarLote(lote, ControlConexion.Instance.IsOnLine);
                ordenCalculado = Controller.ModelVenta.ModelLote.Orden;
                tboxOrden.UnMaskedText = ordenCalculado.ToString();
            }
            else
            {
                Controller.ModelVenta.ModelLote.QuitarLote();
            }
        }

        /// <summary>
        /// Keyboard exit from the order box is where a hand-typed order is committed, after which
        /// the popup closes.
        /// </summary>
        private void tboxOrden_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (isRegionVisible)
                GuardarOrden();
            FinalizarEdicion();
            SendClosed();
        }

        /// <summary>
        /// With lot "A" and computed order 7, typing 9 calls FijarOrden(9, ...) and leaving 7 makes
        /// no call. With no lot, both boxes are cleared instead and nothing reaches the model.
        /// </summary>
        private void GuardarOrden()
        {
            string lote = tboxLote.UnMaskedText;
            int orden = GetOrdenFromTextBox();
            if (string.IsNullOrEmpty(lote))
            {
                // si no hay lote, ponemos orden vacío
                tboxOrden.UnMaskedText = "";
                tboxLote.UnMaskedText = "";
            }
            else
            {
                if (orden != ordenCalculado)
                    Controller.ModelVenta.ModelLote.FijarOrden(orden, ControlConexion.Instance.IsOnLine);
            }
        }

        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            // Only the focused box is committed: the lot box recalculates the order and the order
            // box stores it. With neither focused, nothing is committed before closing.
            if (tboxLote.IsFocused)
                CalcularOrden();
            else if (tboxOrden.IsFocused)
                GuardarOrden();
            FinalizarEdicion();
            SendClosed();
        }

        /// <summary>
        /// Blank or unparsable text gives 0 and every exception is caught, so a typed 0 and an
        /// empty box give the same value.
        /// </summary>
        private int GetOrdenFromTextBox()
        {
            try
            {
                if (!string.IsNullOrEmpty(tboxOrden.UnMaskedText))
                    return Convert.ToInt32(tboxOrden.Text);
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
        }

        private void FocusTextBox(TextBoxExtended textBox)
        {
            // SystemIdle priority delays focusing until pending dispatcher work is done; the whole
            // text is then selected so typing replaces it.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(() =>
            {
                Keyboard.Focus(textBox);
                textBox.SelectionStart = 0;
                textBox.SelectionLength = textBox.Text.Length;
            }));
        }

        private void FinalizarEdicion()
        {
            // si perdemos el foco porque lo tiene otra región (teclado) no mandamos notificar de región finalizada
            tboxLote.UnMaskedText = "";
            tboxOrden.UnMaskedText = "";

            // OnEdicionLoteFinalizada is raised here only when the lot box still holds keyboard
            // focus.
            if (object.ReferenceEquals(tboxLote, Keyboard.FocusedElement))
                SendOnEdicionLoteFinalizada();
        }

        /// <summary>
        /// In every closing path OnClosed comes after FinalizarEdicion, so subscribers find the
        /// boxes already cleared.
        /// </summary>
        private void SendClosed()
        {
            if (OnClosed != null) OnClosed(this, new EventArgs());
        }

        private void SendOnEdicionLoteIniciada()
        {
            if (OnEdicionLoteIniciada != null) OnEdicionLoteIniciada(this, new EventArgs());
        }

        private void SendOnEdicionLoteFinalizada()
        {
            if (OnEdicionLoteFinalizada != null) OnEdicionLoteFinalizada(this, new EventArgs());
        }
    }
}
