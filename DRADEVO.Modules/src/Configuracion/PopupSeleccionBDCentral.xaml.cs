/*
 * Popup list of database names: SetDataBases replaces the list's items, Show reveals both the
 * control and its inner panel, and picking an item collapses the popup and forwards the same
 * selection arguments to OnItemSelected subscribers.
 */
using DRADEVO.Base;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PopupSeleccionBDCentral : UserControl
    {
        public event ItemSelectedEventHandler OnItemSelected;

        public PopupSeleccionBDCentral()
        {
            InitializeComponent();
            this.ListBox.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
        }

        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // The popup collapses before subscribers are notified, so each selection closes it
            // even when no one listens.
            this.Visibility = Visibility.Collapsed;
            if (this.OnItemSelected != null)
            {
                this.OnItemSelected(this, e);
            }
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
            this.Panel.Visibility = Visibility.Visible;
        }

        public void SetDataBases(List<string> dataBases)
        {
            this.ListBox.ItemsSource = dataBases;
        }
    }
}
