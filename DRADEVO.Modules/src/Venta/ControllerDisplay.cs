/*
 * Places three panels on one canvas: the main IDisplay, plus a description panel and a step-info
 * panel taken from the shared container. It also turns keypad input into price or units values,
 * which it raises through OnDisplayValuesChanged. A keypad key or a click on the display picks a
 * field, clears the edit text and starts a one-second timer. Later digits are added to the text,
 * trimmed to a length limit, parsed and reported. The keyboard handler, the click handler and the
 * timer tick all share editType, editText and ticksEdition. The tick clears the selection once
 * input has been idle for a few seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EPELSA;
using DRADEVOBase = DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    public class ControllerDisplay : IControllerDisplay
    {
        /// <summary>
        /// Controlador para el display
        /// </summary>
        
        public event EventHandler<DisplayEventArgs> OnDisplayValuesChanged;

        /// <summary>
        /// Canvas that Show moves all three panels into. A WPF element can have only one parent, so
        /// each panel is taken off any other canvas first.
        /// </summary>
        private Canvas rootCanvas;
        /// <summary>
        /// Field being edited. None means no selection. The Select methods set it, and the timer
        /// tick puts it back to None.
        /// </summary>
        private DisplayEditType editType;
        /// <summary>
        /// Digits typed so far. Each selection sets it to "" before any digit is added to it.
        /// </summary>
        private string editText;
        /// <summary>
        /// Time in DateTime ticks of the last key press or selection. The value 0 means no edit is
        /// pending, and the timer tick checks for that before it measures the idle time.
        /// </summary>
        private long ticksEdition = 0;
        /// <summary>
        /// DispatcherTimer, so Tick runs on the UI thread and can change the display directly. Only
        /// the Select methods start it.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Side panels taken from the container. The code casts them to FrameworkElement/UIElement
        /// to place and show them.
        /// </summary>
        DRADEVOBase.IDescriptionDisplay descriptionDisplay;
        DRADEVOBase.IStepInfoDisplay stepInfoDisplay;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="root">La componente visual que actua como contenedor</param>
        public ControllerDisplay(Canvas root) : this(root, DRADEVOBase.Container.Instance.Get<IDisplay>())
        {

        }

        /// <summary>
        /// Hooks the display's click event and sets up the timer without starting it. Nothing is
        /// placed on screen until Show is called.
        /// </summary>
        public ControllerDisplay(Canvas root, IDisplay display)
        {
            Display = display;
            descriptionDisplay = DRADEVOBase.Container.Instance.Get<DRADEVOBase.IDescriptionDisplay>();
            stepInfoDisplay = DRADEVOBase.Container.Instance.Get<DRADEVOBase.IStepInfoDisplay>();
            rootCanvas = root;
            Display.DisplayClick += Display_DisplayClick;
            timer = new DispatcherTimer();
            // One-second ticks mean the idle timeout is checked only once per second, so the reset
            // happens up to a second after the limit is passed.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += timer_Tick;
        }

        #region Miembros
        public IDisplay Display { get; private set; }
        /// <summary>
        /// Read-only view of the current edit field. It is None after a timeout.
        /// </summary>
        public DisplayEditType TipoEdicion
        {
            get
            {
                return editType;
            }
        }
        /// <summary>
        /// Puts all three panels at the same position. The side panels also use position.Y to
        /// decide whether they are near the top.
        /// </summary>
        public void Show(Point position)
        {
            ShowDisplay(position);
            ShowDescriptionDisplay(position);
            ShowStepInfoDisplay(position);
        }
        /// <summary>
        /// Controls whether digits can start or continue a price edit, and whether the price key
        /// selects price. Units editing does not check it.
        /// </summary>
        public bool IsCambioPrecioEnabled { get; set; }

        private void ShowDisplay(Point position)
        {
            #region Verificamos que el padre del Display es correcto            

            // Reads the display's current parent as a Canvas. The value is null when the display
            // has no parent or its parent is not a Canvas.
            var canvasParent = ((Display as
                  System.Windows.FrameworkElement).Parent) as Canvas;

            //Movemos el display donde estan las opciones de pago
            if (rootCanvas == canvasParent || canvasParent == null)
            {
                //verificamos que no este contenido en el canvas para moverlo
                if (!rootCanvas.Children.Contains(Display as UIElement))
                {
                    // The display is not yet a child of rootCanvas, so it is passed to its own
                    // Show with the canvas and position.
                    Display.Show(rootCanvas, position);
                }
                else
                {
                    // The display is already on rootCanvas, so only its Canvas attached position
                    // is changed.
                    Canvas.SetTop(Display as UIElement, position.Y);
                    Canvas.SetLeft(Display as UIElement, position.X);
                }

            }
            else
            {
                //removemos el elemento del padre que pertenecia
                canvasParent.Children.Remove(Display as UIElement);

                //lo movemos donde se visualizan las opciones de pago
                Display.Show(rootCanvas, position);
            }
            #endregion

            // The display is made visible on every Show call, because HideDisplay only hides the
            // panels and leaves them on the canvas.
            if (Display as UIElement != null)
            {
                (Display as UIElement).Visibility = Visibility.Visible;
            }
        }//ShowDisplay

        /// <summary>
        /// Hides all three panels but keeps them on the canvas. It does not touch the edit state or
        /// the timer, so a pending edit still times out as usual.
        /// </summary>
        public void HideDisplay()
        {
            if(Display as UIElement != null)
            {
                (Display as UIElement).Visibility = Visibility.Hidden;
            }
            if (descriptionDisplay as UIElement != null)
            {
                (descriptionDisplay as UIElement).Visibility = Visibility.Hidden;
            }
            if (stepInfoDisplay as UIElement != null)
            {
                (stepInfoDisplay as UIElement).Visibility = Visibility.Hidden;
            }
        }

        private void ShowDescriptionDisplay(Point position)
        {
            // Tells the panel whether it sits near the top. For example, Y = 80 gives true and Y =
            // 150 gives false.
            descriptionDisplay.IsInTopPosition = position.Y <= 100;
            #region Verificamos que el padre del Display es correcto
            FrameworkElement fe = descriptionDisplay as FrameworkElement;
            var canvasParent = (fe.Parent) as Canvas;

            //verificamos que el padre actual del display es correcto
            if (rootCanvas != canvasParent&& canvasParent != null)
            {
                canvasParent.Children.Remove(descriptionDisplay as FrameworkElement);
            }

            //verificamos que no este contenido en el canvas para moverlo
            if(!rootCanvas.Children.Contains(fe))
            {
                // Adds the panel only if it is missing, because adding the same child twice to a
                // Panel's Children throws.
                rootCanvas.Children.Add(fe);
            }
            #endregion
            //lo movemos donde se visualizan las opciones de pago
            Canvas.SetTop(fe, position.Y);
            Canvas.SetLeft(fe, position.X);

            (descriptionDisplay as UIElement).Visibility = Visibility.Visible;
        }//ShowDescriptionDisplay

        private void ShowStepInfoDisplay(Point position)
        {
            // Uses the same top rule as the description panel: Y ≤ 100 counts as top.
            stepInfoDisplay.IsInTopPosition = position.Y <= 100;
            #region Verificamos que el padre del Display es correcto
            FrameworkElement fe = stepInfoDisplay as FrameworkElement;
            var canvasParent = (fe.Parent) as Canvas;

            //verificamos que el padre actual del display es correcto
            if (rootCanvas != canvasParent && canvasParent != null)
            {
                canvasParent.Children.Remove(stepInfoDisplay as FrameworkElement);
            }

            //verificamos que no este contenido en el canvas para moverlo
            if (!rootCanvas.Children.Contains(fe))
            {
                rootCanvas.Children.Add(fe);
            }
            #endregion
            //lo movemos donde se visualizan las opciones de pago
            Canvas.SetTop(fe, position.Y);
            Canvas.SetLeft(fe, position.X);

            (stepInfoDisplay as UIElement).Visibility = Visibility.Visible;
        }//ShowStepInfoDisplay

        /// <summary>
        /// Makes all three panels almost transparent (opacity 0.05). FadeOut sets them back to
        /// fully opaque.
        /// </summary>
        public void FadeIn()
        {
            (Display as UIElement).Opacity = 0.05;
            (descriptionDisplay as UIElement).Opacity = 0.05;
            (stepInfoDisplay as UIElement).Opacity = 0.05;
        }
        public void FadeOut()
        {
            (Display as UIElement).Opacity = 1;
            (descriptionDisplay as UIElement).Opacity = 1;
            (stepInfoDisplay as UIElement).Opacity = 1;
        }

        public void HandleKeyboardInput(DRADEVOBase.NotificacionTecladoEventArgs args)
        {
            // The time stamp is taken before the switch, so any key, even an ignored one, pushes
            // back the idle reset.
            ticksEdition = DateTime.Now.Ticks;
            switch (args.TipoNotificacion)
            {
                case DRADEVOBase.TipoNotificacionTeclado.TextoCambiado:
                    #region Ingreso un caracter
                    // Non-numeric text is dropped with no event raised.
                    if (!DRADEVOBase.HelperString.IsNumeric(args.Text))
                    {
                        return;
                    }
                    // A digit with no field selected, or during a price edit, needs
                    // IsCambioPrecioEnabled. During a units edit, digits are always accepted.
                    if (editType == DisplayEditType.None
                        || editType == DisplayEditType.Price)
                    {
                        if (!IsCambioPrecioEnabled)
                        {
                            return;
                        }
                    }

                    //verificamos si no tenemos seleccionado precio
                    if (editType == DisplayEditType.None)
                    {
                        // The first digit with no field selected picks price by itself. That
                        // clears editText and starts the timer before the digit is added.
                        SelectPriceInDisplay();//seleccionamos el precio ya que no tenemos seleccionado ninguna opcion
                    }

                    // Example: editText "12" plus "3" gives "123", and SendChanges reports 123 for
                    // the selected field.
                    editText += args.Text;
                    SendChanges();

                    #endregion
                    break;
                case DRADEVOBase.TipoNotificacionTeclado.Clear:
                    #region Ingreso borrado
                    // The current field is reported as 0 first, then the clear event follows. If
                    // no field is selected, only the clear event is raised.
                    editText = "";
                    SendChanges();
                    SendClear();
                    #endregion
                    break;
                case DRADEVOBase.TipoNotificacionTeclado.Delete:
                    #region Ingreso un borrado
                    // Removes the last digit only during an edit. SendChanges still runs
                    // afterwards and reports the value again.
                    if (editType != DisplayEditType.None)
                    {
                        if (editText != null && editText.Length > 0)
                        {
                            editText = editText.Remove(editText.Length - 1);
                        }
                    }
                    SendChanges();
                    #endregion
                    break;
                case DRADEVOBase.TipoNotificacionTeclado.Precio:
                    #region Ingreso precio
                    // The price key does nothing unless price changes are enabled.
                    if (IsCambioPrecioEnabled)
                    {
                        SelectPriceInDisplay();
                    }
                    #endregion
                    break;
                case DRADEVOBase.TipoNotificacionTeclado.Unidades:
                    #region Unidades unidades
                    // The units key always selects the units field, whatever IsCambioPrecioEnabled
                    // is set to.
                    SelectWeightInDisplay();
                    #endregion
                    break;
                case DRADEVOBase.TipoNotificacionTeclado.CambioSigno:
                    #region Ingreso cambio signo
                    SendSignChanged();
                    #endregion
                    break;
                case DRADEVOBase.TipoNotificacionTeclado.Fix:
                    #region Ingreso fijar
                    SendFix();
                    #endregion
                    break;
                // These keys are handled elsewhere or not at all. Here they only refresh the idle
                // time stamp.
                case DRADEVOBase.TipoNotificacionTeclado.Mas:
                case DRADEVOBase.TipoNotificacionTeclado.Menos:
                case DRADEVOBase.TipoNotificacionTeclado.SubTotal:
                case DRADEVOBase.TipoNotificacionTeclado.Total:
                    break;
            }
        }

        /// <summary>
        /// Starts a fresh price edit: clears the text, sets the time stamp and starts the timer.
        /// Calling it again while editing throws away digits already typed.
        /// </summary>
        public void SelectPriceInDisplay()
        {
            editType = DisplayEditType.Price;
            ticksEdition = DateTime.Now.Ticks;
            editText = "";
            Display.IsPriceSelected = true;

            timer.Start();
        }

        /// <summary>
        /// Same as the price selection but for units. It sets Display.IsWeightSelected, so the
        /// units field is shown as selected.
        /// </summary>
        public void SelectWeightInDisplay()
        {
            editType = DisplayEditType.Units;
            ticksEdition = DateTime.Now.Ticks;
            editText = "";
            Display.IsWeightSelected = true;

            timer.Start();
        }

        /// <summary>
        /// Trims to the field's limit, keeping the first characters: price keeps 6 digits, so
        /// "1234567" becomes "123456", and units keeps 2. With no field selected, nothing is sent.
        /// </summary>
        private void SendChanges()
        {
            switch (editType)
            {
                case DisplayEditType.Price:
                    #region edicion de precio
                    if (editText.Length > 6)
                    {
                        editText = editText.Substring(0, 6);
                    }
                    SendPriceChanged();

                    #endregion
                    break;
                case DisplayEditType.Units:
                    #region edicion de unidades
                    if (editText.Length > 2)
                    {
                        editText = editText.Substring(0, 2);
                    }
                    SendUnitsChanged();
                    #endregion
                    break;
            }
        }

        private void SendPriceChanged()
        {
            if (OnDisplayValuesChanged != null)
            {
                // Null, empty or unparsable text gives 0, so subscribers always get a number.
                int valorPrecio = ConvertTextToInt(editText);

                OnDisplayValuesChanged(this,
                    new DisplayEventArgs(DisplayEventArgs.DisplayChangeType.price,
                        valorPrecio));
            }
        }

        private void SendUnitsChanged()
        {
            if (OnDisplayValuesChanged != null)
            {
                int valorUnidades = ConvertTextToInt(editText);

                OnDisplayValuesChanged(this,
                    new DisplayEventArgs(DisplayEventArgs.DisplayChangeType.units,
                        valorUnidades));
            }
        }

        private void SendSignChanged()
        {
            if (OnDisplayValuesChanged != null)
            {
                // The sign change is carried by the change type alone. The value is always 0.
                OnDisplayValuesChanged(this,
                new DisplayEventArgs(DisplayEventArgs.DisplayChangeType.unitsSign, 0));
            }
        }

        private void SendClear()
        {
            if (OnDisplayValuesChanged != null)
            {
                OnDisplayValuesChanged(this,
                    new DisplayEventArgs(DisplayEventArgs.DisplayChangeType.clear, 0));
            }
        }

        private void SendFix()
        {
            if (OnDisplayValuesChanged != null)
            {
                OnDisplayValuesChanged(this,
                    new DisplayEventArgs(DisplayEventArgs.DisplayChangeType.fix, 0));
            }
        }
        /// <summary>
        /// Unhooks and stops the timer, unhooks the display click, then drops every reference.
        /// </summary>
        public void Dispose()
        {
            if (timer != null)
            {
                timer.Tick -= timer_Tick;
                timer.Stop();
                timer.IsEnabled = false;
                timer = null;
            }
            if (Display != null)
            {
                Display.DisplayClick -= Display_DisplayClick;
                Display = null;
            }
            descriptionDisplay = null;
            stepInfoDisplay = null;
            rootCanvas = null;
        }
        #endregion

        #region Manejadores de eventos
        private void timer_Tick(object sender, EventArgs e)
        {
            if (ticksEdition != 0)
            {
                long ticks = DateTime.Now.Ticks - ticksEdition;
                // Example: last input at 0 s. The ticks at 1, 2 and 3 s see Seconds ≤ 3, and the
                // tick at 4 s sees 4 > 3, so the edit is reset.
                if (TimeSpan.FromTicks(ticks).Seconds > 3)
                {
                    //reiniciamos el valor de las ticks
                    ticksEdition = 0;

                    //reiniciamos los valores del display
                    editType = DisplayEditType.None;
                    editText = "";
                    // Clears every selection flag on the display, including description, then
                    // stops the timer until the next selection.
                    Display.IsPriceSelected = false;
                    Display.IsWeightSelected = false;
                    Display.IsDescriptionSelected = false;
                    timer.Stop();
                }
            }
        }//timer_Tick

        private void Display_DisplayClick(object sender, DisplayClickEventArgs e)
        {
            // Clicks on the weight or price parts select that field. Clicks on other parts are
            // ignored.
            switch (e.Part)
            {
                case DisplayPart.Weight:
                    SelectWeightInDisplay();
                    break;
                case DisplayPart.Price:
                    SelectPriceInDisplay();
                    break;
            }

        }
        #endregion

        #region Metodos

        /// <summary>
        /// Turns the edit text into an int. Null or empty text gives 0, and a format or overflow
        /// error from Convert.ToInt32 is caught and also gives 0. The six-digit price limit keeps
        /// values such as 999999 well inside the int range.
        /// </summary>
        private int ConvertTextToInt(string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    return Convert.ToInt32(value);
                }
                return 0;
            }
            catch { return 0; }
        }
        #endregion


    }
}
