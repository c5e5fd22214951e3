/*
 * Ticket area of the point-of-sale screen, with two buttons that act on the sale model reached
 * through the controller in DataContext. The seller button clears the scale display, unlocks the
 * current sale and moves the sale process to the Cobro state. The varios button tells the sale
 * model that miscellaneous articles were chosen. IsRegionVisible shows or collapses the control.
 */
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Interaction logic for RegionTiquetVentaTPV.xaml
    /// </summary>
    public partial class RegionTiquetVentaTPV : UserControl, IRegionTiquetVentaTPV
    {
        /// <summary>
        /// Starts false. The constructor does not touch Visibility, so the control's initial
        /// visibility is whatever the XAML gives it.
        /// </summary>
        private bool isRegionVisible = false;

        #region CREACION --------------------------------------------------------

        /// <summary>
        /// RegionTiquetVentaTPV
        /// </summary>
        public RegionTiquetVentaTPV()
        {
            InitializeComponent();
            this.btSeleccionVendedor.Content = Strings.Get("sASeleccionVendedor");
            this.btVentaVarios.Content = Strings.Get("sArticulosVarios");
            this.btSeleccionVendedor.Click += new RoutedEventHandler(btSeleccionVendedor_Click);
            this.btVentaVarios.Click += new RoutedEventHandler(btVentaVarios_Click);
        }

        #endregion

        #region PROPIEDADES -----------------------------------------------------

        /// <summary>
        /// Controller asociado
        /// </summary>
        public IControllerVenta Controller
        {
            // The DataContext is cast directly, so it must hold an IControllerVenta when a button
            // is clicked.
            get { return (IControllerVenta)this.DataContext; }
        }

        /// <summary>
        /// Region visible
        /// </summary>
        public bool IsRegionVisible
        {
            get { return this.isRegionVisible; }
            set
            {
                // Visibility is touched only when the flag actually changes, so setting false
                // first collapses the control.
                if (this.isRegionVisible != value)
                {
                    this.isRegionVisible = value;
                    if (this.isRegionVisible)
                    {
                        this.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        this.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        #endregion

        #region EVENTOS ---------------------------------------------------------

        /// <summary>
        /// Boton seleccion vendedor
        /// </summary>
        private void btSeleccionVendedor_Click(object sender, RoutedEventArgs e)
        {
            //*********************************************
            // Limpiamos el display de la balanza
            //*********************************************
            this.Controller.ModelVenta.ModelScale.Scale.ClearDisplay();

            //*********************************************
            // Desbloqueamos la venta
            //*********************************************
            this.Controller.ModelVenta.DesbloquearCurrentVenta();

            //*********************************************
            // Actualizamos la vista
            //*********************************************
            this.Controller.ModelVenta.Proceso.Estado = EstadoVenta.Cobro;
        }

        /// <summary>
        /// Boton venta varios
        /// </summary>
        private void btVentaVarios_Click(object sender, RoutedEventArgs e)
        {
            // The sale model decides what choosing miscellaneous articles does; this control only
            // forwards the click.
            this.Controller.ModelVenta.ArticulosVariosSeleccionado();            
        }

        #endregion
    }
}
