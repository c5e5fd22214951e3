/*
 * Shows the totals box of a sale. The constructor fills four captions with localized text. While
 * the control is loaded, its root element is bound to the current document of the sale controller
 * found in DataContext.
 */
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    public partial class RegionCuadroTotales : UserControl
    {
        private IControllerVenta Controller
        {
            get
            {
                // The as cast yields null when DataContext is missing or of another type, and
                // Loaded then clears the binding.
                return DataContext as IControllerVenta;
            }
        }

        public RegionCuadroTotales()
        {
            InitializeComponent();

            //Multiidioma
            tbBruto.Text = Strings.Get("sBruto");
            tbDescuento.Text = Strings.Get("sDescuento");
            tbImpuestos.Text = Strings.Get("sImpuestos");
            tbTotalNeto.Text = Strings.Get("sTotalNeto");

            this.Loaded += new RoutedEventHandler(RegionCuadroTotales_Loaded);
            this.Unloaded += new RoutedEventHandler(RegionCuadroTotales_Unloaded);
        }

        private void RegionCuadroTotales_Loaded(object sender, RoutedEventArgs e)
        {
            // The document is read only on load. If the model later holds a different document,
            // the root keeps the old one until the control loads again.
            if (Controller != null)
                root.DataContext = Controller.ModelVenta.ModelDocumento.Documento;
            else
                root.DataContext = null;
        }

        private void RegionCuadroTotales_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing on unload releases the document binding while the control is off screen.
            root.DataContext = null;
        }

    }
}
