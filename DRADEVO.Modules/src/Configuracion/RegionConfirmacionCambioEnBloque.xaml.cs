 
/*
 * User control whose accept and cancel buttons get their captions from the localized Strings table
 * when the control is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Controls;
using DRADEVO.Utils;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionConfirmacionCambioEnBloque : UserControl
    {
        public RegionConfirmacionCambioEnBloque()
        {
            InitializeComponent();
            // The captions are set after InitializeComponent because the button fields are only
            // assigned once the XAML has been loaded.
            btAceptarCambioEnBloque.Content = Strings.Get("sCambiar");
            btCancelarCambioEnBloque.Content = Strings.Get("sCancelar");
        }

        public void Hide()
        {
        }

        private void btCancelarCambioEnBloque_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btAceptarCambioEnBloque_Click(object sender, RoutedEventArgs e)
        {
        }

    }
}
