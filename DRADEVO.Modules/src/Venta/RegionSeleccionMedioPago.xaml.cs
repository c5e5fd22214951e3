/*
 * Payment method selection region: a localized heading over a list box whose item selections are
 * forwarded unchanged through OnMedioPagoSeleccionado. Visibility is driven through
 * IsRegionVisible, which maps true to Visible and false to Collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Utils;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    public partial class RegionSeleccionMedioPago : UserControl, IRegionSeleccionMedioPago
    {
        public bool isRegionVisible;

        public event ItemSelectedEventHandler OnMedioPagoSeleccionado;

        public RegionSeleccionMedioPago()
        {
            InitializeComponent();
            tbMediosPago.Text = Strings.Get("sMediosPago");
            listBox.ItemSelelected += new ItemSelectedEventHandler(listBox_ItemSelelected);
        }

        /// <summary>
        /// Passes the list box's own event args on, with this region as sender; with no subscriber
        /// the selection is dropped.
        /// </summary>
        void listBox_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            if (OnMedioPagoSeleccionado != null) {
                OnMedioPagoSeleccionado(this, e);
            }
        }

        /// <summary>
        /// The Visibility change is applied only when the flag changes; the field starts false
        /// while the control keeps its initial visibility until the first assignment of true.
        /// </summary>
        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value) {
                    isRegionVisible = value;
                    if (isRegionVisible) {
                        this.Visibility = System.Windows.Visibility.Visible;
                    } else {
                        this.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
