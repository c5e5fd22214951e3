/*
 * Binds a list box to a new Model.SourceValoresCodigoBarras and re-raises its ItemSelelected event
 * as ItemSelected, with this panel as sender. UnSellectAll passes straight to that collection.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelInicialesEAN13 : UserControl
    {

        public event Base.ItemSelectedEventHandler ItemSelected;

        public void UnSellectAll()
        {
            this.valores.UnSellectAll();
        }

        private Model.SourceValoresCodigoBarras valores;

        public PanelInicialesEAN13()
        {
            InitializeComponent();

            valores = new Model.SourceValoresCodigoBarras();
            ListBox.ItemsSource = valores;
            ListBox.ItemSelelected += ListBox_ItemSelelected;           
        }

        private void ListBox_ItemSelelected(object sender, Base.ItemSelectedEventArgs e)
        {
            // Nothing is raised when no one has subscribed. The list box's event args are passed
            // on unchanged.
            if (ItemSelected != null)
            {
                ItemSelected(this, e);
            }
        }
    }
}
