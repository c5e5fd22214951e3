/*
 * Preview region whose Controller comes from its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Utils;

namespace DRADEVO.Modules.Etiquetas
{
    public partial class RegionVistaPrevia : UserControl {
        public RegionVistaPrevia() {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(RegionVistaPrevia_Loaded);            
        }

        void RegionVistaPrevia_Loaded(object sender, RoutedEventArgs e) {

        }

        /// <summary>
        /// A direct cast: it throws when DataContext holds some other type and returns null when
        /// DataContext is null.
        /// </summary>
        public IControllerEtiqueta Controller {
            get {
                return (ControllerEtiqueta)DataContext;
            }
        }
    }
}
