/*
 * Navigation bar for the packaging flow of a sale. It arranges its back button, title, prompt and
 * miscellaneous-items button according to one of three states. SetEstado stores the state and
 * rearranges the controls, and the back button reads the stored state to move the sale process one
 * step back. The miscellaneous button selects miscellaneous items and moves the process to the
 * units keypad state. IsRegionVisible maps to Visibility and writes it only when the value
 * changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
    public partial class RegionNavegadorEnvasado : UserControl, IRegionNavegadorEnvasado
    {
        public enum Estado
        {
            SeleccionVendedor,
            SeleccionArticulo,
            Envasado
        }

        /// <summary>
        /// Starts false. Visibility is written only when the property is set to a value different
        /// from this flag, so setting it to false first does nothing.
        /// </summary>
        private bool isRegionVisible;

        public RegionNavegadorEnvasado()
        {
            this.InitializeComponent();

            this.btAtras.Click += new RoutedEventHandler(this.btAtras_Click);
            this.btVentaVarios.Click += new RoutedEventHandler(this.btVentaVarios_Click);

            this.tbEnvasado.Text = Recursos.Strings.Get("sEnvasado");
            this.btVentaVarios.Content = Recursos.Strings.Get("sArticulosVarios");
        }
        
        public bool IsRegionVisible
        {
            get
            {
                return this.isRegionVisible;
            }
            set
            {
                if (this.isRegionVisible != value)
                {
                    this.isRegionVisible = value;
                    if (this.isRegionVisible)
                        this.Visibility = Visibility.Visible;
                    else
                        this.Visibility = Visibility.Collapsed;
                }
            }
        }

        public IControllerVenta Controller
        {
            // This is a direct cast, so a null DataContext gives null, which the back handler
            // checks. A DataContext of another type throws.
            get { return (IControllerVenta)DataContext; }
        }

        /// <summary>
        /// Holds SeleccionVendedor, the first enum member, until SetEstado is called; in that state
        /// the back button has no action.
        /// </summary>
        private Estado currentEstado; 
        public void SetEstado(Estado estado)
        {
            this.currentEstado = estado;

            switch (estado)
            {
                case Estado.SeleccionVendedor:
                    this.btAtras.Visibility = Visibility.Collapsed;
                    this.tbEnvasado.Visibility = Visibility.Visible;
                    this.tbSeleccione.Visibility = Visibility.Visible;
                    this.btVentaVarios.Visibility = Visibility.Collapsed;

                    this.tbSeleccione.Text = Recursos.Strings.Get("sSeleccioneVendedor");
                    break;
                case Estado.SeleccionArticulo:
                    this.btAtras.Visibility = Visibility.Visible;
                    // Hidden, unlike Collapsed, keeps the title's space, so the layout does not
                    // shift between states.
                    this.tbEnvasado.Visibility = Visibility.Hidden;
                    this.tbSeleccione.Visibility = Visibility.Visible;
                    this.btVentaVarios.Visibility = Visibility.Visible;

                    this.tbSeleccione.Text = Recursos.Strings.Get("sSeleccioneArticulo");
                    this.btAtras.Content = Recursos.Strings.Get("sASeleccionVendedor");
                    break;
                case Estado.Envasado:
                    this.btAtras.Visibility = Visibility.Visible;
                    this.tbEnvasado.Visibility = Visibility.Visible;
                    this.tbSeleccione.Visibility = Visibility.Hidden;
                    this.btVentaVarios.Visibility = Visibility.Collapsed;
                    this.btAtras.Content = Recursos.Strings.Get("sASeleccionArticulo");
                    break;
            }
        }

        private void btVentaVarios_Click(object sender, RoutedEventArgs e)
        {
            // Reachable only in the article-selection state, the only state in which SetEstado
            // makes this button visible.
            Controller.ModelVenta.ArticulosVariosSeleccionado();
            Controller.ModelVenta.Proceso.Estado = Model.EstadoVenta.VistaTecladoUdsDireccion;
        }

        private void btAtras_Click(object sender, RoutedEventArgs e)
        {
            // Back moves one step. From article selection it goes to SeleccionEnvasado; from
            // packaging it turns off auto-packaging and goes to PedirEnvasado. The seller state
            // has no back step, and its back button is collapsed.
            switch (this.currentEstado)
            {
                case Estado.SeleccionArticulo:
                    if (this.Controller != null)
                        this.Controller.ModelVenta.Proceso.Estado = Model.EstadoVenta.SeleccionEnvasado;
                    break;
                case Estado.Envasado:
                    if (this.Controller != null)
                    {
                        this.Controller.ModelVenta.Proceso.IsModoAutoEnvasado = false;
                        this.Controller.ModelVenta.Proceso.Estado = Model.EstadoVenta.PedirEnvasado;
                    }
                    break;
            }
        }
    }
}
