/*
 * Shows a single store-name box and reports when the user has finished entering a valid name.
 * Initialize must run before the user can finish, because the finish step calls Validar on the
 * model it stores. Pressing Return when leaving the name box and clicking the accept button both
 * lead to the same finish step. That step raises OnEdicionFinalizada only when validation passes,
 * and otherwise puts focus back in the name box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Model;

namespace DRADEVO.Modules.BackOffice
{
   /// <summary>
   /// Interaction logic for FrameNuevaTienda.xaml
   /// </summary>
   public partial class FrameNuevaTienda : UserControl, IFrameNuevaTienda, IRegion
   {
      /// <summary>
      /// Set only by Initialize; FinalizarEdicionTienda reads it to validate the entered name.
      /// </summary>
      private IModelTienda model;

      public FrameNuevaTienda()
      {
         InitializeComponent();
         // The name box raises OnExitPorTeclado when the user leaves it by keyboard; the handler
         // below acts on Return only.
         this.tBoxNombre.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tBoxNombre_OnExitPorTeclado);
         // Captions are filled in the Loaded handler rather than here, so Strings is read when the
         // control is first shown.
         this.Loaded += new RoutedEventHandler(FrameNuevaTienda_Loaded);
      }

      void FrameNuevaTienda_Loaded(object sender, RoutedEventArgs e)
      {
         this.tbNombreTienda.Text = Strings.Get("sEntreNombreTienda");
         this.btNext.Content = Strings.Get("sAceptar");   
      }
      
      #region PUBLIC METHODS

      public void Initialize(IModelTienda model)
      {
         this.model = model;        
         // Focus goes to the name box once the model is in place, so typing can start immediately.
         HelperView.SetFocus(tBoxNombre);         
      }
      #endregion

      #region PRIVATE METHODS
      
      private void tBoxNombre_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
      {
         // Other keys that leave the box are ignored, so only Return or the button can finish
         // editing.
         if(e.Key == Key.Return)
         {
            this.FinalizarEdicionTienda();
         }
      }

      private void btNext_Click(object sender, RoutedEventArgs e)
      {
         this.FinalizarEdicionTienda();
      }

      private void FinalizarEdicionTienda()
      {
         // On failed validation no event is raised and focus returns to the name box so the user
         // can correct it.
         if (this.model.Validar() == true)
         {
            this.SendOnEdicionFinalizada();
         }
         else
         {
            HelperView.SetFocus(tBoxNombre);            
         }
      }

      #endregion

      #region Miembros de IFrameNuevaTienda

     public event EventHandler<EventArgs> OnEdicionFinalizada;
      private void SendOnEdicionFinalizada()
      {
         // The null check covers the case with no subscribers, when the event field is null and
         // invoking it would throw.
         if (this.OnEdicionFinalizada != null)
            this.OnEdicionFinalizada(this, new EventArgs());
      }
      #endregion 

      #region Miembros de IRegion

      /// <summary>
      /// Explicit interface implementation that forwards to the control's own DataContext, so a
      /// context set through IRegion is the one the XAML bindings see.
      /// </summary>
      object IRegion.DataContext
      {
         get
         {
            return this.DataContext;
         }
         set
         {
            this.DataContext = value;
         }
      }
      #endregion
   }
}
