/*
 * Hosts a FrameConsultaVentas inside a titled view and, when the title bar is closed, forwards the
 * close to the controller found in DataContext. Children gives access to the root panel of the
 * view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DRADEVO.Recursos;
using DRADEVO.Base;

namespace DRADEVO.Modules.ConsultaVentas
{
    /// <summary>
    /// Interaction logic for ViewConsultaVentas.xaml
    /// </summary>
    public partial class ViewConsultaVentas : UserControl, IViewConsultaVentas
    {
        private FrameConsultaVentas frameConsultaVentas;

        /// <summary>
        /// Uses an as cast, so it is null when DataContext is not an IControllerConsultaVentas.
        /// </summary>
        private IControllerConsultaVentas Controller
        {
            get
            {
                return DataContext as IControllerConsultaVentas;
            }
        }

        public ViewConsultaVentas()
        {
            this.InitializeComponent();
            BarraTitulo.Titulo = Strings.Get( "sConsultaVentas" );
            BarraTitulo.OnClose += new EventHandler( BarraTitulo_OnClose );

            frameConsultaVentas = new FrameConsultaVentas();
            Host.Content = frameConsultaVentas;
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Relies on DataContext holding the controller; if it does not, Controller is null and
            // this call throws.
            Controller.Close( null );
        }

        #region IView Members

        public UIElementCollection Children
        {
            get { return root.Children; }
        }
        #endregion
    }
}
