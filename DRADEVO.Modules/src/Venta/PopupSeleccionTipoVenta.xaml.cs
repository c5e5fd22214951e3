/*
 * Popup that lists sale types and reports the one picked. The list comes from the data service
 * found in the container. Picking an item hides the panel and passes the same event arguments on
 * through OnTipoVentaSelected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    public partial class PopupSeleccionTipoVenta : UserControl
    {
        public PopupSeleccionTipoVenta()
        {
            InitializeComponent();
            
            // The types are read once here, so later changes appear only in a newly created popup.
            var serv = Container.Instance.Get<IDataServiceTipoVenta>();
            IList<TipoVenta> tipos = serv.GetTiposVenta();
            ListBox.ItemsSource = tipos;
            ListBox.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
        }

        public void Show()
        {
            Panel.Visibility = Visibility.Visible; 
        }

        public void Hide()
        {
            Panel.Visibility = Visibility.Collapsed;
        }

        public event ItemSelectedEventHandler OnTipoVentaSelected;

        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            Hide();
            if (OnTipoVentaSelected != null)
                OnTipoVentaSelected(this, e);
        }

        /// <summary>
        /// The close button hides the panel without raising OnTipoVentaSelected.
        /// </summary>
        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

    }
}
