/*
 * Regional settings panel with four lookups: keyboard culture, interface language, system date and
 * system time. Each lookup opens its own popup after closing the others. Inicializar must run
 * first: it creates the model, hooks its events, hands the date/time sub-model to the embedded
 * frame, and fills the lists and captions. Closing from the title bar asks the model to finish.
 * When the model raises OnConfiguracionFinalizada, the handlers are unhooked, the model is
 * dropped, and OnClosed reports whether the language changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
   /// <summary>
   /// Interaction logic for RegionConfiguracionRegional.xaml
   /// </summary>
   public partial class RegionConfiguracionRegional : UserControl, IRegionConfiguracionRegional
   {
      public RegionConfiguracionRegional()
      {
         InitializeComponent();
         BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
         // This handler is detached and reattached in lookUpFecha_Click, so it only sees date
         // picks made by the user.
         this.selectorFecha.DateSelectionChanged += new DateSelectionChangedEventHandler(selectorFecha_DateSelectionChanged);
         this.BarraTitulo.Titulo = Strings.Get("sConfiguracionRegional");
         this.tbTitle.Text = Strings.Get("sConfiguracion");
         this.tbTituloTeclado.Text = Strings.Get("sTeclado");
         this.tbTituloIdioma.Text = Strings.Get("sIdioma");
         this.tbTituloFecha.Text = Strings.Get("sFecha");
         this.tbTituloHora.Text = Strings.Get("sHora");
      }

      /// <summary>
      /// Assigned only in Inicializar and set back to null when configuration finishes; the
      /// handlers check it because UI events can still arrive after that.
      /// </summary>
      public IModelConfiguracionRegional Model { get; private set; }

      /// <summary>
      /// Exposes the named child frame through its interface for initialization, showing, hiding
      /// and disposal.
      /// </summary>
      public DRADEVO.Modules.Configuracion.IFrameConfiguracionFechaSistema FrameConfiguracionFechaSistema
      {
         get
         {
            return this.frameConfiguracionFechaSistema;
         }
      }
   
      #region PUBLIC

      public void Inicializar()
      {
         this.Model = new ModelConfiguracionRegional();
         // Hooked before Model.Inicializar is called.
         this.Model.OnConfiguracionFinalizada += new EventHandler<ClosedEventArgs>(Model_OnConfiguracionFinalizada);
         this.Model.Inicializar();

         this.Model.ModelFechaSistema.OnHoraRefreshed += new EventHandler<EventArgs>(ModelFechaSistema_OnHoraRefreshed);
         // The frame and this panel share ModelFechaSistema, so hour changes made in the frame
         // come back through OnHoraRefreshed.
         this.FrameConfiguracionFechaSistema.Inicializar(this.Model.ModelFechaSistema);
       
         //Cargamos la configuración del Teclado
         this.ListBoxCulturasTeclado.ItemsSource = this.Model.ModelIdioma.IdiomasDisponibles;
         // Same ordering as the language list below: the ItemSelected handler is attached only
         // after SelectedItem is set, so loading the current value does not call SetIdiomaTeclado.
         this.ListBoxCulturasTeclado.SelectedItem = this.Model.GetIdiomaTeclado();
         this.ListBoxCulturasTeclado.ItemSelected += new ItemSelectedEventHandler(ListBoxCulturasTeclado_ItemSelected);

         //Cargamos la configuración del Idioma
         this.ListBoxIdiomas.ItemsSource = this.Model.ModelIdioma.IdiomasDisponibles;
         this.ListBoxIdiomas.SelectedItem = this.Model.ModelIdioma.GetCurrentIdioma();
         //Hay que hacer este evento al final puesto que SelectedItem, dispara el evento 
         this.ListBoxIdiomas.ItemSelected += new ItemSelectedEventHandler(ListBoxIdiomas_ItemSelected);

         // All popups start hidden, and each caption is filled from the freshly loaded model.
         HidePopups();
         this.RefreshCaptionLookUpIdioma();
         this.RefreshCaptionLookUpTeclado();
         this.RefreshCaptionLookUpFecha();
         this.RefreshCaptionLookUpHora();
      }

      #endregion

      #region PRIVATE

      /// <summary>
      /// Closing only asks the model to finish. Unhooking and the OnClosed notification happen in
      /// Model_OnConfiguracionFinalizada when the model raises its event.
      /// </summary>
      private void BarraTitulo_OnClose(object sender, EventArgs e)
      {
         if(this.Model != null)
         {
            this.Model.Finalizar();
         }         
      }

      private void Model_OnConfiguracionFinalizada(object sender, ClosedEventArgs e)
      {
         if(this.Model != null)
         {
            // Removing with a new delegate works because delegates compare equal by target and
            // method. Clearing Model afterwards makes the other handlers skip their model work.
            this.Model.OnConfiguracionFinalizada -= new EventHandler<ClosedEventArgs>(Model_OnConfiguracionFinalizada);
            this.Model.ModelFechaSistema.OnHoraRefreshed -= new EventHandler<EventArgs>(ModelFechaSistema_OnHoraRefreshed);
            this.Model = null;
         }
         
         FrameConfiguracionFechaSistema.Dispose();
         this.DataContext = null;

         // A null Result counts as no language change; otherwise Result is read as a bool.
         bool isIdiomaChanged = e.Result != null && (bool)e.Result;
         SendOnClosed(isIdiomaChanged);
      }
    
      #endregion

      #region HORA Y FECHA

      /// <summary>
      /// Every lookup click calls this before showing its own popup, so at most one is visible at a
      /// time.
      /// </summary>
      private void HidePopups()
      {
         this.BalloonSeleccionTeclado.Hide();
         this.BalloonSeleccionIdioma.Hide();               
         this.BalloonSeleccionFecha.Hide();
         this.FrameConfiguracionFechaSistema.Hide();            
      }

      #endregion

      #region TECLADO

      private void lookUpTeclado_Click(object sender, EventArgs e)
      {
         HidePopups();
         this.BalloonSeleccionTeclado.Show();
      }

      private void ListBoxCulturasTeclado_ItemSelected(object sender, ItemSelectedEventArgs e)
      {
         if(this.Model != null)
         {
            Idioma idiomaTeclado = e.Value as Idioma;
            if (idiomaTeclado != null)
            {
               // SetIdiomaTeclado reports whether the culture actually changed, and only then is
               // the on-screen keyboard switched. The caption refresh and the popup hide run even
               // without a model.
               bool isCultureChanged = this.Model.SetIdiomaTeclado(idiomaTeclado);
               if (isCultureChanged == true)
               {
                  Teclado.SetCultura(idiomaTeclado.Cultura);
               }
            }  
         }
         
         this.RefreshCaptionLookUpTeclado();
         this.BalloonSeleccionTeclado.Hide();
      }

      /// <summary>
      /// The caption is empty when there is no model or no keyboard language.
      /// </summary>
      private void RefreshCaptionLookUpTeclado()
      {
         string caption = "";
         if (this.Model != null)
         {
            Idioma idiomaTeclado = this.Model.GetIdiomaTeclado();
            if (idiomaTeclado != null)
            {
               caption = idiomaTeclado.Descripcion;
            }
         }

         this.lookUpTeclado.Caption = caption;
      }
      #endregion

      #region IDIOMA
      
      private void lookUpIdioma_Click(object sender, EventArgs e)
      {
         HidePopups();
         this.BalloonSeleccionIdioma.Show();
      }
      
      private void ListBoxIdiomas_ItemSelected(object sender, ItemSelectedEventArgs e)
      {
         if(this.Model != null && this.Model.ModelIdioma != null)
         {
            Idioma idioma = e.Value as Idioma;
            if (idioma != null)
            {
               this.Model.ModelIdioma.SetCurrentCulture(idioma.Cultura, false);
            }
         }

         this.RefreshCaptionLookUpIdioma();
         this.BalloonSeleccionIdioma.Hide();
      }

      /// <summary>
      /// The caption falls back to empty when there is no model or no current language.
      /// </summary>
      private void RefreshCaptionLookUpIdioma()
      {
         string caption = "";
         if (this.Model != null)
         {
            Idioma idioma = this.Model.ModelIdioma.GetCurrentIdioma();
            if (idioma != null)
            {
               caption = idioma.Descripcion;
            }
         }
         
         this.lookUpIdioma.Caption = caption;
      }
      #endregion

      #region CALENDARIO

      private void lookUpFecha_Click(object sender, EventArgs e)
      {
         HidePopups();
         this.BalloonSeleccionFecha.Show();
         try
         {
            // The handler is detached while the picker is set programmatically, so setting
            // SelectedDate does not write the date back and close the popups. The finally block
            // reattaches it even if reading the date throws.
            this.selectorFecha.DateSelectionChanged -= new DateSelectionChangedEventHandler(selectorFecha_DateSelectionChanged);
            DateTime date = this.Model.ModelFechaSistema.GetFechaSistema();
            this.selectorFecha.VisibleMonth = date;
            this.selectorFecha.SelectedDate = date;
            this.selectorFecha.SetFechaInicioToCalendario(date);
            this.selectorFecha.SetFechaFinToCalendario(date);
         }
         finally
         {
            this.selectorFecha.DateSelectionChanged += new DateSelectionChangedEventHandler(selectorFecha_DateSelectionChanged);
         }
      }

      private void selectorFecha_DateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
      {
         // Only the first added date is applied. The popups close even when nothing was picked.
         if (e.AddedDates != null && e.AddedDates.Count > 0)
         {
            this.Model.ModelFechaSistema.SetFechaSistema(e.AddedDates[0]);
            this.RefreshCaptionLookUpFecha();
         }

         HidePopups();
      }

      private void RefreshCaptionLookUpFecha()
      {
         if (this.Model != null && this.Model.ModelFechaSistema != null)
         {
            DateTime date = this.Model.ModelFechaSistema.GetFechaSistema();
            // The format gives a two-digit day, the abbreviated month name from the application
            // culture in Strings.Cultura, and a four-digit year. Without a model the caption keeps
            // its previous text.
            lookUpFecha.Caption = date.ToString("dd MMM yyyy", DRADEVO.Recursos.Strings.Cultura.DateTimeFormat);            
         }                   
      }
      #endregion

      #region HORA

      private void lookUpHora_Click(object sender, EventArgs e)
      {
         HidePopups();
         this.FrameConfiguracionFechaSistema.Show();
      }

      /// <summary>
      /// Raised by ModelFechaSistema when its hour changes, including changes made from the
      /// embedded time frame.
      /// </summary>
      private void ModelFechaSistema_OnHoraRefreshed(object sender, EventArgs e)
      {
         RefreshCaptionLookUpHora();
      }

      /// <summary>
      /// Hour and minutes are read separately, each passed to FillTextWithCharacter with "0" and
      /// width 2, and joined with a colon. Without a model the caption is left unchanged.
      /// </summary>
      private void RefreshCaptionLookUpHora()
      {
         if (this.Model != null && this.Model.ModelFechaSistema != null)
         {
            string textHora;
            string textMinutos;

            int hora = this.Model.ModelFechaSistema.HoraSistema;
            textHora = hora.ToString();
            textHora = HelperString.FillTextWithCharacter(textHora, "0", 2);

            textMinutos = this.Model.ModelFechaSistema.MinutosSistema.ToString();
            textMinutos = HelperString.FillTextWithCharacter(textMinutos, "0", 2);

            lookUpHora.Caption = textHora + ":" + textMinutos;
         }
      }
      #endregion
      
      #region Miembros de IRegionConfiguracionRegional

      public event EventHandler<ClosedEventArgs> OnClosed;
      /// <summary>
      /// The flag comes from the model's finish result and tells listeners whether the interface
      /// language changed.
      /// </summary>
      private void SendOnClosed(bool isIdiomaChanged)
      {
         if (this.OnClosed != null)
            this.OnClosed(this, new ClosedEventArgs(isIdiomaChanged));
      }
      #endregion
      
   }
}
