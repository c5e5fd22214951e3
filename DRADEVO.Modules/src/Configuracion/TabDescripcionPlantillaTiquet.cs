/*
 * Tab that shows a template's description. It sets its localized label on construction and lets a
 * parent move keyboard focus into the description box through SetFocusEnDescripcion.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
   /// <summary>
   /// Interaction logic for TabDescripcionPlantillaTiquet.xaml
   /// </summary>
   public partial class TabDescripcionPlantillaTiquet : UserControl
   {
     
      public TabDescripcionPlantillaTiquet()
      {
         InitializeComponent();
         this.tbDescripcion.Text = Strings.Get("sDescripcion");
      }

      public void SetFocusEnDescripcion()
      {
         // Uses the shared HelperView focus routine, the same one FrameNuevaTienda uses for its
         // name box.
         DRADEVO.Base.HelperView.SetFocus(this.tBoxDescripcion);
      }
   }
}
