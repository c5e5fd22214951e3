/*
 * A user control whose constructor fills three text blocks with localized strings, and whose
 * Controller property returns the DataContext cast to IControllerEdicionArticulo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelComposicionArticulo : UserControl
    {
        public IControllerEdicionArticulo Controller
        {
            get
            {
                // The result is null when no DataContext is set or it doesn't implement the
                // interface, so callers must check it.
                return DataContext as IControllerEdicionArticulo;
            }
        }

        public PanelComposicionArticulo()
        {
            this.InitializeComponent();
            
            
            tbConsumoPreferente.Text = Strings.Get("sConsumoPreferente");
            tbDiasCaducidad.Text = Strings.Get("sDiasCaducidad");
            tbIngredientes.Text = Strings.Get("sIngredientes");
        
        }

    }
}
