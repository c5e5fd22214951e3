/*
 * Navigation bar for the installation steps. Four buttons with localized captions (help, back,
 * continue, cancel) share one click handler. That handler maps the clicked button to an
 * OpcionNavegacion value and raises OnOpcionSeleccionada with it. The bar keeps no step state;
 * listeners decide what each option does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Instalacion
{
   /// <summary>
   /// Carries the chosen option to OnOpcionSeleccionada listeners; the value can only be set
   /// through the constructor.
   /// </summary>
   public class OpcionNavegacionEventArgs : EventArgs
   {
      public OpcionNavegacionEventArgs(OpcionNavegacion opcion)
      {
         this.Opcion = opcion;
      }
      public OpcionNavegacion Opcion { private set; get; }
   }

   /// <summary>
   /// Interaction logic for RegionNavegadorInstalacion.xaml
   /// </summary>
   public partial class RegionNavegadorInstalacion : UserControl, IRegionNavegadorInstalacion
   {
      public RegionNavegadorInstalacion()
      {
         InitializeComponent();
         this.botAyuda.Content = Strings.Get("sAyuda");
         this.botAnterior.Content = Strings.Get("sAnterior");
         // The continue button is captioned with sContinuar but reports OpcionNavegacion.Siguiente
         // when clicked.
         this.botSiguiente.Content = Strings.Get("sContinuar");
         this.botCancelar.Content = Strings.Get("sCancelar");
      }
      
      /// <summary>
      /// The button is identified by reference comparison with the four named buttons; a sender
      /// matching none of them raises nothing.
      /// </summary>
      private void OpcionSelectedClick(object sender, RoutedEventArgs e)
      {
         if (sender == this.botAyuda)
         {
            this.SendOpcionSeleccionada(OpcionNavegacion.Ayuda);
         }
         else if (sender == this.botAnterior)
         {
            this.SendOpcionSeleccionada(OpcionNavegacion.Anterior);
         }
         else if (sender == this.botCancelar)
         {
            this.SendOpcionSeleccionada(OpcionNavegacion.Cancelar);
         }
         else if (sender == this.botSiguiente)
         {
            this.SendOpcionSeleccionada(OpcionNavegacion.Siguiente);
         }
      }

      #region Miembros de IRegionNavegadorInstalacion
      
      public event EventHandler<OpcionNavegacionEventArgs> OnOpcionSeleccionada;      
      private void SendOpcionSeleccionada(OpcionNavegacion opcion)
      {
         // Skips raising when nobody has subscribed, since the event field is then null.
         if (this.OnOpcionSeleccionada != null)
            this.OnOpcionSeleccionada(this, new OpcionNavegacionEventArgs(opcion));
      }
      #endregion
   }
}
