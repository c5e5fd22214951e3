/*
 * Popup that lists print queue names and reports the one the user picks. Show loads the dictionary
 * from ServidorImpresion.GetPrintQueues, binds its keys to the list box and makes the popup
 * visible. Picking an item hides the panel and the control, then forwards the same event arguments
 * through PrinterSelected.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Printing;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for PopupSeleccionImpresora.xaml
    /// </summary>
    public partial class PopupSeleccionImpresora : UserControl
    {
        public PopupSeleccionImpresora()
        {
            InitializeComponent();
            // Wired once in the constructor, so Show can be called again without adding handlers.
            ListBoxPrinters.ItemSelected += new ItemSelectedEventHandler(ListBoxPrinters_ItemSelelected);
        }

        public void Show()
        {
            Dictionary<string, PrintQueue> lista = ServidorImpresion.GetPrintQueues();           
            // Only the name keys are bound, not the PrintQueue objects, so a subscriber gets back
            // a name and must look up the queue again.
            ListBoxPrinters.ItemsSource = lista.Keys;

            Panel.Show();
            this.Visibility = System.Windows.Visibility.Visible;
        }

        void ListBoxPrinters_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            Panel.Hide();
            this.Visibility = System.Windows.Visibility.Collapsed;

            // The popup closes even when nobody listens; the null check only guards raising the
            // event.
            if (PrinterSelected != null)
            {
                PrinterSelected(this, e);
            }
        }
        public event ItemSelectedEventHandler PrinterSelected;
    }
}
