/*
 * Runs an inventory count screen: it loads a stock line by item, then records a unit count or a
 * stable scale weight against it, either added to the existing stock or replacing it. Inicializar
 * must be called first: it builds the scale display, creates and starts the model, sets up the
 * toolbar and hooks up the shared keyboard control. Items reach the model in three ways: text from
 * the keyboard control, the PLU/code popup, or the full article search, which swaps the entry area
 * out. A one-second timer moves focus out of the units box after a few idle seconds. Closing from
 * the title bar unhooks everything and disposes it in reverse, then raises OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Utils;
using DRADEVO.Entities;
using DRADEVO.Modules.Venta;
using EPELSA;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for RegionInventario.xaml
    /// </summary>
    public partial class RegionInventario : UserControl, IRegionInventario
    {
        #region Private members

        /// <summary>
        /// Backing field for the lazily created article search region; it is set back to null when
        /// the screen closes.
        /// </summary>
        private IRegionBusquedaArticulo regionBusquedaArticulo;
        /// <summary>
        /// Time, in DateTime ticks, of the last edit in the units box; 0 means no edit is waiting
        /// for the idle timeout.
        /// </summary>
        private Int64 ticksEdicionUnidades;
        /// <summary>
        /// Fires once a second while the units box has focus, to check whether editing has been
        /// idle long enough to leave the box.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;

        #endregion

        #region Public properties

        /// <summary>
        /// Datos asociados a este control
        /// </summary>
        public IModelEdicionInventario Model { get; set; }

        /// <summary>
        /// Controlador del display
        /// </summary>
        private ControllerDisplay ControllerDisplay{ get; set; }

        /// <summary>
        /// Region para la búsqueda de artículos
        /// </summary>
        private IRegionBusquedaArticulo RegionBusquedaArticulo
        {
            get
            {
                // Built on first use. Article creation is turned off because this screen only
                // counts items that already exist.
                if (this.regionBusquedaArticulo == null)
                {
                    this.regionBusquedaArticulo = new RegionBusquedaArticulo();
                    this.regionBusquedaArticulo.CanCreateArticulo = false;
                }
                return this.regionBusquedaArticulo;
            }
        }

        /// <summary>
        /// Indica si podemos establecer el foco y ejecutar pulsaciones por teclado
        /// </summary>
        private IControlTeclado ControlTeclado
        {
            get
            {
                // Fetched from the container on every access, so every use refers to whatever
                // instance is registered at that moment.
                return Container.Instance.Get<IControlTeclado>();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor de RegionInventario
        /// </summary>
        public RegionInventario()
        {
            this.InitializeComponent();

            // Only the numeric part of the on-screen keyboard is shown, since this screen only
            // takes counts, weights, tares and PLU digits.
            this.teclado.IsTecladoAlfanumericoVisible = false;
            this.teclado.OnTeclaPulsada += new EventHandler<TeclaPulsadaEventArgs>(teclado_OnTeclaPulsada);
            this.BarraTitulo.MouseUp += new MouseButtonEventHandler(BarraTitulo_MouseUp);
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            this.tBoxUnidades.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tBoxUnidades_OnExitPorTeclado);
            this.tBoxUnidades.GotFocus += new RoutedEventHandler(tBoxUnidades_GotFocus);
            this.tBoxUnidades.LostFocus += new RoutedEventHandler(tBoxUnidades_LostFocus);
            this.tBoxUnidades.TextChanged += new TextChangedEventHandler(tBoxUnidades_TextChanged);

            this.regionPopupBusquedaPLU.OnArticuloSeleccionado += new EventHandler<ArticuloSeleccionadoEventArgs>(regionPopupBusquedaPLU_OnArticuloSeleccionado);
            this.regionPopupBusquedaPLU.OnClosed += new EventHandler(regionPopupBusquedaPLU_OnClosed);

            timer = new System.Windows.Threading.DispatcherTimer();
            // One-second period; timer_Tick compares against a three-second idle limit, so focus
            // leaves the box between about 4 and 5 seconds after the last edit.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);

            // Forces the DataContext back to the model whenever something else changes it. Setting
            // the same value again raises no further change, so this does not loop.
            this.DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                this.DataContext = this.Model;
            };

            BarraTitulo.Titulo = Recursos.Strings.Get("sInventario");
            this.tbIntroduzcaTara.Text = Recursos.Strings.Get("sIntroduzcaUnaTara");
            this.tbUnidades.Text = Recursos.Strings.Get("sUnidades");
            this.btAcumularUnidades.Content = Recursos.Strings.Get("sAcumular");
            this.btFijarUnidades.Content = Recursos.Strings.Get("sFijar");
        }

        #endregion

        #region IRegionInventario Members

        public void Inicializar()
        {
            // The display is created and placed before the model exists, so its click handler can
            // run before Model is set; Display_DisplayClick does not use the model.
            IDisplay display = this.GetDisplay();
            this.ControllerDisplay = new ControllerDisplay(CanvasRoot, display);
            this.ControllerDisplay.Display.DisplayClick += new EventHandler<DisplayClickEventArgs>(Display_DisplayClick);
            // Same position that FinalizarBusquedaArticulo uses when it brings the display back.
            this.ControllerDisplay.Show(new Point(10, 622));
            this.ControllerDisplay.FadeOut();

            this.Model = new ModelEdicionInventario();
            // Subscribed before Model.Inicializar so that stable-weight events raised during
            // initialisation are not lost.
            this.Model.OnPesoEstableChanged += new EventHandler<PesoEstableChangedEventArgs>(Model_OnPesoEstableChanged);
            this.Model.Inicializar();

            // Stocks may still be null after initialisation, so the current-item handler is only
            // attached when a list exists; BarraTitulo_OnClose applies the same check when
            // detaching.
            if (this.Model.Stocks != null)
            {
                this.Model.Stocks.CurrentChanged += new EventHandler(Stocks_CurrentChanged);
            }
            this.DataContext = this.Model;
            this.toolBarDisplay.RefreshPermisos();
            // Price, minus-one and fixed-PLU commands do not apply to counting. The price button
            // can switch to units but not to price, and it starts in PLU mode, so typed digits
            // open the PLU search first.
            this.toolBarDisplay.SetEnabledComando(Comandos.Perifericos.Precio, false);
            this.toolBarDisplay.SetEnabledComando(Comandos.Perifericos.MenosUnoTimes, false);
            this.toolBarDisplay.SetEnabledComando(Comandos.Perifericos.FijarPLU, false);

            this.toolBarDisplay.SetEstadoBotonPrecioDisponibles(ComandosMenuTecladoBalanza.EstadoBotonPrecio.Unidades, true);
            this.toolBarDisplay.SetEstadoBotonPrecioDisponibles(ComandosMenuTecladoBalanza.EstadoBotonPrecio.Precio, false);
            this.toolBarDisplay.SetEstadoBotonPrecio(ComandosMenuTecladoBalanza.EstadoBotonPrecio.PLU);

            this.toolBarDisplay.ComandoSelected += new ComandoSelectedEventHandler(toolBarVenta_ComandoSelected);

            // From here on, text from the keyboard control is treated as an item key and loaded
            // through ControlTeclado_OnTextReceived; ShowBusquedaArticulo detaches this handler
            // and FinalizarBusquedaArticulo attaches it again.
            this.ControlTeclado.OnTextReceived += new TextInputEventHandler(ControlTeclado_OnTextReceived);
            this.ControlTeclado.IsActive = true;

            this.HideBalloons();
        }

        /// <summary>
        /// Builds the display and works out its number of decimals. Without a working scale it uses
        /// the default currency's decimals; with a scale it uses the scale's configured decimal
        /// point. Any failure, or a null currency, falls back to 2. Errors while setting capacity
        /// and currency are swallowed, so a display is returned even if they fail.
        /// </summary>
        private IDisplay GetDisplay()
        {
            IDisplay display = new Display();
            display.Scale = Container.Instance.Get<IScale>();
            int decimales = 0;
            if (!display.Scale.IsEnabled)
            {
                try
                {
                    DRADEVO.Entities.Moneda moneda = new ModelMoneda().GetMonedaDefecto();
                    decimales = moneda != null ? moneda.Decimales : 2;
                }
                catch
                {
                    decimales = 2;
                }
            }
            else
            {
                try
                {
                    // The scale display is cleared and its configuration reloaded before
                    // DecimalPoint is read, so the value matches the scale's current settings.
                    display.Scale.ClearDisplay();
                    display.Scale.LoadConfiguration();
                    decimales = display.Scale.Configuration.DecimalPoint;
                }
                catch
                {
                    decimales = 2;
                }
            }
            try
            {
                Configuration configuration = Container.Instance.Get<EPELSA.Configuration>();
                display.SetCapacity(configuration.Capacity);
                display.SetCurrency(configuration.CurrencyInitials, decimales);
            }
            catch
            {
            }
            return display;
        }

        /// <summary>
        /// Tears down in roughly the reverse order of setup: search region, timer, display,
        /// keyboard control, model. Each step checks for null, so a second call, or a call before
        /// Inicializar, runs without failing, and OnClosed is raised either way.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.regionBusquedaArticulo != null)
            {
                this.regionBusquedaArticulo = null;
            }
            if (this.timer != null)
            {
                try
                {
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, so it matches the one added in the constructor.
                    this.timer.Tick -= new EventHandler(timer_Tick);
                    // Disabling the control stops further input from reaching handlers that use
                    // the timer, display or model, which are being released here.
                    this.IsEnabled = false;
                    this.timer.Stop();
                }
                catch
                {
                }
                finally
                {
                    // Cleared in finally, so the reference is dropped even if Stop throws.
                    this.timer = null;
                }
            }
            if (this.ControllerDisplay != null)
            {
                if (this.ControllerDisplay.Display != null)
                {
                    this.ControllerDisplay.Display.DisplayClick -= new EventHandler<DisplayClickEventArgs>(Display_DisplayClick);
                }
                this.ControllerDisplay.Dispose();
                this.ControllerDisplay = null;
            }
            if (this.ControlTeclado != null)
            {
                this.ControlTeclado.OnTextReceived -= new TextInputEventHandler(ControlTeclado_OnTextReceived);
                this.ControlTeclado.IsActive = false;
            }
            if (this.Model != null)
            {
                // Handlers are detached before Dispose so the disposed model cannot call back into
                // this view.
                this.Model.OnPesoEstableChanged -= new EventHandler<PesoEstableChangedEventArgs>(Model_OnPesoEstableChanged);
                if (this.Model.Stocks != null)
                {
                    this.Model.Stocks.CurrentChanged -= new EventHandler(Stocks_CurrentChanged);
                }
                this.Model.Dispose();
                this.Model = null;
            }
            this.SendOnClosed();
        }

        /// <summary>
        /// Evento que se produce cuando se pulsa el evento close
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;
        /// <summary>
        /// Raised at the end of BarraTitulo_OnClose, after all resources have been released.
        /// </summary>
        private void SendOnClosed()
        {
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        #endregion

        #region Private methods

        private void ControlTeclado_OnTextReceived(object sender, TextInputEventArgs e)
        {
            if (this.Model != null && !String.IsNullOrEmpty(e.Text))
            {
                // CargarStock is expected to make the loaded line the current item of Stocks; that
                // item, possibly null, is then shown in the ticket region.
                this.Model.CargarStock(e.Text);
                Stock stock = this.Model.Stocks.CurrentItem as Stock;
                this.regionTiquetInventario.ShowLineaStock(stock);
            }
        }

        /// <summary>
        /// Replaces the current stock with the typed quantity. Unlike AcumularUnidades, it does not
        /// check Stocks or CurrentItem here before calling the model.
        /// </summary>
        private void btFijarUnidades_Click(object sender, RoutedEventArgs e)
        {
            string sValue = this.tBoxUnidades.Text;
            if (String.IsNullOrEmpty(sValue)) return;

            // Both '.' and ',' are turned into the culture's decimal separator so that either key
            // works. For example, with separator "," the input "2.5" becomes "2,5" and parses to
            // 2.5. Text that still does not parse is ignored and left in the box.
            string separador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            sValue = sValue.Replace(".", separador);
            sValue = sValue.Replace(",", separador);
            decimal value = (decimal)0.0;
            if (decimal.TryParse(sValue, out value))
            {
                if (this.Model != null)
                {
                    this.Model.FijarStock(value);
                    // The box is cleared only after the model call succeeds, so a parse failure
                    // leaves the text in place for correction.
                    this.tBoxUnidades.UnMaskedText = "";
                }
            }
        }

        private void btAcumularUnidades_Click(object sender, RoutedEventArgs e)
        {
            this.AcumularUnidades();
        }

        /// <summary>
        /// Adds the typed quantity to the current stock. It is shared by the Acumular button and by
        /// leaving the units box from the keyboard. It does nothing without a current stock line or
        /// with an empty box, and parses the same way as btFijarUnidades_Click.
        /// </summary>
        private void AcumularUnidades()
        {
            if (this.Model == null) return;
            if (this.Model.Stocks == null) return;
            if (this.Model.Stocks.CurrentItem == null) return;

            string sValue = this.tBoxUnidades.Text;
            if (String.IsNullOrEmpty(sValue)) return;

            string separador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            sValue = sValue.Replace(".", separador);
            sValue = sValue.Replace(",", separador);
            decimal value = (decimal)0.0;
            if (decimal.TryParse(sValue, out value))
            {
                if (this.Model != null)
                {
                    this.Model.AcumularStock(value);
                    this.tBoxUnidades.UnMaskedText = "";
                }
            }
        }

        /// <summary>
        /// Items not sold by weight need a typed count, so focus jumps to the units box. For
        /// weighed items the value comes from Model_OnPesoEstableChanged instead.
        /// </summary>
        private void Stocks_CurrentChanged(object sender, EventArgs e)
        {
            Stock stock = this.Model.Stocks.CurrentItem as Stock;
            if (stock != null && !stock.IsPorPeso)
            {
                this.HideBalloons();
                HelperView.SetFocus(this.tBoxUnidades, true);
            }
        }

        private void Model_OnPesoEstableChanged(object sender, PesoEstableChangedEventArgs e)
        {
            // A stable weight from the scale is written into the units box as the quantity. Focus
            // is set again only if the box already has it, so a weighing never takes focus from
            // another field.
            this.tBoxUnidades.UnMaskedText = e.Peso.ToString();
            if (Keyboard.FocusedElement == this.tBoxUnidades)
            {
                HelperView.SetFocus(this.tBoxUnidades, true);
            }
        }

        /// <summary>
        /// Routes keys from the on-screen keyboard. Clear empties the units box only when neither
        /// the PLU popup nor the tare balloon is open. Plus jumps to the units box. Digits and
        /// decimal keys open the PLU/code popup or start a new entry in the units box, depending on
        /// the toolbar mode.
        /// </summary>
        private void teclado_OnTeclaPulsada(object sender, TeclaPulsadaEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Clear:
                    if (!this.regionPopupBusquedaPLU.IsRegionVisible && !this.balloonTaraNumerica.IsVisible)
                    {
                        this.tBoxUnidades.UnMaskedText = "";
                        HelperView.SetFocus(this.tBoxUnidades, false);
                    }
                    break;
                case Key.OemPlus:
                    this.HideBalloons();
                    if (Keyboard.FocusedElement != this.tBoxUnidades)
                    {
                        HelperView.SetFocus(this.tBoxUnidades, true);
                    }
                    break;
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                case Key.Decimal:
                case Key.Oem102:
                    // While the units box has focus, it handles the digit itself, so nothing is
                    // redirected.
                    if (this.tBoxUnidades == Keyboard.FocusedElement) break;

                    if (this.toolBarDisplay.IsPLUEnabled || this.toolBarDisplay.IsCodigoEnabled)
                    {
                        // The pressed digit becomes the first character of the PLU or code search.
                        // If the popup is already open, control falls through to the units check
                        // below.
                        if (!this.regionPopupBusquedaPLU.IsRegionVisible)
                        {
                            this.regionPopupBusquedaPLU.IsRegionVisible = true;
                            if (this.toolBarDisplay.IsPLUEnabled)
                            {
                                this.regionPopupBusquedaPLU.SetBusquedaPLU(e.TextoPulsado.ToString());
                            }
                            else
                            {
                                this.regionPopupBusquedaPLU.SetBusquedaCodigo(e.TextoPulsado.ToString());
                            }
                            break;
                        }
                    }
                    if (this.toolBarDisplay.IsUnidadesEnabled && this.tBoxUnidades != Keyboard.FocusedElement)
                    {
                        // Starts a fresh count. The box gets focus, its old value is cleared, and
                        // the key that was pressed becomes its first character.
                        this.tBoxUnidades.Focus();
                        this.tBoxUnidades.UnMaskedText = "";
                        this.tBoxUnidades.TratarTecla(e.Key, e.TextoPulsado);
                        // The caret is moved to the end at SystemIdle priority, so this runs after
                        // pending focus and text handling, which could otherwise reset the
                        // selection.
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new System.Threading.ThreadStart(delegate
                        {
                            this.tBoxUnidades.SelectionStart = this.tBoxUnidades.Text.Length;
                            this.tBoxUnidades.SelectionLength = 0;
                        }));
                    }
                    break;
            }
        }

        private void BarraTitulo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only with a simulated scale: clicking the title bar sets a random weight from 100 to
            // 3998, because Next's upper bound is excluded.
            if (this.Model != null && this.Model.Scale != null && this.Model.Scale is IMockScale)
            {
                Random rnd = new Random();
                int peso = rnd.Next(100, 3999);
                (this.Model.Scale as IMockScale).SetPeso(peso);
            }
        }

        private void tBoxUnidades_GotFocus(object sender, RoutedEventArgs e)
        {
            this.HideBalloons();
            // Starts the idle clock when the box gains focus, so the timer counts from this moment
            // even if nothing is typed.
            this.ticksEdicionUnidades = DateTime.Now.Ticks;
            this.ControllerDisplay.Display.IsWeightSelected = true;
            this.timer.Start();
        }

        private void tBoxUnidades_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ControllerDisplay.Display.IsWeightSelected = false;
            this.timer.Stop();
        }

        private void tBoxUnidades_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only edits made while the box has focus restart the idle clock. Text written from
            // code, such as a weighing, while focus is elsewhere does not.
            if (Keyboard.FocusedElement == this.tBoxUnidades)
            {
                this.ticksEdicionUnidades = DateTime.Now.Ticks;
            }
        }

        /// <summary>
        /// Uses the Seconds component of the elapsed time. For example, 4.2 s gives 4, which is
        /// more than 3, so focus moves on. Moving focus raises LostFocus, which also stops the
        /// timer, and resetting the ticks to 0 keeps the action from repeating.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.ticksEdicionUnidades != 0)
            {
                Int64 ticksTranscurridosDesdeUltimaEdicion = System.DateTime.Now.Ticks - this.ticksEdicionUnidades;
                TimeSpan tiempoTranscurrido = TimeSpan.FromTicks(ticksTranscurridosDesdeUltimaEdicion);
                if (tiempoTranscurrido.Seconds > 3)
                {
                    this.ticksEdicionUnidades = 0;
                    if (Keyboard.FocusedElement == this.tBoxUnidades)
                    {
                        this.tBoxUnidades.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                    this.timer.Stop();
                }
            }
        }

        private void tBoxUnidades_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // Leaving the units box from the keyboard confirms the entry by accumulating it, the
            // same as pressing the Acumular button.
            this.AcumularUnidades();
        }
        
        void Display_DisplayClick(object sender, DisplayClickEventArgs e)
        {
            DisplayPart part = e.Part;
            // Clicking the unit area of the display is another way to reach the units box; other
            // display areas are ignored.
            if (part == DisplayPart.Unit)
            {
                if (Keyboard.FocusedElement != this.tBoxUnidades)
                {
                    this.HideBalloons();
                    HelperView.SetFocus(this.tBoxUnidades, true);
                }
            }
        }

        private void btAceptarTara_Click(object sender, RoutedEventArgs e)
        {
            this.FinalizarEdicionTara();
        }

        private void tboxTare_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            this.FinalizarEdicionTara();
        }

        /// <summary>
        /// Applies the typed tare to the scale. A value that is not an integer does nothing and the
        /// balloon stays open. A scale error shows a popup and also keeps the balloon open so the
        /// tare can be typed again. Only success closes it.
        /// </summary>
        private void FinalizarEdicionTara()
        {
            if (this.Model == null)
            {
                this.HideBalloons();
                return;
            }

            int tara;
            if (Int32.TryParse(this.tboxTare.UnMaskedText, out tara))
            {
                EPELSA.ResultFunction result = this.Model.Scale.Tare(tara, false);
                if (!result.Ok)
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessagePopup(result.ErrorMessage, MessagePopupType.Error);
                    return;
                }
                this.HideBalloons();
            }
        }

        /// <summary>
        /// Carries out toolbar commands, which all need a model with a scale. Each branch first
        /// closes any open balloon or popup. Any failed scale result is shown to the user after the
        /// switch.
        /// </summary>
        void toolBarVenta_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            if (this.Model == null) return;
            if (this.Model.Scale == null) return;

            ResultFunction result = null;

            switch (e.Comando.Id)
            {
                case Comandos.Perifericos.Tara:
                    this.HideBalloons();
                    result = this.Model.Scale.Tare();
                    break;
                case Comandos.Perifericos.Cero:
                    this.HideBalloons();
                    result = this.Model.Scale.DoZero();
                    break;
                case Comandos.Perifericos.SinTara:
                    this.HideBalloons();
                    result = this.Model.Scale.RemoveTare(false);
                    break;
                case Comandos.Perifericos.TaraNumerica:
                    this.HideBalloons();
                    // Works as a toggle: if a numeric tare is already set, the command removes it;
                    // otherwise it opens the balloon with an empty box so a tare can be typed.
                    if (this.Model.Scale.State != null && this.Model.Scale.State.HayTara && this.Model.Scale.State.IsTaraNumerica)
                    {
                        result = this.Model.Scale.RemoveTare(true);
                    }
                    else
                    {
                        this.balloonTaraNumerica.Show();
                        this.tboxTare.UnMaskedText = "";
                        HelperView.SetFocus(this.tboxTare);
                    }
                    break;
                case Comandos.Perifericos.BuscarPLU:
                    this.HideBalloons();
                    if (this.toolBarDisplay.IsPLUEnabled || this.toolBarDisplay.IsCodigoEnabled)
                    {
                        if (this.tBoxUnidades == Keyboard.FocusedElement)
                        {
                            // In PLU or code mode, focus leaves the units box so the next digits
                            // open the search popup rather than going into the count.
                            this.tBoxUnidades.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                        if (this.regionPopupBusquedaPLU.IsRegionVisible)
                        {
                            if (this.toolBarDisplay.IsPLUEnabled)
                            {
                                this.regionPopupBusquedaPLU.SetBusquedaPLU("");
                            }
                            else if (this.toolBarDisplay.IsCodigoEnabled)
                            {
                                this.regionPopupBusquedaPLU.SetBusquedaCodigo("");
                            }
                        }
                    }
                    else if (this.toolBarDisplay.IsUnidadesEnabled && this.tBoxUnidades != Keyboard.FocusedElement)
                    {
                        HelperView.SetFocus(this.tBoxUnidades);
                    }
                    break;
                case Comandos.Perifericos.BuscarArticulo:
                    this.HideBalloons();
                    this.ShowBusquedaArticulo();
                    break;
            }
            if (result != null && !result.Ok)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                ModelScale.GetMessageScaleError(result.Error);
                viewManager.ShowMessagePopup(result.ErrorMessage, MessagePopupType.Error);
            }
        }

        /// <summary>
        /// Closes both the numeric tare balloon and the PLU popup. It is called before most actions
        /// so only one input target is active at a time.
        /// </summary>
        private void HideBalloons()
        {
            this.balloonTaraNumerica.Hide();
            this.regionPopupBusquedaPLU.IsRegionVisible = false;
        }

        /// <summary>
        /// Takes the keyboard control away from item loading so typed text goes to the search, then
        /// swaps the inventory entry area and display for the search region. The Contains check
        /// keeps a second call from adding the region or its handlers twice.
        /// </summary>
        private void ShowBusquedaArticulo()
        {
            this.ControlTeclado.OnTextReceived -= new TextInputEventHandler(ControlTeclado_OnTextReceived);
            this.ControlTeclado.IsActive = false;

            if (!this.CanvasRoot.Children.Contains(this.RegionBusquedaArticulo as UIElement))
            {
                this.RegionEntradaInventario.Visibility = Visibility.Collapsed;
                this.ControllerDisplay.HideDisplay();
                this.RegionBusquedaArticulo.OnArticuloSeleccionado += new EventHandler<ArticuloSeleccionadoEventArgs>(RegionBusquedaArticulo_OnArticuloSeleccionado);
                this.RegionBusquedaArticulo.OnClosed += new EventHandler(RegionBusquedaArticulo_OnClosed);
                this.RegionBusquedaArticulo.Clear();
                this.CanvasRoot.Children.Add(this.RegionBusquedaArticulo as UIElement);
            }
        }

        private void RegionBusquedaArticulo_OnClosed(object sender, EventArgs e)
        {
            this.FinalizarBusquedaArticulo(null);
        }

        private void RegionBusquedaArticulo_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
        {
            this.FinalizarBusquedaArticulo(e.IdArticulo);
        }

        /// <summary>
        /// Common exit from the article search. A null id means it was closed without a choice, so
        /// nothing is loaded. In every case the search region is removed, the entry area and
        /// display come back, and the keyboard control is attached again.
        /// </summary>
        void FinalizarBusquedaArticulo(int? idArticulo)
        {
            if (this.CanvasRoot.Children.Contains(this.RegionBusquedaArticulo as UIElement))
            {
                this.RegionBusquedaArticulo.OnArticuloSeleccionado -= new EventHandler<ArticuloSeleccionadoEventArgs>(RegionBusquedaArticulo_OnArticuloSeleccionado);
                this.RegionBusquedaArticulo.OnClosed -= new EventHandler(RegionBusquedaArticulo_OnClosed);
                this.CanvasRoot.Children.Remove(this.RegionBusquedaArticulo as UIElement);
            }
            this.ControllerDisplay.Show(new Point(10, 622));
            this.ControllerDisplay.FadeOut();
            this.RegionEntradaInventario.Visibility = Visibility.Visible;
            if (idArticulo.HasValue)
            {
                if (this.Model != null)
                {
                    // Loads the chosen article's stock line and shows it, just as keyboard-entered
                    // items are handled.
                    this.Model.CargarStock(idArticulo.Value);
                    Stock stock = this.Model.Stocks.CurrentItem as Stock;
                    this.regionTiquetInventario.ShowLineaStock(stock);
                }
            }

            this.ControlTeclado.OnTextReceived += new TextInputEventHandler(ControlTeclado_OnTextReceived);
            this.ControlTeclado.IsActive = true;
        }

        void regionPopupBusquedaPLU_OnClosed(object sender, EventArgs e)
        {
            this.regionPopupBusquedaPLU.IsRegionVisible = false;
        }

        /// <summary>
        /// After a PLU or code pick, the popup closes, the line is loaded and shown, and focus goes
        /// to the units box so the count can be typed right away.
        /// </summary>
        void regionPopupBusquedaPLU_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
        {
            this.regionPopupBusquedaPLU.IsRegionVisible = false;
            if (this.Model != null)
            {
                this.Model.CargarStock(e.IdArticulo);
                Stock stock = this.Model.Stocks.CurrentItem as Stock;
                this.regionTiquetInventario.ShowLineaStock(stock);
            }
            HelperView.SetFocus(this.tBoxUnidades, true);
        }

        #endregion


    }
}
