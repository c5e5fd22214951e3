/*
 * Popup control that lists the two printer commands from ListaImpresoras. Picking an entry hides
 * the panel and then raises OnImpresoraSelected with the chosen Comando. The close button only
 * hides the panel. Callers place the popup with SetPosition and show it with Show.
 */
using System.Windows.Controls;
using System.Windows;
using DRADEVO.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PopupSeleccionTipoImpresora : UserControl
    {
        private ListaImpresoras impresoras;

        public PopupSeleccionTipoImpresora()
        {
            InitializeComponent();
            impresoras = new ListaImpresoras();
            ListBox.ItemsSource = impresoras;
            // Hooking ItemSelected once in the constructor means every selection in the list goes
            // through ListBox_ItemSelected.
            ListBox.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
        }

        /// <summary>
        /// The control is anchored to the top-left corner, so the margin works as an absolute
        /// offset in the parent. For example, (120, 40) places it 120 units right and 40 units
        /// down.
        /// </summary>
        public void SetPosition(int X, int Y)
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Margin = new Thickness(X, Y, 0, 0);
        }

        public void Show()
        {
            Panel.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Panel.Visibility = Visibility.Hidden;
        }

        #region Metodos Handlers

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// The panel is hidden before the event is raised, so a handler that shows the popup again
        /// is not undone. If e.Value is not a Comando, the event arguments carry null.
        /// </summary>
        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            Hide();
            
            if (OnImpresoraSelected != null)
            {
                OnImpresoraSelected(this, new ComandoSelectedEventArgs(e.Value as Comando));
            }            
        }

        #endregion

        #region Componente público y propiedades

        #region OnImpresoraSelected
        /// <summary>
        /// Raised only when an item is selected; closing with the button raises nothing.
        /// </summary>
        public event ComandoSelectedEventHandler OnImpresoraSelected;
        #endregion

        #endregion
    }
}
