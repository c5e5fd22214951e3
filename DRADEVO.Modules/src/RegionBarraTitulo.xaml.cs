/*
 * Title bar control whose exit button raises OnClose. Its title text and menu-icon flag are
 * dependency properties, so they can be set or bound from XAML. The title text and the exit button
 * use the control itself as their DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Lógica de interacción para RegionBarraTitulo.xaml
    /// </summary>
    public partial class RegionBarraTitulo : UserControl
    {

        public RegionBarraTitulo()
        {
            InitializeComponent();
            // Bindings inside these two elements resolve against this control rather than against
            // an inherited DataContext.
            tbTitulo.DataContext = this;
            btSalir.DataContext = this;

            btSalir.Click += new RoutedEventHandler(btSalir_Click);
        }

        public event EventHandler OnClose;

        private void btSalir_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers, a click does nothing.
            if (OnClose != null)
            {
                OnClose(this, new System.EventArgs());
            }
        }

        #region DependencyProperties

        public static readonly DependencyProperty TituloProperty =
            DependencyProperty.Register("Titulo", typeof(string), typeof(RegionBarraTitulo));

        /// <summary>
        /// Establece el título de la barra de título
        /// </summary>
        public string Titulo
        {
            get { return (string)GetValue(TituloProperty); }
            set { SetValue(TituloProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowMenuIconProperty =
           DependencyProperty.Register("ShowMenuIcon", typeof(bool), typeof(RegionBarraTitulo));

        /// <summary>
        /// Establece si se muestra el icono de menu
        /// </summary>
        public bool ShowMenuIcon
        {
            get { return (bool)GetValue(ShowMenuIconProperty); }
            set { SetValue(ShowMenuIconProperty, value); }
        }


        #endregion


    }
}
