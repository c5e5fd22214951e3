/*
 * Main-window toolbar that fills its right and left sub-toolbars from ComandosDerecha and
 * ComandosIzquierda whenever OnComandosChanged fires, and forwards a command chosen on either side
 * through SendComandoSelected.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Controls;


namespace DRADEVO.Modules
{
    /// <summary>
    /// Barra de herramientas de la ventana principal.
    /// </summary>
    public partial class ToolbarPrincipal : ToolBarDouble, IToolBarPrincipal
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ToolbarPrincipal()
        {
            InitializeComponent();

            // These subscriptions come after InitializeComponent because the named sub-toolbars
            // are assigned when the XAML loads.
            OnComandosChanged += new EventHandler<EventArgs>(ToolbarPrincipal_OnComandosChanged);
            ToolBarDerecha.ComandoSelected += Toolbar_ComandoSelected;
            ToolBarIzquierda.ComandoSelected += Toolbar_ComandoSelected;
        }

        void ToolbarPrincipal_OnComandosChanged(object sender, EventArgs e)
        {
            // ItemsSource is reassigned on every change, so the sub-toolbars show the current
            // lists rather than those present at construction.
            ToolBarDerecha.ItemsSource = ComandosDerecha;
            ToolBarIzquierda.ItemsSource = ComandosIzquierda;
        }
        
        /// <summary>
        /// Both sub-toolbars share this handler, so listeners see one event whichever side was
        /// used.
        /// </summary>
        void Toolbar_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            SendComandoSelected(e.Comando);
        }



    }
}
