/*
 * Time-attendance view with a searchable user list, a list of entry records for the chosen user,
 * and a pop-up selector for date, hour and minute that sets a record's exit time. Typing in
 * tbEntrada filters users through the model, and selecting a user loads that user's entry records.
 * Opening the edit or exit panel of a record that is not active shows the selector, filled with
 * the record's exit time or with the current time. Accepting, or finishing date entry, hides the
 * selector, clamps hour and minute, and passes the combined date and time to the model's
 * RegistrarSalida. The hour and minute boxes move focus forward on their own as digits are typed,
 * and isNormalizandoHora suppresses this while code writes to them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using DRADEVO.Controls;
using System.Windows.Input;

namespace DRADEVO.Modules.ControlPresencia
{
	/// <summary>
	/// Interaction logic for RegionControlPresencia.xaml
	/// </summary>
	public partial class RegionControlPresencia : UserControl, IRegionControlPresencia
    {
        /// <summary>
        /// True while code writes the hour and minute boxes, so their TextChanged handlers do not
        /// move focus.
        /// </summary>
        private bool isNormalizandoHora = false;

        public RegionControlPresencia()
		{
			this.InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.ListBoxUsuarios.ItemSelelected += new ItemSelectedEventHandler(ListBoxUsuarios_ItemSelelected);
            this.tbEntrada.TextChanged += new System.Windows.Controls.TextChangedEventHandler(tbEntrada_TextChanged);
            this.ListBoxRegistrosEntrada.ItemSelelected += new ItemSelectedEventHandler(ListBoxRegistrosEntrada_ItemSelelected);
            this.inputFechaTeclado.OnEditionFinished += new EventHandler<InputFechaTecladoFinishedEventArgs>(inputFechaTeclado_OnEditionFinished);


            this.BarraTitulo.Titulo= Strings.Get("sControlPresencia");
            this.tbBusqueda.Text = Strings.Get("sEntreAquiSuBusqueda");
            this.tbTituloEntradaSalida.Text = Strings.Get("sHistorialEntradaSalida");
            this.tbTituloEntradaFecha.Text = Strings.Get("sFechaSalida");
            this.tbTituloEntradaHora.Text = Strings.Get("sHoraSalida");
            this.btAceptar.Content = Strings.Get("sAceptar");
            
		}

        /// <summary>
        /// Creates a new model on every call and rebinds the DataContext and both lists to it. The
        /// selector starts hidden and focus goes to the search box.
        /// </summary>
        public void Inicializar() 
        {
           this.Model = new ModelControlPresencia();
           this.Model.Inicializar();
           this.DataContext = this.Model;
           this.ListBoxUsuarios.ItemsSource = this.Model.SourceUsuarios;
           this.ListBoxRegistrosEntrada.ItemsSource = this.Model.SourceRegistrosEntrada;
           HideRegionSelectorFecha();
           HelperView.SetFocus(this.tbEntrada);
           
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnClosed();
        }

        /// <summary>
        /// Null until Inicializar runs; the handlers check it before using it.
        /// </summary>
        public IModelControlPresencia Model { get; private set; }
        
        void ListBoxUsuarios_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            Usuario usuario = e.Value as Usuario;
            if ((usuario != null) && (this.Model != null))
                this.Model.LoadRegistrosEntrada(usuario.IdUsuario);
        }

      
        void tbEntrada_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if(this.Model != null)
                this.Model.Filtrar(this.tbEntrada.Text);
        }

        void ListBoxRegistrosEntrada_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
           RegistroEntrada registroEntrada =  e.Value as RegistroEntrada;
           // Only clicks on the two named panels open the selector. A selection with no panel name
           // does nothing.
           if (!String.IsNullOrEmpty(e.NameSelectedPanel))
           {
               switch (e.NameSelectedPanel)
               {
                   case "PanelEditarRegistro":
                   case "spSalida":
                       // Records that are still active cannot have their exit time edited here.
                       if ((registroEntrada != null) && !registroEntrada.IsRegistroActivo)
                       {
                           this.ShowRegionSelectorFecha(registroEntrada);
                       }
                       break;
               }

               
           }
        }

        void ShowRegionSelectorFecha(RegistroEntrada registroEntrada)
        {
            if (registroEntrada != null)
            {
                this.regionSelectorFecha.Visibility = System.Windows.Visibility.Visible;
                this.regionSelectorFecha.Show();
                // MinValue means no exit time has been recorded. For example, such a record opens
                // the selector at the current date and time.
                DateTime fecha = registroEntrada.FechaSalida != DateTime.MinValue ? registroEntrada.FechaSalida : DateTime.Now;
                this.inputFechaTeclado.SetFecha(fecha);
                try
                {
                    // Without the flag, writing a two-digit hour such as "14" would make
                    // tBoxHora_TextChanged jump focus to the minutes box.
                    this.isNormalizandoHora = true;
                    this.tBoxHora.UnMaskedText = fecha.Hour.ToString();
                    this.tBoxMinuto.UnMaskedText = fecha.Minute.ToString();
                }
                finally 
                {
                    this.isNormalizandoHora = false;
                }
                HelperView.SetFocus(this.tBoxHora);
            }
        }

        void HideRegionSelectorFecha()
        {
            this.regionSelectorFecha.Visibility = System.Windows.Visibility.Collapsed;
            this.regionSelectorFecha.Hide();
        }

        void inputFechaTeclado_OnEditionFinished(object sender, InputFechaTecladoFinishedEventArgs e)
        {
            this.FinalizarEdicionFecha();
        }

        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            this.FinalizarEdicionFecha();
        }

        void FinalizarEdicionFecha()
        {
            this.HideRegionSelectorFecha();
            // The selector is hidden even when nothing gets saved.
            if ((this.Model == null) || (this.Model.SourceRegistrosEntrada == null))
                return;
            // Takes the record at the list source's current position, not a record passed in from
            // the click.
            RegistroEntrada registroEntrada = this.Model.SourceRegistrosEntrada.Current as RegistroEntrada;
            if (registroEntrada != null)
            {
                IInputFechaTeclado inputFecha = this.inputFechaTeclado;
                // Clamping first keeps the values valid for the DateTime constructor. For example,
                // hour "27" becomes 23 and an empty minute becomes 0.
                this.NormalizarHora();
                int hora = 0;
                int minuto = 0;
                // When parsing fails, TryParse sets the value to 0.
                int.TryParse(this.tBoxHora.UnMaskedText, out hora);
                int.TryParse(this.tBoxMinuto.UnMaskedText, out minuto);
                DateTime fecha = inputFecha.GetFecha();
                // Only the date part of the keyboard input is used, and seconds are always 0.
                DateTime fechaCompleta = new DateTime(fecha.Year, fecha.Month, fecha.Day, hora, minuto, 0);
                this.Model.RegistrarSalida(registroEntrada, fechaCompleta);
            }
        }

        private void tBoxMinuto_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return in the minute box moves keyboard focus to the date input.
                this.inputFechaTeclado.SetKeyBoardFocus();
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.NormalizarHora();
        }
        
        /// <summary>
        /// Replaces only values above the maximum, so 75 minutes becomes 59, and writes 0 into
        /// empty boxes. Text that does not parse counts as 0 and is left unchanged.
        /// </summary>
        void NormalizarHora()
        {
            try
            {
                this.isNormalizandoHora =true;
                if (!string.IsNullOrEmpty(this.tBoxHora.UnMaskedText))
                {
                    int hora = 0;
                    int.TryParse(this.tBoxHora.UnMaskedText, out hora);
                    if (hora > 23)
                    {
                        this.tBoxHora.UnMaskedText = "23";
                    }
                }
                else
                {
                    this.tBoxHora.UnMaskedText = "0";
                }

                if (!string.IsNullOrEmpty(this.tBoxMinuto.UnMaskedText))
                {
                    int minuto = 0;
                    int.TryParse(this.tBoxMinuto.UnMaskedText, out minuto);
                    if (minuto > 59)
                    {
                        this.tBoxMinuto.UnMaskedText = "59";
                    }
                }
                else
                {
                    this.tBoxMinuto.UnMaskedText = "0";
                }
            }
            finally 
            {
                this.isNormalizandoHora = false;
            }
            
        }

        private void tBoxHora_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.isNormalizandoHora || string.IsNullOrEmpty(this.tBoxHora.UnMaskedText))
                return;
            // A single first digit from 3 to 9 cannot begin a valid two-digit hour, so focus jumps
            // to the minutes box. A 0, 1 or 2 waits for a second digit: "2" waits and "5" jumps.
            // Two or more digits always jump.
            if(this.tBoxHora.UnMaskedText.Length < 2)
            {
                int hora = 0;
                int.TryParse(this.tBoxHora.UnMaskedText, out hora);
                if (hora >= 3)
                {
                    HelperView.SetFocus(this.tBoxMinuto);
                }
            }
            else
            {
                HelperView.SetFocus(this.tBoxMinuto);
            }
            
        }

        private void tBoxMinuto_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.isNormalizandoHora || string.IsNullOrEmpty(this.tBoxMinuto.UnMaskedText))
                return;
            if (this.tBoxMinuto.UnMaskedText.Length < 2)
            {
                int minuto = 0;
                int.TryParse(this.tBoxMinuto.UnMaskedText, out minuto);
                // Same rule for minutes: a first digit from 6 to 9 cannot begin a valid minute, so
                // focus moves to the date input at once.
                if (minuto >= 6)
                {
                    this.inputFechaTeclado.SetKeyBoardFocus();
                }
            }
            else
            {
                this.inputFechaTeclado.SetKeyBoardFocus();
            }
            
        }
        #region OnClose

        /// <summary>
        /// Raised through SendOnClosed when the title bar's close action fires.
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;

        void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }
        #endregion




        #region IRegion Members

        /// <summary>
        /// Explicit interface member that forwards to the control's own DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion
    }
}
