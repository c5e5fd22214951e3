/*
 * A WPF TextBox subclass that takes over key, paste, cut, undo and redo handling so the shown Text
 * follows one of five content kinds or a character mask. The unformatted value lives in the
 * two-way bindable UnMaskedText. FormatearTexto rebuilds Text from it, with thousands separators,
 * currency initials or a percent sign added only while the control is unfocused.
 * ActualizarUnMaskedText parses Text back into UnMaskedText when focus is lost, or on every change
 * when UpdateSourceTrigger is PropertyChanged. Numeric keys go through PredictText and
 * ValidarEntradaContenidoNumerico before Text is replaced, while masked input edits UnMaskedText
 * and lets its change callback redraw Text. The flag FTratarUnMaskedTextChanged separates outside
 * changes, which are redrawn, from the control's own writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Base;
using System.Globalization;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Data;

namespace DRADEVO.Controls
{
    /// <summary>
    /// TratarTecla lets a caller push a key and its text into the control without a keyboard event,
    /// and runs the same editing rules that OnPreviewKeyDown applies to real keystrokes.
    /// </summary>
    public class TextBoxExtended : TextBox, IInputTeclado
    {
        #region Constructors

        /// <summary>
        /// Binds the clipboard and history commands to the static handlers below, which call the
        /// control's own Paste, Cut, Undo and Redo. Undo and Redo also get CanExecute handlers that
        /// disable them whenever a mask is set.
        /// </summary>
        public TextBoxExtended()
        {
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, TratarPasteCommand));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, TratarCutCommand));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, TratarRedoCommand, CanRedoCommand));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, TratarUndoCommand, CanUndoCommand));

            // The IME state seen at construction is the value OnLostKeyboardFocus restores if no
            // masked focus gain has stored a newer one.
            if (InputMethod.Current != null)
                FInputMethodStateOnGotFocus = InputMethod.Current.ImeState;
        }

        #endregion

        #region Enums

        /// <summary>
        /// Alfanumerico is the default kind. The other four are numeric: they share
        /// TratarTeclaContenidoNumerico for typing and differ mainly in how FormatearTexto renders
        /// them.
        /// </summary>
        public enum enumTipo
        {
            Alfanumerico,
            Entero,
            Decimal,
            Porcentaje,
            Moneda
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Tipo de contenido que puede contener: alfanumerico, entero, decimal, moneda, etc.
        /// </summary>
        private static readonly DependencyProperty TipoProperty = DependencyProperty.Register("Tipo", typeof(enumTipo), typeof(TextBoxExtended), new PropertyMetadata(enumTipo.Alfanumerico, new PropertyChangedCallback(TipoChanged)));
        /// <summary>
        /// Indica si el control debe saltar al control siguiente o anterior, cuando se pulse la teclas de navegación: RETURN, TAB, etc,
        /// siempre que AcceptsReturn === false
        /// </summary>
        private static readonly DependencyProperty AutoNavegacionProperty = DependencyProperty.Register("AutoNavegacion", typeof(bool), typeof(TextBoxExtended), new PropertyMetadata(true));
        /// <summary>
        /// Número de decimales a los que redondear el valor obtenido
        /// </summary>
        private static readonly DependencyProperty DecimalesProperty = DependencyProperty.Register("Decimales", typeof(int), typeof(TextBoxExtended), new PropertyMetadata(2));
        /// <summary>
        /// Máscara a aplicar a la entrada: 0 el usuario puede meter números, * está reservado para caracteres alfanuméricos
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(TextBoxExtended), new PropertyMetadata(null, new PropertyChangedCallback(MaskChanged)));
        /// <summary>
        /// Contenido del TextBox sin el formateo de la Mask aplicado
        /// </summary>
        public static DependencyProperty UnMaskedTextProperty = DependencyProperty.Register("UnMaskedText", typeof(string), typeof(TextBoxExtended), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(UnMaskedTextChanged)));
        /// <summary>
        /// Indica si se debe seleccionar todo el texto cuando el control reciba el foco
        /// </summary>
        private static readonly DependencyProperty AutoSelectProperty = DependencyProperty.Register("AutoSelect", typeof(bool), typeof(TextBoxExtended), new PropertyMetadata(false));
        /// <summary>
        /// Proporciona las características de formato de la moneda (decimales, símbolo, etc)
        /// </summary>
        private static readonly DependencyProperty FormatMonedaProperty = DependencyProperty.Register("FormatMoneda", typeof(IFormatMoneda), typeof(TextBoxExtended), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(FormatMonedaChanged)));
        /// <summary>
        /// Indica si visualizar o no las iniciales de la moneda al dejar de editar el control
        /// </summary>
        private static readonly DependencyProperty MostrarInicialesMonedaProperty = DependencyProperty.Register("MostrarInicialesMoneda", typeof(bool), typeof(TextBoxExtended), new PropertyMetadata(true));
        /// <summary>
        /// Rellena los decimales que faltan con 0: 0.0 => 0.0000 (cuando los decimales son 4)
        /// </summary>
        private static readonly DependencyProperty AutoRellenoDecimalesProperty = DependencyProperty.Register("AutoRellenoDecimales", typeof(bool), typeof(TextBoxExtended), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(AutoRellenoDecimalesChanged)));
        /// <summary>
        /// Indica porqué parte del binding se actualiza: Texto, UnMaskedText, etc
        /// </summary>
        private static readonly DependencyProperty UpdateSourceTriggerProperty = DependencyProperty.Register("UpdateSourceTrigger", typeof(UpdateSourceTrigger), typeof(TextBoxExtended), new FrameworkPropertyMetadata(UpdateSourceTrigger.LostFocus));
        /// <summary>
        /// Estilo que se aplicara cuando el control pierda el foco
        /// </summary>
        private static readonly DependencyProperty StyleNotFocusedProperty = DependencyProperty.Register("StyleNotFocused", typeof(Style), typeof(TextBoxExtended), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(StyleNotFocusedChanged)));
        /// <summary>
        /// Indica si el control acepta números negativos o no
        /// </summary>
        private static readonly DependencyProperty AcceptsNegativeValuesProperty = DependencyProperty.Register("AcceptsNegativeValues", typeof(bool), typeof(TextBoxExtended), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Indica si se debe o no usar el separador de miles del sistema cuando lo escriba el usuario
        /// </summary>
        private static readonly DependencyProperty SeparadorMilesEnabledProperty = DependencyProperty.Register("SeparadorMilesEnabled", typeof(bool), typeof(TextBoxExtended), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Muestra un textbox vacio cuando el valor de dicho textbox se cambia a cero
        /// </summary>
        private static readonly DependencyProperty SetZeroAsEmptyValueProperty = DependencyProperty.Register("SetZeroAsEmptyValue", typeof(bool), typeof(TextBoxExtended), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(SetZeroAsEmptyValue_changed)));
        /// <summary>
        /// Propiedad para darle información al usuario
        /// </summary>
        public static readonly DependencyProperty TextBoxInfoProperty = DependencyProperty.Register("TextBoxInfo", typeof(string), typeof(TextBoxExtended), new PropertyMetadata(string.Empty));

        #region Property Definitions

        /// <summary>
        /// Tipo de contenido que puede contener: alfanumerico, entero, decimal, moneda, etc.
        /// </summary>
        public enumTipo Tipo
        {
            get { return ((enumTipo)GetValue(TipoProperty)); }
            set { SetValue(TipoProperty, value); }
        }

        /// <summary>
        /// Only Moneda has side effects: right alignment, zero-filled decimals, the culture's
        /// currency decimal count when no FormatMoneda is set, and an immediate reformat.
        /// Reassigning Moneda pins it as a local value. Because the new value equals the current
        /// one, this callback does not fire again. Changing to any other kind leaves Text as it is
        /// until the next reformat.
        /// </summary>
        static void TipoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxExtended textBox = (TextBoxExtended)d;
            enumTipo tipo = (enumTipo)e.NewValue;
            switch (tipo)
            {
                case enumTipo.Moneda:
                    textBox.TextAlignment = TextAlignment.Right;
                    textBox.AutoRellenoDecimales = true;
                    textBox.Tipo = enumTipo.Moneda;// este es el temporal porque el asignado en el diseñador se machaca
                    // FormatMoneda is read after its own callback has run, so when
                    // FormatMonedaChanged switches the kind, its decimals are not overwritten here
                    // by the culture default.
                    if (textBox.FormatMoneda == null)
                        textBox.Decimales = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits;
                    // Passing IsFocused makes an unfocused control show its currency initials at
                    // once, while a focused one keeps the plain editing form.
                    textBox.FormatearTexto(textBox.IsFocused);
                    break;
            }
        }

        /// <summary>
        /// Indica si se debe saltar automáticamente al control siguiente o anterior, cuando se pulse la teclas de navegación: RETURN, TAB, etc,
        /// siempre que AcceptsReturn === false
        /// </summary>
        public bool AutoNavegacion
        {
            get { return ((bool)GetValue(AutoNavegacionProperty)); }
            set { SetValue(AutoNavegacionProperty, value); }
        }

        /// <summary>
        /// Número de decimales a los que redondear el valor obtenido
        /// </summary>
        public int Decimales
        {
            get { return ((int)GetValue(DecimalesProperty)); }
            set { SetValue(DecimalesProperty, value); }
        }

        /// <summary>
        /// Máscara a aplicar a la entrada: El usuario sólo podrá introducir los caracteres que se correspondan con los simbolos indicados en la máscara:
        /// 0 => El usuario puede introducir números
        /// * => El usuario puede introducir cualquier caracter alfanumérico
        /// </summary>
        public string Mask
        {
            get { return ((string)GetValue(MaskProperty)); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// A non-empty mask caps MaxLength at the full mask length, literals included; for example
        /// "00-00" gives MaxLength 5. Masked input only works for Alfanumerico or Entero, so the
        /// other kinds are forced back to Alfanumerico, and a masked Entero stops accepting
        /// negative values. Clearing the mask leaves MaxLength and Tipo as they were.
        /// </summary>
        static void MaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxExtended textBoxExtended = d as TextBoxExtended;
            string mascara = e.NewValue as string;

            if (!string.IsNullOrEmpty(mascara))
            {
                textBoxExtended.MaxLength = mascara.Length;

                if (textBoxExtended.Tipo != enumTipo.Alfanumerico &&
                    textBoxExtended.Tipo != enumTipo.Entero)
                    textBoxExtended.Tipo = enumTipo.Alfanumerico;
                else if (textBoxExtended.Tipo == enumTipo.Entero)
                    textBoxExtended.AcceptsNegativeValues = false;
            }
        }

        /// <summary>
        /// Contenido del TextBox sin el formateo de la Mask aplicado
        /// </summary>
        public string UnMaskedText
        {
            get
            {
                return (string)GetValue(UnMaskedTextProperty);
            }
            // Null or empty becomes "". With a mask, the value is cut to the number of '0' and '*'
            // slots; with mask "00-00", "123456" is stored as "1234". Bindings write through
            // SetValue directly and skip this wrapper, so only code that uses the property itself
            // is truncated.
            set
            {
                string valorAsignar = string.IsNullOrEmpty(value) ? "" : value;

                if (IsMaskConfigured)
                {
                    int longitudMaximaTexto = GetMaxLenghtUnMaskedText();
                    if (!string.IsNullOrEmpty(value) && value.Length > longitudMaximaTexto)
                        valorAsignar = value.Remove(longitudMaximaTexto, value.Length - longitudMaximaTexto);
                }
                SetValue(UnMaskedTextProperty, valorAsignar);
            }
        }

        /// <summary>
        /// Raised from UnMaskedTextChanged with the old and new strings on every change, whether
        /// the control or outside code made it.
        /// </summary>
        public event EventHandler<UnMaskedTextChangedEventArgs> OnUnMaskedTextChanged;

        /// <summary>
        /// Raised by TratarTeclaNavegacion when Return, Down or Up is pressed in a single-line box,
        /// whether or not AutoNavegacion actually moves focus.
        /// </summary>
        public event EventHandler<TeclaPulsadaEventArgs> OnExitPorTeclado;

        /// <summary>
        /// UnMaskedText is the stored value and Text is only its rendering, so a change coming from
        /// a binding or from code must be redrawn here.
        /// </summary>
        static void UnMaskedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxExtended textBoxExtended = d as TextBoxExtended;
            string oldvalue = e.OldValue as string;
            string newvalue = e.NewValue as string;

            // The flag is lowered only while the control itself copies Text into UnMaskedText, on
            // focus loss or per keystroke. In that case Text is already current, and redrawing it
            // would overwrite what the user is typing.
            if (textBoxExtended.FTratarUnMaskedTextChanged)
            {// Significa que el cambio se ha producido fuera del control, por lo tanto se tiene que reformatear el contenido...
                // The mask is walked until the value runs out, and each slot takes the next value
                // character. A literal is emitted only when another value character still follows
                // it. With mask "00-00": "1234" shows "12-34", "123" shows "12-3" and "12" shows
                // "12".
                if (textBoxExtended.IsMaskConfigured)
                {
                    string textoMostrar = "";
                    int pos = 0;
                    if (!string.IsNullOrEmpty(newvalue))
                    {
                        for (int i = 0;
                            i < textBoxExtended.Mask.Length && pos < newvalue.Length;
                            i++)
                        {
                            switch (textBoxExtended.Mask[i])
                            {
                                case '*':
                                    // A '*' slot shows an asterisk in place of its character. The
                                    // real characters exist only in UnMaskedText, and Text never
                                    // contains them.
                                    textoMostrar += '*';
                                    pos++;
                                    break;
                                case '0':
                                    textoMostrar += newvalue[pos];
                                    pos++;
                                    break;
                                default:
                                    textoMostrar += textBoxExtended.Mask[i];
                                    break;
                            }
                        }
                    }

                    // This assignment fires OnTextChanged, but ActualizarUnMaskedText returns at
                    // once under a mask, so the update does not loop back.
                    textBoxExtended.Text = textoMostrar;
                }
                else
                    textBoxExtended.FormatearTexto(textBoxExtended.IsFocused);
            }

            // The event fires even when the redraw was skipped, so listeners also see changes the
            // control made from typing.
            if (textBoxExtended.OnUnMaskedTextChanged != null)
                textBoxExtended.OnUnMaskedTextChanged(textBoxExtended, new UnMaskedTextChangedEventArgs(oldvalue, newvalue));
        }

        /// <summary>
        /// Indica si se debe seleccionar todo el texto al obtener el foco de entrada
        /// </summary>
        public bool AutoSelect
        {
            get { return ((bool)GetValue(AutoSelectProperty)); }
            set { SetValue(AutoSelectProperty, value); }
        }

        /// <summary>
        /// Proporciona las características de formato de la moneda (decimales, símbolo, etc)
        /// </summary>
        public IFormatMoneda FormatMoneda
        {
            get { return ((IFormatMoneda)GetValue(FormatMonedaProperty)); }
            set { SetValue(FormatMonedaProperty, value); }
        }

        /// <summary>
        /// A non-null format switches the control to Moneda, going through TipoChanged if the kind
        /// was different. It then takes the decimal count from the format and reformats. Setting
        /// the property to null changes nothing else.
        /// </summary>
        static void FormatMonedaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IFormatMoneda)
            {
                TextBoxExtended textBox = (TextBoxExtended)d;
                IFormatMoneda formatMoneda = e.NewValue as IFormatMoneda;
                textBox.Tipo = TextBoxExtended.enumTipo.Moneda;
                textBox.Decimales = formatMoneda.Decimales;
                textBox.FormatearTexto(textBox.IsFocused);
            }
        }

        /// <summary>
        /// Indica si visualizar o no las iniciales de la moneda al dejar de editar el control
        /// </summary>
        public bool MostrarInicialesMoneda
        {
            get { return ((bool)GetValue(MostrarInicialesMonedaProperty)); }
            set { SetValue(MostrarInicialesMonedaProperty, value); }
        }

        /// <summary>
        /// Rellena los decimales que faltan con 0: 0.0 => 0.0000 (cuando los decimales son 4)
        /// </summary>
        public bool AutoRellenoDecimales
        {
            get { return ((bool)GetValue(AutoRellenoDecimalesProperty)); }
            set { SetValue(AutoRellenoDecimalesProperty, value); }
        }

        /// <summary>
        /// Any change reformats immediately, so the number of trailing zeros shown follows the flag
        /// at once.
        /// </summary>
        static void AutoRellenoDecimalesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxExtended textBox = (TextBoxExtended)d;
            textBox.FormatearTexto(textBox.IsFocused);
        }

        /// <summary>
        /// Indica porqué parte del binding se actualiza: Texto, UnMaskedText, etc
        /// </summary>
        public UpdateSourceTrigger UpdateSourceTrigger
        {
            get { return ((UpdateSourceTrigger)GetValue(UpdateSourceTriggerProperty)); }
            set { SetValue(UpdateSourceTriggerProperty, value); }
        }

        /// <summary>
        /// Estilo que se aplicara cuando el control pierda el foco
        /// </summary>
        public Style StyleNotFocused
        {
            get { return ((Style)GetValue(StyleNotFocusedProperty)); }
            set { SetValue(StyleNotFocusedProperty, value); }
        }

        /// <summary>
        /// An unfocused control switches to the new style immediately. While focused, the switch
        /// waits for OnLostKeyboardFocus.
        /// </summary>
        static void StyleNotFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxExtended textBox = (TextBoxExtended)d;
            if (!textBox.IsFocused)
                textBox.ChangeStyle(false);
        }

        /// <summary>
        /// Indica si el control acepta números negativos o no
        /// </summary>
        public bool AcceptsNegativeValues
        {
            get { return ((bool)GetValue(AcceptsNegativeValuesProperty)); }
            set { SetValue(AcceptsNegativeValuesProperty, value); }
        }

        /// <summary>
        /// Indica si se debe o no usar el separador de miles del sistema cuando lo escriba el usuario
        /// </summary>
        public bool SeparadorMilesEnabled
        {
            get { return ((bool)GetValue(SeparadorMilesEnabledProperty)); }
            set { SetValue(SeparadorMilesEnabledProperty, value); }
        }

        /// <summary>
        /// Muestra un textbox vacio cuando el valor de dicho textbox se cambia a cero
        /// </summary>
        public bool SetZeroAsEmptyValue
        {
            get { return ((bool)GetValue(SetZeroAsEmptyValueProperty)); }
            set { SetValue(SetZeroAsEmptyValueProperty, value); }
        }

        /// <summary>
        /// Only switching the option on reformats. Switching it off leaves a blank zero blank until
        /// the next reformat, such as a focus change.
        /// </summary>
        static void SetZeroAsEmptyValue_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxExtended textBox = (TextBoxExtended)d;
            bool setZeroAsEmptyValue = (bool)e.NewValue;
            if (setZeroAsEmptyValue)
                textBox.FormatearTexto(textBox.IsFocused);
        }

        /// <summary>
        /// Propiedad para darle información al usuario
        /// </summary>
        public string TextBoxInfo
        {
            get { return ((string)GetValue(TextBoxInfoProperty)); }
            set { SetValue(TextBoxInfoProperty, value); }
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Separador de decimales usado por el sistema
        /// </summary>
        string NumberDecimalSeparator
        {
            // Read from the current thread's culture on every use, so these separators follow
            // culture changes made on the UI thread. The formatting methods read
            // CultureInfo.CurrentCulture, which is the same object.
            get { return Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
        }

        /// <summary>
        /// Signo negativo usado por el sistema
        /// </summary>
        string NegativeSign
        {
            get { return Thread.CurrentThread.CurrentCulture.NumberFormat.NegativeSign; }
        }

        /// <summary>
        /// Signo positivo usado por el sistema
        /// </summary>
        string PositiveSign
        {
            get { return Thread.CurrentThread.CurrentCulture.NumberFormat.PositiveSign; }
        }

        /// <summary>
        /// Indica si se ha establecido una máscara para el control: texto, numérico, etc
        /// </summary>
        bool IsMaskConfigured
        {
            // A null or empty Mask means no mask. Nearly every input and formatting path branches
            // on this.
            get { return (!string.IsNullOrEmpty(Mask)); }
        }

        #endregion

        #region InputMethodState

        /// <summary>
        /// Set at construction and again on each focus gain with a mask, then restored on focus
        /// loss.
        /// </summary>
        InputMethodState FInputMethodStateOnGotFocus = InputMethodState.Off;

        #endregion

        #region CommandHandlers

        /// <summary>
        /// Marks the command handled so no other paste handling runs after the control's own Paste.
        /// </summary>
        static void TratarPasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as TextBoxExtended).Paste();
            e.Handled = true;
        }
        /// <summary>
        /// Hides the base Paste with `new`, so calls through a plain TextBox reference still reach
        /// the base version. Only these bindings, or calls on a TextBoxExtended reference, reach
        /// this one.
        /// </summary>
        public new void Paste()
        {
            // Each clipboard character goes through AddTextoContenidoEmmascarado one at a time.
            // Characters the next mask slot rejects are dropped, and the rest fill successive
            // slots.
            if (IsMaskConfigured)
            {// Está enmascarado, así que no lo podemos pegar hasta que rellenemos los componentes uno a uno
                string texto = System.Windows.Clipboard.GetText();
                for (int i = 0; i < texto.Length; i++)
                {
                    char caracter = texto[i];
                    AddTextoContenidoEmmascarado(caracter.ToString());
                }
                return;
            }

            switch (Tipo)
            {
                case enumTipo.Alfanumerico:
                    base.Paste();
                    break;

                case enumTipo.Entero:
                case enumTipo.Decimal:
                case enumTipo.Porcentaje:
                case enumTipo.Moneda:
                    try
                    {
                        // The clipboard is parsed with NumberStyles.Number, which allows group
                        // separators and a sign but not a currency symbol. Any parse failure,
                        // including empty text, lands in the empty catch and leaves the box
                        // unchanged.
                        decimal valorAsignar = decimal.Parse(System.Windows.Clipboard.GetText(), Thread.CurrentThread.CurrentCulture.NumberFormat);
                        if (!this.AcceptsNegativeValues)
                            valorAsignar = Math.Abs(valorAsignar);

                        // Entero rounds to a whole int, and a value outside int range throws into
                        // the catch. The other kinds always round to two places, not to Decimales.
                        // With AcceptsNegativeValues false, "-12.345" becomes 12.345 and then
                        // 12.34 under decimal's default round-half-to-even.
                        string valor = Tipo == enumTipo.Entero ? ((int)Math.Round(valorAsignar)).ToString() : Math.Round(valorAsignar, 2).ToString();
                        // The rounded value is replayed character by character as keystrokes, so
                        // pasted input passes the same prediction, length and validation rules as
                        // typing. Characters that match no branch, such as group separators, are
                        // skipped.
                        foreach (char caracter in valor)
                        {
                            if (Char.IsNumber(caracter))
                                TratarTeclaContenidoNumerico(Key.None, caracter.ToString(), null);
                            else
                                if (caracter == '-' || caracter.ToString().Equals(NegativeSign))
                                    TratarTeclaContenidoNumerico(Key.OemMinus, NegativeSign, null);
                                else
                                    if (caracter == '+' || caracter.ToString().Equals(PositiveSign))
                                        TratarTeclaContenidoNumerico(Key.OemPlus, PositiveSign, null);
                                    else
                                        if (caracter == '.' || caracter == ',' || caracter.ToString().Equals(NumberDecimalSeparator))
                                            TratarTeclaContenidoNumerico(Key.OemComma, NumberDecimalSeparator, null);
                        }
                    }
                    catch { }
                    break;
            }
        }

        static void TratarCutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as TextBoxExtended).Cut();
            e.Handled = true;
        }
        /// <summary>
        /// Hides the base Cut with `new`; the same call rules as Paste apply.
        /// </summary>
        public new void Cut()
        {
            // Copy puts the displayed text on the clipboard, so '*' slots come out as asterisks.
            // The masked delete path then removes the selected slots from UnMaskedText.
            if (IsMaskConfigured)
            {// Está enmascarado, así que no lo podemos cortar hasta que borremos los componentes uno a uno
                Copy();
                TratarTeclaBorradoTextoEmmascarado(Key.Delete, null);
                return;
            }

            switch (Tipo)
            {
                case enumTipo.Alfanumerico:
                    base.Cut();
                    break;

                case enumTipo.Entero:
                case enumTipo.Decimal:
                case enumTipo.Porcentaje:
                case enumTipo.Moneda:
                    // The numeric kinds copy the formatted selection and then replay a Delete key,
                    // so the removal follows the numeric deletion rules that tidy up the decimal
                    // separator.
                    Copy();
                    TratarTeclaContenidoNumerico(Key.Delete, "", null);
                    break;
            }
        }

        /// <summary>
        /// Disables redo while a mask is set; the Redo method below refuses it as well.
        /// </summary>
        static void CanRedoCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (!(sender as TextBoxExtended).IsMaskConfigured);
            e.Handled = true;
        }
        static void TratarRedoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as TextBoxExtended).Redo();
            e.Handled = true;
        }
        /// <summary>
        /// With a mask, returns false without touching the undo history. Otherwise the base TextBox
        /// result is returned.
        /// </summary>
        public new bool Redo()
        {
            bool valorDevuelto = false;
            if (!IsMaskConfigured)
                valorDevuelto = base.Redo();

            return valorDevuelto;
        }

        /// <summary>
        /// Disables undo under a mask in the same way as redo.
        /// </summary>
        static void CanUndoCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (!(sender as TextBoxExtended).IsMaskConfigured);
            e.Handled = true;
        }
        static void TratarUndoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            (sender as TextBoxExtended).Undo();
            e.Handled = true;
        }
        /// <summary>
        /// Mirrors Redo: returns false under a mask and defers to the base otherwise.
        /// </summary>
        public new bool Undo()
        {
            bool valorDevuelto = false;
            if (!IsMaskConfigured)
                valorDevuelto = base.Undo();
            return valorDevuelto;
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// True by default. Lowered inside try/finally during focus loss and during PropertyChanged
        /// syncing, so UnMaskedTextChanged does not redraw Text the control is reading from.
        /// </summary>
        bool FTratarUnMaskedTextChanged = true;
        /// <summary>
        /// Lowered by ChangeStyle while it applies a style, so OnStyleChanged does not record
        /// StyleNotFocused as the focused style.
        /// </summary>
        bool FModificarStyleFocused = true;

        /// <summary>
        /// Captura todas las teclas accionadas por el usuario: Letras, números, funcionales, de navegación, etc
        /// </summary>
        /// <param name="key">Tecla pulsada</param>
        /// <param name="text">Texto de la tecla pulsada</param>
        public void TratarTecla(Key key, string text)
        {
            #region Procesando teclas de Borrado y navegación
            // Navigation keys are handled even when the control is read-only or disabled. Unlike
            // the keyboard path, unmasked Alfanumerico text is inserted here by
            // TratarTeclaContenidoAlfanumerico, because no base TextBox input follows a call made
            // without an event.
            if (HelperKey.IsTeclaNavegacion(key))
            {
                #region Control de la tecla de NAVEGACIÓN pulsada
                TratarTeclaNavegacion(key, null);

                return;
                #endregion
            }
            #endregion

            #region Verificando si el control está habilitado para editar
            // A read-only or disabled control ignores every key that is not a navigation key.
            if (!IsReadOnly && IsEnabled)
            {
                #region Procesar con Mask o sins
                if (IsMaskConfigured)
                {
                    #region Borrado de contenido emmascarado
                    if (HelperKey.IsTeclaBorrado(key))
                    {
                        TratarTeclaBorradoTextoEmmascarado(key, null);
                        return;
                    }
                    #endregion

                    #region Añadir contenido al texto enmascarado
                    // Any non-delete key's text is offered to the mask.
                    // AddTextoContenidoEmmascarado ignores text that is not exactly one character.
                    AddTextoContenidoEmmascarado(text);

                    return;
                    #endregion

                }
                #endregion
                else
                {
                    #region Tratamos las teclas pulsadas en función del Tipo de control que sea
                    switch (Tipo)
                    {
                        #region Control alfanumérico
                        case enumTipo.Alfanumerico:
                            TratarTeclaContenidoAlfanumerico(key, text);
                            break;
                        #endregion

                        #region Control numérico
                        case enumTipo.Entero:
                        case enumTipo.Decimal:
                        case enumTipo.Porcentaje:
                        case enumTipo.Moneda:
                        {
                            TratarTeclaContenidoNumerico(key, text, null);
                            break;
                        }
                        #endregion
                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// Se tratan eventos de los teclas para controlarlos antes de su procesamiento
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {


            // Shift with Left or Right, and any key with Ctrl held, go straight to the base so
            // selection extension and keyboard shortcuts behave as in a plain TextBox.
            if ((HelperKey.IsShiftKeyPressed() && (e.Key == Key.Left || e.Key == Key.Right))
                || HelperKey.IsControlKeyPressed())
            {
                base.OnPreviewKeyDown(e);
                return;
            }

            
            // In numeric or masked boxes, a key the IME has intercepted is replaced by the real
            // key from ImeProcessedKey, so digits typed with an IME active still meet the numeric
            // rules. Unmasked Alfanumerico keeps Key.ImeProcessed and lets the IME compose.
            Key keyPulsada = ((this.Tipo != enumTipo.Alfanumerico || this.IsMaskConfigured) && e.Key == Key.ImeProcessed) ? e.ImeProcessedKey : e.Key;  //Utilizamos el IME para el texto Alfanumerico 


            #region Procesando teclas de Borrado y navegación
            // Navigation is handled before the read-only check, with the event passed along so
            // focus and caret moves can mark it handled.
            if (HelperKey.IsTeclaNavegacion(keyPulsada))
            {
                #region Control de la tecla de NAVEGACIÓN pulsada
                TratarTeclaNavegacion(keyPulsada, e);
                #endregion
            }
            #endregion
            else
            {
                #region Verificando si el control está habilitado para editar
                if (!IsReadOnly && IsEnabled)
                {
                    #region Procesar con Mask o sins
                    // With a mask, only deletions and Space are stopped here. Printable characters
                    // arrive later through OnTextInput, which sends them to the mask logic.
                    if (IsMaskConfigured)
                    {
                        #region Borrado de contenido emmascarado
                        if (HelperKey.IsTeclaBorrado(keyPulsada))
                        {
                            TratarTeclaBorradoTextoEmmascarado(keyPulsada, e);
                        }
                        else if (e.Key == Key.Space) //no deja meter espaco
                        {
                            e.Handled = true;
                        }
                        #endregion
                    }
                    #endregion
                    else
                    {
                        #region Tratamos las teclas pulsadas en función del Tipo de control que sea
                        // Unmasked Alfanumerico has no case, so the base TextBox edits it
                        // normally. The numeric kinds derive the key's text from
                        // HelperKey.GetTextoFromKey and decide on the keystroke here.
                        switch (Tipo)
                        {
                            #region Control numérico
                            case enumTipo.Entero:
                            case enumTipo.Decimal:
                            case enumTipo.Porcentaje:
                            case enumTipo.Moneda:
                            {
                                TratarTeclaContenidoNumerico(keyPulsada, HelperKey.GetTextoFromKey(keyPulsada,true), e);
                                break;
                            }
                            #endregion
                        }
                        #endregion
                    }

                    
                }
                #endregion
            }


            // The base is always called, sometimes with e already marked handled by the branches
            // above.
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// With a mask, text never reaches the base TextBox: each composed string goes to
        /// AddTextoContenidoEmmascarado, which accepts only single characters. A carriage return is
        /// dropped entirely. Without a mask, the base inserts the text as usual.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            if (IsMaskConfigured)
            {
                if (!e.Text.Equals("\r"))
                {
                    AddTextoContenidoEmmascarado(e.Text);
                    return;
                }
            }
            else
                base.OnTextInput(e);
        }
        
        /// <summary>
        /// Actualiza los valores del control cuando este obtiene el foco
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Order on focus gain: base, IME off for masked boxes, then the editing form without
            // separators, initials or percent sign. After that comes an optional select-all and
            // the focused style.
            try
            {

                base.OnGotKeyboardFocus(e);

                if (IsMaskConfigured && InputMethod.Current != null)
                {
                    FInputMethodStateOnGotFocus = InputMethod.Current.ImeState;
                    // InputMethodStateChanged switches the IME back off whenever something turns
                    // it on while this subscription is in place.
                    InputMethod.Current.StateChanged += new InputMethodStateChangedEventHandler(InputMethodStateChanged);
                    InputMethod.Current.ImeState = InputMethodState.Off;

                }

                // Re-renders from UnMaskedText, so the user edits the plain value. This Text
                // change is counted as an edit, which the finally block clears.
                FormatearTexto(true);

               
                if (AutoSelect)
                    this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new System.Threading.ThreadStart(delegate { this.SelectAll(); }));

            
                ChangeStyle(true);
            }
            finally
            {
                // Reformatting changed Text, and OnTextChanged counted that as a user edit.
                // Clearing the flag means a focus round trip with no typing leaves UnMaskedText
                // untouched.
                this.FIsTextoModificado = false;
            }
        }

        /// <summary>
        /// Provoca que se actualice el control cuando se pierde el foco
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Order on focus loss: UnMaskedText is parsed from the edited Text first, then Text is
            // redrawn in display form. Formatting reads UnMaskedText, so reversing these steps
            // would redraw the old value.
            try
            {
                // Keeps the UnMaskedText write below from starting a second redraw through
                // UnMaskedTextChanged before FormatearTexto(false) runs.
                FTratarUnMaskedTextChanged = false;

                base.OnLostKeyboardFocus(e);

                ActualizarUnMaskedText();

                FormatearTexto(false);

                // The IME state saved on focus gain is restored only for masked boxes whose IME is
                // not currently On. Any exception from the IME calls is swallowed.
                if (IsMaskConfigured && InputMethod.Current!=null && InputMethod.Current.ImeState != InputMethodState.On)
                {
                    try
                    {
                        InputMethod.Current.StateChanged -= new InputMethodStateChangedEventHandler(InputMethodStateChanged);
                        InputMethod.Current.ImeState = FInputMethodStateOnGotFocus;
                    }
                    catch { }
                }
                ChangeStyle(false);
            }
            finally
            {
                FTratarUnMaskedTextChanged = true;
                // The display-form redraw counted as a text change, so the flag is cleared for the
                // next editing session.
                FIsTextoModificado = false;
            }
        }

        /// <summary>
        /// Set by every Text change and cleared after each focus transition. While it is false,
        /// ActualizarUnMaskedText does nothing, so a value shown rounded to Decimales keeps its
        /// full precision if the user never edits it.
        /// </summary>
        bool FIsTextoModificado = false;
        /// <summary>
        /// With the PropertyChanged trigger, every Text change is pushed into UnMaskedText at once.
        /// The redraw flag is lowered so the stored value follows the user's typing without
        /// rewriting it.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            this.FIsTextoModificado = true;
            
            if (UpdateSourceTrigger == System.Windows.Data.UpdateSourceTrigger.PropertyChanged)
            {
                try
                {
                    FTratarUnMaskedTextChanged = false;
                    ActualizarUnMaskedText();
                }
                finally { FTratarUnMaskedTextChanged = true; }
            }
        }
        /// <summary>
        /// Under a mask, UnMaskedText is already the source and is left alone. For numeric kinds,
        /// UnMaskedText always uses '.' as its decimal separator and is converted to the culture
        /// separator only for parsing and display. It is rewritten only when the two parsed values
        /// differ numerically. For example, a stored "1.50" is kept while Text reads "1,5" in a
        /// comma-decimal culture, because 1.50 equals 1.5.
        /// </summary>
        void ActualizarUnMaskedText()
        {
            if (IsMaskConfigured || !FIsTextoModificado)
                return;

            string valorTextoSinFormatoAsignar = "";
            if (Tipo != enumTipo.Alfanumerico)
            {// Sólo se formatean los campos numéricos....

                bool bolTextoConvertido = true, bolUnMaskedTextConvertido = true;
                decimal valorTextoSinFormato = Decimal.MinValue, valorTextoSinFormatoUnMask = Decimal.MinValue;

                if (!string.IsNullOrEmpty(UnMaskedText))
                {
                    try
                    {
                        // Example in a comma-decimal culture: a stored "1234.5" becomes "1234,5",
                        // which parses as 1234.5.
                        valorTextoSinFormatoAsignar = UnMaskedText.Replace(".", NumberDecimalSeparator);
                        bolUnMaskedTextConvertido = Decimal.TryParse(valorTextoSinFormatoAsignar, out valorTextoSinFormatoUnMask);
                    }
                    catch { bolUnMaskedTextConvertido = false; }
                }
                else bolUnMaskedTextConvertido = false;

                if (!string.IsNullOrEmpty(Text))
                {
                    try
                    {
                        valorTextoSinFormatoAsignar = Text;
                        #region Procesamiento para Moneda
                        // The currency initials are removed only when Text ends with them. Group
                        // separators need no removal, since Decimal.TryParse with its default
                        // style accepts them.
                        if (FormatMoneda != null && !string.IsNullOrEmpty(FormatMoneda.Iniciales) && Text.EndsWith(FormatMoneda.Iniciales))
                            valorTextoSinFormatoAsignar = Text.Replace(FormatMoneda.Iniciales, "");
                        #endregion

                        bolTextoConvertido = Decimal.TryParse(valorTextoSinFormatoAsignar, out valorTextoSinFormato);
                    }
                    catch { bolTextoConvertido = false; }
                }
                else
                {
                    bolTextoConvertido = true;
                    // An empty numeric box counts as zero, so clearing the field stores "0" rather
                    // than "".
                    valorTextoSinFormato = 0;
                }

                // A Text that does not parse leaves UnMaskedText unchanged. Otherwise the value is
                // written back with '.' as separator; decimal.ToString adds no group separators,
                // so 1234,5 is stored as "1234.5".
                if (bolTextoConvertido && bolUnMaskedTextConvertido != false)
                {
                    if (valorTextoSinFormatoUnMask != valorTextoSinFormato)
                        UnMaskedText = valorTextoSinFormato.ToString().Replace(NumberDecimalSeparator, ".");
                }
                else if (bolTextoConvertido && bolUnMaskedTextConvertido==false)
                    UnMaskedText = valorTextoSinFormato.ToString().Replace(NumberDecimalSeparator, ".");

            }
            else
                if ((Text == null) || (!Text.Equals(UnMaskedText))) UnMaskedText = Text;

            
        }
        /// <summary>
        /// Uses InputMethod.Current rather than the sender and forces the IME off after any state
        /// change.
        /// </summary>
        void InputMethodStateChanged(object sender, InputMethodStateChangedEventArgs e)
        {
            if (InputMethod.Current.ImeState != InputMethodState.Off)
                InputMethod.Current.ImeState = InputMethodState.Off;
        }

        /// <summary>
        /// Formatea el texto en función del Tipo de control que sea
        /// </summary>
        /// <param name="gotFocus">Indica si el control tiene el foco</param>
        void FormatearTexto(bool gotFocus)
        {
            // Masked text is drawn only by UnMaskedTextChanged, so nothing happens here under a
            // mask. gotFocus selects the editing form (true) or the display form (false), and
            // Alfanumerico simply copies UnMaskedText into Text.
            if (!IsMaskConfigured)
            {
                #region Formatear el contenido en base a si tiene o no el foco
                switch (Tipo)
                {
                    case enumTipo.Entero:
                    case enumTipo.Decimal:
                        FormatearTextoNumerico(gotFocus);
                        break;
                    case enumTipo.Porcentaje:
                        FormatearTextoPorcentaje(gotFocus);
                        break;
                    case enumTipo.Moneda:
                        FormatearTextoMoneda(gotFocus);
                        break;
                    case enumTipo.Alfanumerico:
                        Text = UnMaskedText;
                        break;
                }
                #endregion
            }
        }

        /// <summary>
        /// Responde al evento para formatear el texto si el Tipo es numérico
        /// </summary>
        /// <param name="gotFocus">Indica si el control tiene el foco</param>
        void FormatearTextoNumerico(bool gotFocus)
        {
            // The integer part always ends in '0', so at least one digit shows. The extra '#'
            // placeholders do not limit width, since .NET custom formats never cut integer digits.
            // Grouping applies only when unfocused with SeparadorMilesEnabled. Decimales adds
            // decimal places, '0' when AutoRellenoDecimales is set and '#' otherwise, and the
            // format rounds extra decimals for display only. Example in en-US, unfocused,
            // separators on, two zero-filled decimals: "1234.5" shows "1,234.50".
            if (!string.IsNullOrEmpty(UnMaskedText))
            {
                try
                {
                    #region Aplicando separador de miles a la cadena

                    string numberFormat = (gotFocus || !this.SeparadorMilesEnabled) ? "##############0" : "###,###,###,###,##0";
                    int i;
                    for (i = 0; i < Decimales; i++)
                    {
                        if (i == 0) numberFormat += ".";
                        numberFormat += AutoRellenoDecimales ? "0" : "#";
                    }

                    #endregion
                    decimal decimalSinFormato = new decimal(0);
                    if (decimal.TryParse(UnMaskedText.Replace(".", NumberDecimalSeparator), out decimalSinFormato))
                    {
                        // si el valor es 0 y SetZeroAsEmptyValue == TRUE => se muestra un textbox vacio
                        if ((decimalSinFormato == new decimal(0)) && this.SetZeroAsEmptyValue)
                            Text = "";
                        else
                            Text = decimalSinFormato.ToString(numberFormat, CultureInfo.CurrentCulture.NumberFormat);
                    }
                    else
                        Text = "";

                }
                catch { Text = ""; }
            }
            else Text = "";

        }
        /// <summary>
        /// Responde al evento para formatear el texto si el Tipo es moneda
        /// </summary>
        /// <param name="gotFocus">Indica si el control tiene el foco</param>
        void FormatearTextoMoneda(bool gotFocus)
        {
            // Decimals and initials come from FormatMoneda when set, otherwise from the culture's
            // CurrencyDecimalDigits and CurrencySymbol; the Decimales property is not used here.
            // The initials go before the number unless FormatMoneda asks otherwise, and appear
            // only when unfocused with MostrarInicialesMoneda. Example with initials "EUR" after
            // the number, two zero-filled decimals and no separators: "1234.5" shows "1234.50
            // EUR".
            if (!string.IsNullOrEmpty(UnMaskedText))
            {
                try
                {
                    int decimales = FormatMoneda != null ? FormatMoneda.Decimales : CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits;
                    string inicialesMoneda = FormatMoneda != null ? FormatMoneda.Iniciales : CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
                    bool mostrarInicialesDelante = FormatMoneda != null ? FormatMoneda.MostrarInicialesDelante : true;

                    #region Aplicando separador de miles a la cadena
                    string numberFormat = (gotFocus || !this.SeparadorMilesEnabled) ? "##############0" : "###,###,###,###,##0";
                    #region Generate Decimal part using culture info number decimals
                    int i;
                    for (i = 0; i < decimales; i++)
                    {
                        if (i == 0) numberFormat += ".";
                        numberFormat += AutoRellenoDecimales ? "0" : "#";
                    }
                    #endregion

                    // The initials and a space are joined into the format string itself, so
                    // decimal.ToString prints them as literal text around the number.
                    if (!gotFocus && this.MostrarInicialesMoneda)
                        numberFormat = (mostrarInicialesDelante) ? inicialesMoneda + " " + numberFormat : numberFormat + " " + inicialesMoneda;
                    #endregion

                    decimal decimalSinFormato = new decimal(0);
                    if (decimal.TryParse(UnMaskedText.Replace(".", NumberDecimalSeparator), out decimalSinFormato))
                    {
                        // si el valor es 0 y SetZeroAsEmptyValue == TRUE => se muestra un textbox vacio
                        if ((decimalSinFormato == new decimal(0)) && this.SetZeroAsEmptyValue)
                            Text = "";
                        else
                            Text = decimalSinFormato.ToString(numberFormat, CultureInfo.CurrentCulture.NumberFormat);
                    }
                    else
                        Text = "";
                }
                catch { Text = ""; }
            }
            else Text = "";
        }
        /// <summary>
        /// Responde al evento para formatear el texto si el Tipo es porcentaje
        /// </summary>
        /// <param name="gotFocus">Indica si el control tiene el foco</param>
        void FormatearTextoPorcentaje(bool gotFocus)
        {
            // Uses a shorter integer pattern with one grouping, and appends a space and the
            // culture's PercentSymbol when unfocused. There is no '%' in the format, so the value
            // is not multiplied: "12.5" shows "12.5 %". Unlike the other kinds,
            // SetZeroAsEmptyValue is not applied, so zero still shows.
            if (!string.IsNullOrEmpty(UnMaskedText))
            {
                try
                {
                    string numberFormat = gotFocus || !SeparadorMilesEnabled ? "#####0" : "###,##0";
                    int i;
                    for (i = 0; i < Decimales; i++)
                    {
                        if (i == 0) numberFormat += ".";
                        numberFormat += AutoRellenoDecimales ? "0" : "#";
                    }
                    decimal decimalSinFormato = new decimal(0);
                    if (decimal.TryParse(UnMaskedText.Replace(".", NumberDecimalSeparator), out decimalSinFormato))
                    {
                        Text = decimalSinFormato.ToString(numberFormat, CultureInfo.CurrentCulture.NumberFormat);

                        if (!gotFocus)
                            Text = string.Format("{0} {1}", Text, CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);
                    }
                    else
                        Text = "";
                }
                catch { Text = ""; }
            }
            else Text = "";
        }

        /// <summary>
        /// Guarda el estilo que tiene aplicado el TextBox en el estado Focused
        /// </summary>
        Style FStyleFocused;
        /// <summary>
        /// Any style set from outside is remembered as the focused style. Assignments made by
        /// ChangeStyle are excluded by the flag.
        /// </summary>
        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            if (this.FModificarStyleFocused)
                FStyleFocused = newStyle;

            base.OnStyleChanged(oldStyle, newStyle);
        }
        /// <summary>
        /// Modifica el estilo del TextBox en función de si tiene o no el foco y la propiedad StyleNotFocused no está a nulo
        /// </summary>
        /// <param name="styleFocused">Indica si el TextBox tiene el foco de entrada</param>
        void ChangeStyle(bool styleFocused)
        {
            // The focused style is used when focused or when no StyleNotFocused exists.
            // FStyleFocused is null until some style has been set. The flag is restored in finally
            // even if applying the style throws.
            try
            {
                FModificarStyleFocused = false;
                this.Style = (styleFocused || StyleNotFocused == null) ? FStyleFocused : StyleNotFocused;
            }
            finally { FModificarStyleFocused = true; }
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Formatea el texto en función del Tipo de control que sea
        /// </summary>
        public void FormatText()
        {
            // Unlike FormatearTexto, an empty UnMaskedText here shows zero, using the short
            // "#####0" pattern plus Decimales places ("0.00" with two zero-filled decimals, "0"
            // otherwise), and UnMaskedText itself is left unchanged. Non-empty values go to the
            // regular formatters. Entero and Alfanumerico are not touched.
            string numberFormat;
            int i;
            numberFormat = "#####0";
            for (i = 0; i < Decimales; i++)
            {
                if (i == 0) numberFormat += ".";
                numberFormat += AutoRellenoDecimales ? "0" : "#";
            }
            // Focus is taken from Keyboard.FocusedElement rather than IsFocused, so the result
            // follows keyboard focus.
            bool gotFocus = Keyboard.FocusedElement == this;
            decimal decimalSinFormato = new decimal(0);

            switch (Tipo)
            {
                case enumTipo.Porcentaje:
                    if (string.IsNullOrEmpty(UnMaskedText))
                        Text = decimalSinFormato.ToString(numberFormat, CultureInfo.CurrentCulture.NumberFormat);
                    else
                        FormatearTextoPorcentaje(gotFocus);
                    break;
                case enumTipo.Moneda:
                    if (string.IsNullOrEmpty(UnMaskedText))
                        Text = decimalSinFormato.ToString(numberFormat, CultureInfo.CurrentCulture.NumberFormat);
                    else
                        FormatearTextoMoneda(gotFocus);
                    break;
                case enumTipo.Decimal:
                    if (string.IsNullOrEmpty(UnMaskedText))
                        Text = decimalSinFormato.ToString(numberFormat, CultureInfo.CurrentCulture.NumberFormat);
                    else
                        FormatearTextoNumerico(gotFocus);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Tratamos las teclas de navegación: RETURN, TAB, ahora también de movimientos del cursor
        /// </summary>
        /// <param name="key"></param>
        /// <param name="e"></param>
        void TratarTeclaNavegacion(Key key, KeyEventArgs e)
        {
            // In a multi-line box, real keyboard events return at once and the base TextBox
            // handles them. Only calls through TratarTecla move the caret here: Return inserts a
            // newline, Up and Down jump to the start of the adjacent line, and Left and Right move
            // one character and collapse the selection. Keys classed as navigation but not listed
            // fall through with e unhandled.
            if (this.AcceptsReturn)
            {
                if (e != null)
                    return;

                int linea = this.GetLineIndexFromCharacterIndex(SelectionStart);
                switch (key)
                {
                    case Key.Return:
                        TratarTeclaContenidoAlfanumerico(Key.Return, "\n");
                        break;
                    case Key.Down:
                        if (linea < this.LineCount - 1)
                            SelectionStart = GetCharacterIndexFromLineIndex(linea + 1);
                        break;
                    case Key.Up:
                        if (linea > 0)
                            SelectionStart = GetCharacterIndexFromLineIndex(linea - 1);
                        break;

                    case Key.Left:
                        if (SelectionStart > 0)
                            SelectionStart = SelectionStart - 1;
                        SelectionLength = 0;
                        break;
                    case Key.Right:
                        if (SelectionStart < Text.Length)
                            SelectionStart = SelectionStart + 1;
                        SelectionLength = 0;
                        break;
                }
            }
            else
            {
                switch (key)
                {
                    // In a single-line box, Return and Down move focus forward and Up moves it
                    // back, but only with AutoNavegacion. OnExitPorTeclado is raised in every
                    // case, and the event is marked handled only when focus actually moved.
                    case Key.Return:
                    case Key.Down:
                        if (AutoNavegacion)
                        {
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                            if (e != null) e.Handled = true;
                        }
                        if (OnExitPorTeclado != null)
                            OnExitPorTeclado(this, new TeclaPulsadaEventArgs(key, ""));
                        break;
                    case Key.Up:
                        if (AutoNavegacion)
                        {
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                            if (e != null) e.Handled = true;
                        }
                        if (OnExitPorTeclado != null)
                            OnExitPorTeclado(this, new TeclaPulsadaEventArgs(key, ""));
                        break;
                    // Left and Right move the caret by one and clear the selection themselves,
                    // then mark the event handled so the base does not move it a second time.
                    case Key.Left:
                        if (SelectionStart > 0)
                            SelectionStart = SelectionStart - 1;
                        SelectionLength = 0;
                        if (e != null) e.Handled = true;
                        break;
                    case Key.Right:
                        if (SelectionStart < Text.Length)
                            SelectionStart = SelectionStart + 1;
                        SelectionLength = 0;
                        if (e != null) e.Handled = true;
                        break;
                }
            }
        }

        #region Tipo alfanumerico

        /// <summary>
        /// Trata el modo en que se introduce un texto alfanumérico
        /// </summary>
        /// <param name="key">Tecla apretada</param>
        /// <param name="text">Texto a introducir</param>
        void TratarTeclaContenidoAlfanumerico(Key key, string text)
        {
            // For a non-delete key, any selection is removed first. The text is then inserted at
            // the old selection start if the length is under MaxLength (0 means no limit), and the
            // caret goes just after it. With MaxLength 5 and a full "abcde" with no selection,
            // nothing is inserted.
            if (!HelperKey.IsTeclaBorrado(key))
            {
                int selectionStart = this.SelectionStart;
                if (this.SelectionLength > 0)
                    this.Text = this.Text.Remove(selectionStart, this.SelectionLength);

                if (MaxLength == 0 || Text.Length < MaxLength)
                {
                    Text = Text.Insert(selectionStart, text);

                    Select(selectionStart + text.Length, 0);
                }
            }
            else
            {
                TratarTeclaBorradoContenidoAlfanumerico(key);
            }
        }
        /// <summary>
        /// Clear empties the box. Otherwise a selection is removed, or Back removes the character
        /// before the caret, or Delete removes the one after it; at the start or end nothing
        /// happens.
        /// </summary>
        void TratarTeclaBorradoContenidoAlfanumerico(Key key)
        {
            if (!HelperKey.IsTeclaBorrado(key)) return;

            if (key == Key.Clear)
            {
                SelectAll();
                // After SelectAll, SelectionLength equals the whole length, so this removal
                // empties Text.
                Text = Text.Remove(0, SelectionLength);
                return;
            }

            int iSelectionStart = SelectionStart;
            if (SelectionLength > 0)
            {
                Text = Text.Remove(iSelectionStart, SelectionLength);
                Select(iSelectionStart, 0);
            }
            else if ((key == Key.Back) && (Text.Length > 0) && (iSelectionStart > 0))
            {
                Text = Text.Remove(iSelectionStart - 1, 1);
                Select(iSelectionStart - 1, 0);
            }
            else if ((key == Key.Delete) && (iSelectionStart < Text.Length))
            {
                Text = Text.Remove(iSelectionStart, 1);
                Select(iSelectionStart, 0);
            }
        }
        #endregion

        #region Tipo Numérico

        /// <summary>
        /// Analiza las teclas pulsadas por el usuario para crear un valor numérico: entero o decimal
        /// </summary>
        /// <param name="key">Tecla pulsada</param>
        /// <param name="texto">Texto de la tecla pulsada</param>
        /// <param name="e">Evento de las teclas pulsadas</param>
        void TratarTeclaContenidoNumerico(Key key, string texto, KeyEventArgs e)
        {
            #region Analizamos si las teclas son de borrado
            // Branch order: deletion keys, then Space (always swallowed), then sign keys, and only
            // then normal input through prediction. Sign keys toggle the sign only when negatives
            // are accepted, but are swallowed either way. The Paste replay passes Key.None with e
            // null, which reaches the input branch.
            if (HelperKey.IsTeclaBorrado(key))
            {
                TratarTeclaBorradoContenidoNumerico(key);
                if (e != null) e.Handled = true;
            }
            #endregion

            #region Analizamos si la tecla es el espacio
            else if (key == Key.Space)
            {
                if (e != null) e.Handled = true;
            }
            #endregion

            #region Analizamos si la tecla es de signo
            else if (HelperKey.IsTeclaNegativo(key) || HelperKey.IsTeclaPositivo(key))
            {
                if (AcceptsNegativeValues)
                    CambiarSignoEntradaNumerica(key);
                if (e != null) e.Handled = true;

            }
            #endregion

            #region Control de entrada
            else
            {
                int desplazamientoCursor;
                string textoPredict = PredictText(key, texto, out desplazamientoCursor);

                // An empty or null prediction, for example for a key with no text, or one over
                // MaxLength, leaves e unhandled, so the base TextBox receives the key.
                if (!string.IsNullOrEmpty(textoPredict))
                {
                    if (textoPredict.Length <= MaxLength || MaxLength == 0)
                    {
                        // A prediction that fails validation still marks the key handled, so the
                        // rejected character never reaches the base TextBox and Text stays as it
                        // was.
                        if (ValidarEntradaContenidoNumerico(textoPredict))
                        {
                            // The caret is rebuilt from its old position plus the shift
                            // PredictText computed, since Text is replaced as a whole.
                            int posAnt = SelectionStart;

                            Text = textoPredict;

                            SelectionStart = posAnt + desplazamientoCursor;
                        }

                        if (e != null) e.Handled = true;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Trata la modificación del contenido numérico al tratar la tecla de borrado seleccionada
        /// </summary>
        /// <param name="key">Tecla pulsada</param>
        void TratarTeclaBorradoContenidoNumerico(Key key)
        {

            // These rules keep the number from ending in a bare decimal separator and avoid
            // leaving a separator with nothing before it.
            if (string.IsNullOrEmpty(Text))
                return;

            if (!HelperKey.IsTeclaBorrado(key))
                return;

            if (key == Key.Clear)
            {
                this.SelectAll();
                Text = Text.Remove(0, SelectionLength);
                return;
            }

            // The caret position is captured before Text is reassigned so it can be put back
            // afterwards.
            int _selectionStart = SelectionStart;
            if (SelectionLength > 0)
            {
                Text = Text.Remove(SelectionStart, SelectionLength);
                // Example: selecting "34" in "12.34" and deleting leaves "12.", which is trimmed
                // to "12" with the caret at the end.
                if (Text.EndsWith(NumberDecimalSeparator))
                {
                    Text = Text.Remove(Text.Length - 1);
                    SelectionStart = Text.Length;
                }
                else
                    SelectionStart = _selectionStart;
            }
            else if (key.Equals(Key.Delete) && (_selectionStart < Text.Length))
            {

                // Delete with the caret just before the separator skips over it. With two or more
                // decimals, "12.34" with the caret at 2 becomes "12.4". With exactly one decimal,
                // "12.3" becomes "12", dropping the separator along with the digit.
                if (_selectionStart + 1 < Text.Length)
                {
                    char c = Text[_selectionStart];
                    if (c.ToString().Equals(NumberDecimalSeparator))
                    {
                        if (_selectionStart + 2 < Text.Length)
                            Text = Text.Remove(_selectionStart + 1, 1);
                        else
                            Text = Text.Remove(_selectionStart, 2);

                        if (Text.Length > 0)
                            SelectionStart = _selectionStart;
                        return;
                    }
                }
                // Deleting the only decimal digit also removes the separator before it: "12.3"
                // with the caret at 3 becomes "12", with the caret at the end.
                if (_selectionStart + 1 == Text.Length && _selectionStart - 1 > 0)
                {
                    char c = Text[_selectionStart - 1];
                    if (c.ToString().Equals(NumberDecimalSeparator))
                    {
                        Text = Text.Remove(_selectionStart - 1, 2);
                        SelectionStart = Text.Length;
                        return;
                    }
                }

                if (_selectionStart != Text.Length)
                {

                    // Any selection was handled above, so this removes the single character at the
                    // caret. A trailing separator left behind is removed as well.
                    string dato = Text.Remove(_selectionStart, SelectionLength == 0 ? 1 : SelectionLength);
                    if (dato.EndsWith(NumberDecimalSeparator))
                    {
                        Text = dato.Substring(0, dato.Length - 1);

                        SelectionStart = _selectionStart;

                        return;
                    }
                    else
                    {
                        Text = dato;
                        SelectionStart = _selectionStart;
                        return;
                    }
                }
            }
            else if (key.Equals(Key.Back) && (_selectionStart > 0))
            {
                // Backspace just after the separator removes the digit before the separator
                // instead: "12.34" with the caret at 3 becomes "1.34". Backspace at the end after
                // a single decimal removes both: "12.3" becomes "12".
                bool borrado = false;
                if (_selectionStart - 2 >= 0)
                {
                    char c = Text[_selectionStart - 1];
                    if (c.ToString().Equals(NumberDecimalSeparator))
                    {
                        Text = Text.Remove(_selectionStart - 2, 1);
                        borrado = true;
                    }
                }
                if (!borrado && _selectionStart - 2 >= 0)
                {
                    string ultcar = Text[_selectionStart - 2].ToString();
                    if (ultcar.Equals(NumberDecimalSeparator) && _selectionStart == Text.Length)
                    {
                        Text = Text.Remove(_selectionStart - 2, 2);
                        borrado = true;
                    }
                }

                if (!borrado)
                    Text = Text.Remove(_selectionStart - 1, 1);

                Text = Text.Equals(NumberDecimalSeparator) ? "" : Text;// si el valor es "," se limpia el contenido del campo para que al escribir vuelva a poner la coma


                // The caret steps back one place, or goes to 0 when the box is now empty.
                SelectionStart = (Text.Length > 0) ? _selectionStart - 1 : 0;

            }

        }

        /// <summary>
        /// Builds the text as it would be after this key. A decimal-separator key or "." becomes
        /// the culture separator, any selection is replaced, and the text is inserted at the caret.
        /// desplazamientoCursor returns how far the caret should advance. A null texto yields null,
        /// which the caller treats as a key it does not handle.
        /// </summary>
        string PredictText(Key key, string texto, out int desplazamientoCursor)
        {

            string predictText = null;
            // Length once the selection is removed, so the caret shift below counts only the
            // characters the key actually added.
            int lenAntes = (string.IsNullOrEmpty(Text) ? 0 : Text.Length) - SelectionLength;

            desplazamientoCursor = 0;
            if (texto != null)
            {
                if (HelperKey.IsTeclaSeparadorNumerico(key) || (texto != null && texto.Equals(".")))
                    texto = NumberDecimalSeparator;

                predictText = string.IsNullOrEmpty(Text) ? "" : Text;

                if (SelectionLength > 0)
                    predictText = predictText.Remove(SelectionStart, SelectionLength);

                predictText = predictText.Insert(SelectionStart, texto);
            }

            #region Recortando el exceso de longitud de la parte decimal
            if (!string.IsNullOrEmpty(predictText))
            {
                // A leading separator gets a zero in front: typing the separator into an empty box
                // gives "0." in a dot-decimal culture. The extra character also increases the
                // caret shift.
                if (predictText.StartsWith(NumberDecimalSeparator))
                {
                    predictText = "0" + predictText;
                }
                else
                    if (predictText.StartsWith("0"))
                    {
                        // Leading zeros shrink to one zero followed by the remaining characters:
                        // "0005" becomes "05". Text starting with "0" skips the decimal trimming
                        // below, so "0.123" with two decimals is not trimmed and validation then
                        // rejects it.
                        int i = 1, pos = 0;
                        while (i < predictText.Length && predictText[i] == '0')
                        {
                            pos++;
                            i++;
                        }

                        predictText = predictText.Remove(1, pos);
                    }
                    else if (Tipo == enumTipo.Decimal || Tipo == enumTipo.Moneda || Tipo == enumTipo.Porcentaje)
                    {
                        // When there are more decimals than allowed, the extra trailing digits are
                        // cut, and typing acts as overwrite. With Decimales 2, "1.23" and the
                        // caret after the separator, typing 9 gives "1.923", which is trimmed to
                        // "1.92", and the caret moves one place to sit after the 9.
                        if (Decimales > 0)
                        {
                            int longitudDecimalesTexto = GetLongitudParteDecimal(predictText);
                            int diferenciaDecimales = longitudDecimalesTexto - Decimales;

                            if (diferenciaDecimales > 0)
                            {
                                predictText = predictText.Remove(predictText.Length - diferenciaDecimales, diferenciaDecimales);
                                desplazamientoCursor = diferenciaDecimales;
                            }
                        }
                    }
            }
            #endregion

            int lenDespues = (string.IsNullOrEmpty(predictText) ? 0 : predictText.Length);


            // The shift is the net growth, never negative, plus the number of digits trimmed. A
            // plain digit typed at the caret gives 1.
            desplazamientoCursor = Math.Max(0, lenDespues - lenAntes) + desplazamientoCursor;

            return predictText;


        }

        /// <summary>
        /// Empty input always passes. Decimal kinds parse with double.TryParse, whose default style
        /// allows group separators and a sign. They then reject negatives when not allowed, more
        /// decimals than Decimales, and a trailing separator when Decimales is 0. Entero uses
        /// int.TryParse, which accepts no separators and nothing outside int range, so "2147483648"
        /// fails. Any exception counts as invalid.
        /// </summary>
        private bool ValidarEntradaContenidoNumerico(string entrada)
        {
            bool valorDevuelto = true;
            if (!string.IsNullOrEmpty(entrada))
            {
                try
                {
                    switch (Tipo)
                    {
                        case enumTipo.Decimal:
                        case enumTipo.Porcentaje:
                        case enumTipo.Moneda:
                            double tempInicial = 0;

                            if (!double.TryParse(entrada, out tempInicial))
                                return false;

                            if (!AcceptsNegativeValues && tempInicial < 0)
                                valorDevuelto = false;
                            else if (Decimales < GetLongitudParteDecimal(entrada) ||
                                     (entrada.EndsWith(NumberDecimalSeparator) && Decimales == 0 && !string.IsNullOrEmpty(entrada)))
                                valorDevuelto = false;

                            break;
                        case enumTipo.Entero:
                            int tempEntrada = 0;
                            if (!int.TryParse(entrada, out tempEntrada))
                                return false;

                            if (!AcceptsNegativeValues && tempEntrada < 0)
                                valorDevuelto = false;

                            break;
                    }
                }
                catch (Exception) { valorDevuelto = false; }
            }


            return valorDevuelto;
        }

        /// <summary>
        /// Counts the characters after the first decimal separator, ignoring trailing spaces.
        /// "12.345" gives 3, while "12." and "12" give 0. The scan stops at the last index, so
        /// callers pass non-empty strings.
        /// </summary>
        private int GetLongitudParteDecimal(string entrada)
        {
            int datoDevuelto;
            string parteDecimal = null;

            if (entrada != null)
            {

                int posAStringLi = 0;
                while (entrada[posAStringLi].ToString() != NumberDecimalSeparator && posAStringLi < entrada.Length - 1)
                    posAStringLi++;
                if (posAStringLi != entrada.Length - 1)
                    parteDecimal = entrada.Substring(posAStringLi + 1, Math.Abs((posAStringLi + 1) - entrada.Length));
            }

            datoDevuelto = (!string.IsNullOrEmpty(parteDecimal)) ? parteDecimal.TrimEnd().Length : 0;

            return datoDevuelto;
        }

        /// <summary>
        /// Cambia el signo de la entrada numérica si es posible
        /// </summary>
        /// <param name="key">Tecla pulsada</param>
        void CambiarSignoEntradaNumerica(Key key)
        {

            // A selection is deleted first through the numeric delete path, so the sign change
            // applies to what remains.
            if (SelectionLength > 0)
                TratarTeclaBorradoContenidoNumerico(Key.Delete);



            int posActual = SelectionStart;

            int lenAntes = (string.IsNullOrEmpty(Text) ? 0 : Text.Length);

            // A positive key removes every negative sign. A negative key adds one in front, or
            // removes them if the text already starts with one, so an empty box becomes just the
            // sign. Nothing is validated here.
            if (HelperKey.IsTeclaPositivo(key))
            {
                Text = Text.Replace(NegativeSign, "");
            }
            else if (HelperKey.IsTeclaNegativo(key))
            {
                if (!Text.StartsWith(NegativeSign))
                    Text = NegativeSign + Text;
                else
                    Text = Text.Replace(NegativeSign, "");
            }



            SelectionLength = 0;

            int lenDespues = (string.IsNullOrEmpty(Text) ? 0 : Text.Length);
            // The caret shifts by the change in length and never goes below 0: "12" with the caret
            // at 2 becomes "-12" with the caret at 3.
            SelectionStart = Math.Max(posActual + (lenDespues - lenAntes), 0);

        }
        #endregion

        #region Tipo enmascarado

        /// <summary>
        /// Añade el texto indicando que puede estar enmascarado o no
        /// </summary>
        /// <param name="texto">Texto a añadir</param>
        void AddTextoContenidoEmmascarado(string texto)
        {
            // Accepts input only for Alfanumerico or Entero, only when removing the selection
            // leaves room under MaxLength (the full mask length), only for a single character, and
            // only when the next slot at or after the caret takes it. The Text caret is mapped to
            // an index in UnMaskedText, the character is inserted there (replacing the selected
            // slots if any), and the UnMaskedText callback redraws Text.
            if ((Tipo == enumTipo.Alfanumerico || Tipo == enumTipo.Entero) && 
                (MaxLength == 0 || Text.Length - SelectionLength != MaxLength) &&
                texto.Length == 1 && IsTextoValidoMascara(texto[0]))
            {
                int posCursorActualDevolver = SelectionStart;
                int posASedevolver = GetPosMaskedTextFromPosTexto(posCursorActualDevolver);

                #region Asignar nuevo texto en el textbox en función de la posición del cursor
                if (SelectionLength == 0)
                {
                    this.UnMaskedText = (string.IsNullOrEmpty(UnMaskedText) ? texto : UnMaskedText.Insert(posASedevolver, texto));
                }
                else
                {
                    // The selected range can include literals, so only the '0' and '*' slots in it
                    // are counted for removal from UnMaskedText.
                    int largada = GetSelectionLenghtMaskedText(posCursorActualDevolver, SelectionLength);
                    this.UnMaskedText = this.UnMaskedText.Remove(posASedevolver, largada);
                    this.UnMaskedText = this.UnMaskedText.Insert(posASedevolver, texto);
                }
                #endregion

                #region Situar el cursor del control en función del caracter insertado
                // Example with mask "00-00": UnMaskedText "12" and the caret at 2 give slot index
                // 2. Inserting "3" gives "123", drawn as "12-3", and slot 3 maps back to Text
                // position 4, right after the 3.
                this.SelectionStart = GetPosTextoFromPosMaskedText(posASedevolver + 1);
                #endregion
            }
        }
        /// <summary>
        /// Clear selects everything and then follows the selection path. With a selection, the
        /// slots inside it are removed from UnMaskedText. Delete removes the slot at the caret's
        /// slot index. Back removes the slot before it. Example with mask "00-00" and Text "12-34":
        /// Back with the caret at 3 removes the 2, so the display becomes "13-4" and the caret goes
        /// to 2.
        /// </summary>
        void TratarTeclaBorradoTextoEmmascarado(Key key, KeyEventArgs e)
        {
            bool manejada = false;
            int posCursorActualDevolver = SelectionStart;

            if (key == Key.Clear)
            {
                SelectAll();
            }

            if (SelectionLength > 0)
            {
                int largada = GetSelectionLenghtMaskedText(SelectionStart, SelectionLength);
                UnMaskedText = UnMaskedText.Remove(GetPosMaskedTextFromPosTexto(SelectionStart), largada);

                // The caret is restored only when a value remains; each UnMaskedText write has
                // already redrawn Text.
                if (UnMaskedText.Length>0)
                    SelectionStart = posCursorActualDevolver;


                manejada = true;
            }
            else if (key == Key.Delete && posCursorActualDevolver != Text.Length)
            {
                UnMaskedText = UnMaskedText.Remove(GetPosMaskedTextFromPosTexto(posCursorActualDevolver), 1);

                if(Text.Length>0) 
                    SelectionStart = posCursorActualDevolver;
                
                manejada = true;
            }
            else if (key == Key.Back && posCursorActualDevolver != 0)
            {
                if (!string.IsNullOrEmpty(UnMaskedText) && GetPosMaskedTextFromPosTexto(posCursorActualDevolver) > 0 && GetPosMaskedTextFromPosTexto(posCursorActualDevolver) - 1 < UnMaskedText.Length)
                    UnMaskedText = UnMaskedText.Remove(GetPosMaskedTextFromPosTexto(posCursorActualDevolver) - 1, 1);

                if (UnMaskedText.Length > 0)
                    SelectionStart = posCursorActualDevolver - 1;

                manejada = true;
            }

            // The key is marked handled only when a deletion branch ran, so Delete at the end or
            // Back at the start still reaches the base TextBox.
            if (manejada && e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Obtiene la posición de texto del control en base a la posición del contenido enmascarado
        /// </summary>
        /// <param name="posCursor">Posición del cursor enmascarado</param>
        /// <returns></returns>
        int GetPosTextoFromPosMaskedText(int posCursor)
        {
            // Returns the mask index just after the posCursor-th slot, without skipping literals
            // that follow it. With mask "00-00", slot 2 gives 2 (before the '-'), slot 3 gives 4,
            // and a count past the last slot gives the mask length.
            if (IsMaskConfigured == false)
                return posCursor;


            int pos = 0, posTexto = 0;
            while (posTexto < posCursor && (pos<Mask.Length))
            {
                #region Analizando el mask de control
                switch (Mask[pos])
                {
                    case '0':
                    case '*':
                        #region Palabra reservada, tenemos tener en cuenta que es un control
                        posTexto++;
                        #endregion
                        break;
                    default:
                        #region Literal, no lo guardamos
                        break;
                        #endregion
                }
                pos++;
                #endregion
            }

            return pos;
        }
        /// <summary>
        /// Obtiene la longitud del texto seleccionado en el control
        /// </summary>
        /// <param name="posIni">Posición inicial del Texto enmascarado</param>
        /// <param name="largadaSeleccion">Largada del texto origen sin enmascarar</param>
        /// <returns></returns>
        int GetSelectionLenghtMaskedText(int posIni, int largadaSeleccion)
        {
            // Counts the '0' and '*' characters in the mask over the selected range. Text
            // positions line up with mask positions because Text is drawn from the mask. With mask
            // "00-00", a selection of 3 starting at 1 covers "2-3" and counts 2.
            if (IsMaskConfigured == false)
                return largadaSeleccion;

            
            int SelectionLengthEnmascarado = 0;
            for(int i=posIni;i<posIni+largadaSeleccion;i++)
            {
                char c = Mask[i];
                if (c == '*' || c == '0') SelectionLengthEnmascarado++;
            }
            return SelectionLengthEnmascarado;

        }
        /// <summary>
        /// Obtiene la posición del caracter del texto enmascarado en función de la posición del cursor del control
        /// </summary>
        /// <param name="posCursorTexto">Posición del cursor de texto</param>
        /// <returns></returns>
        int GetPosMaskedTextFromPosTexto(int posCursorTexto)
        {
            // Counts the slots before a Text position, giving an index in UnMaskedText. With mask
            // "00-00", position 3 gives 2. The position must not exceed the mask length.
            int posiciones = 0;
            if (IsMaskConfigured == false)
                return posCursorTexto;

            for (int posTexto = 0; posTexto < posCursorTexto; posTexto++)
            {
                #region Analizando el mask de control del textbox
                switch (Mask[posTexto])
                {
                    case '0':
                    case '*':
                        #region Es una palabra reservada, por lo tanto una posición de control
                        posiciones++;
                        #endregion
                        break;
                    default:
                        #region Literal, no se guarda
                        break;
                    #endregion

                }
                #endregion
            }

            return posiciones;
        }
        /// <summary>
        /// Indica si el caracter indicado es válido para la máscara actual del control
        /// </summary>
        /// <param name="caracter">Valor a verificar</param>
        /// <returns>Verdadeo si el valor es válido en la máscara del control, falso en caso contrario</returns>
        bool IsTextoValidoMascara(char caracter)
        {
            // Only the first '0' or '*' at or after the caret decides. Entero needs a digit and
            // any other kind accepts any character, whichever of the two slot symbols it is. When
            // no slot remains after the caret, the character is refused.
            for (int i = SelectionStart; i < Mask.Length; i++)
            {
                switch (Mask[i])
                {
                    case '0':
                    case '*':
                        #region Palabra reservada: 0 ó *
                        return (Tipo==enumTipo.Entero) ? Char.IsDigit(caracter) : true;
                    #endregion
                }
            }
            return false;
        }

        /// <summary>
        /// Obtiene la longitud máxima de UnMaskedText en función de la longitud máxima del Mask
        /// </summary>
        /// <returns></returns>
        int GetMaxLenghtUnMaskedText()
        {
            // The number of '0' and '*' slots in the mask, and so the longest UnMaskedText
            // allowed: "00-00" gives 4, and no mask gives 0.
            int posiciones = 0;
            if (!string.IsNullOrEmpty(Mask))
            {
                for (int i = 0; i < Mask.Length; i++)
                {
                    #region Analizando el mask de control del textbox
                    switch (Mask[i])
                    {
                        case '0':
                        case '*':
                            #region Es una palabra reservada, por lo tanto una posición de control
                            posiciones++;
                            #endregion
                            break;
                        default:
                            #region Literal, no se guarda
                            break;
                        #endregion

                    }
                    #endregion
                }
            }

            return posiciones;
        }
        #endregion

        #endregion
    }
}
