/*
 * Edits the properties of one presentación through an IModelEdicionPresentacion supplied to
 * Initialize. The model is kept in a field and pinned as the DataContext, and the change handler
 * undoes any later change of DataContext. Initialize also sets the radio buttons from the current
 * presentación, and their click handlers write the choice back. Clicks on display position and
 * proportion write straight to CurrentPresentacion. Leaving the editor by keyboard and check box
 * clicks call the model's Guardar.
 */
namespace DRADEVO.Modules
{
    using System.Windows;
    using System.Windows.Controls;
    using DRADEVO.Base;
    using DRADEVO.Entities;
    using DRADEVO.Model;
    using Recursos;
    using DRADEVO.Controls;

    /// <summary>
    /// Marco de edición de las propiedades de una presentación de la pantalla trasera.
    /// </summary>
    public partial class FrameEdicionPresentacion : UserControl, IFrameEdicionPresentacion
    {
        /// <summary>
        /// The model this frame is pinned to. It is null until Initialize runs, and each handler
        /// that uses it checks for null first.
        /// </summary>
        private IModelEdicionPresentacion model;

        public FrameEdicionPresentacion()
        {
            this.InitializeComponent();            
            // Registered before any Initialize, so from then on DataContext can hold only the
            // stored model.
            this.DataContextChanged += FrameEdicionPresentacion_DataContextChanged;
            this.tBoxIntervaloEntreDiapositivas.LostFocus += tBoxIntervaloEntreDiapositivas_LostFocus;

            // Textos //
            this.tbDescripcion.Text = Strings.Get("sDescripcion");
            this.tbIntervaloEntreDiapositivas.Text = Strings.Get("sIntervaloEntreDiapositivas");
            this.chkMostrarVentaEnSubTotal.Content = Strings.Get("sMostrarTiquetSubTotal");
            this.chkMostrarVentaEnModoTPV.Content = Strings.Get("sMostrarTiquetModoTPV");
            this.chkTransicionEntreDiapositivas.Content = Strings.Get("sTransicionEntreDiapositivas");

            // Proporción pantalla //
            this.tbTituloProporcionPantalla.Text = Strings.Get("sProporcionPantalla");
            this.rbProporcion16x9.Content = Strings.Get("sProporcion16x9");
            this.rbProporcion4x3.Content = Strings.Get("sProporcion4x3");

            // Posición display //
            this.tbTituloPosicionDisplay.Text = Strings.Get("sPosicionDisplay");
            this.rbPosicionDisplayArriba.Content = Strings.Get("sArriba");
            this.rbPosicionDisplayAbajo.Content = Strings.Get("sAbajo");
        }

        private void FrameEdicionPresentacion_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting the stored model back raises this event once more, after which the value
            // matches and no further change occurs. Before Initialize this forces DataContext back
            // to null.
            this.DataContext = this.model;
        }

        public void Initialize(IModelEdicionPresentacion model)
        {
            // The field must be set before DataContext, because setting DataContext runs the
            // change handler, which would otherwise restore the previous model.
            this.model = model;
            this.DataContext = model;

            // With no model or no current presentación, the radio buttons keep whatever state they
            // already had.
            if (model != null && model.CurrentPresentacion != null)
            {
                VerticalAlignment posicionDisplay = model.CurrentPresentacion.PosicionDisplay;
                ProporcionPantalla proporcionPantalla = model.CurrentPresentacion.ProporcionPantalla;

                //Radio buttons para posicion display //
                this.rbPosicionDisplayAbajo.IsChecked = posicionDisplay == System.Windows.VerticalAlignment.Bottom;
                this.rbPosicionDisplayArriba.IsChecked = posicionDisplay == System.Windows.VerticalAlignment.Top;

                //Radio buttons para proporción pantalla //
                this.PanelSelectorProporcionesPantalla.IsEnabled = this.model.CurrentPresentacion.Diapositivas.Count == 0;
                this.PanelSelectorProporcionesPantalla.Opacity = this.model.CurrentPresentacion.Diapositivas.Count == 0 ? 1 : 0.17;
                this.rbProporcion16x9.IsChecked = proporcionPantalla == ProporcionPantalla.Pantalla16x9;
                this.rbProporcion4x3.IsChecked = proporcionPantalla == ProporcionPantalla.Pantalla4x3;
            }
        }

        public void SetFocusEdicionDescripcion()
        {
            HelperView.SetFocus(this.tBoxDescripcion);
        }

        /// <summary>
        /// Saves through the model when editing is left by keyboard, and does nothing before
        /// Initialize.
        /// </summary>
        private void Edicion_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (this.model != null)
            {
                this.model.Guardar();
            }                
        }

        private void tBoxIntervaloEntreDiapositivas_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.model != null && this.model.CurrentPresentacion != null)
            {
                // Asks the presentación to refresh its interval value once the user leaves the
                // box.
                this.model.CurrentPresentacion.RefreshIntervaloEntreDiapositivas();
            }
        }

        /// <summary>
        /// Saves through the model on each click, provided a model is present.
        /// </summary>
        private void Check_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null)
            {
                this.model.Guardar();
            }
        }

        // Seleccion posición Display //
        private void rbPosicionDisplayArriba_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null && this.model.CurrentPresentacion != null)
            {
                // Writes straight to the presentación; no Guardar call follows in this handler.
                this.model.CurrentPresentacion.PosicionDisplay = VerticalAlignment.Top;
            }
        }

        private void rbPosicionDisplayAbajo_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null && this.model.CurrentPresentacion != null)
            {
                this.model.CurrentPresentacion.PosicionDisplay = VerticalAlignment.Bottom;
            }
        }

        // Selección proporción pantalla //
        private void rbProporcion16x9_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null && this.model.CurrentPresentacion != null)
            {
                // Like the display position handlers, this sets the value on the presentación
                // without calling Guardar.
                this.model.CurrentPresentacion.ProporcionPantalla = ProporcionPantalla.Pantalla16x9;
            }
        }

        private void rbProporcion4x3_Click(object sender, RoutedEventArgs e)
        {
            if (this.model != null && this.model.CurrentPresentacion != null)
            {
                this.model.CurrentPresentacion.ProporcionPantalla = ProporcionPantalla.Pantalla4x3;
            }
        }
    }
}
