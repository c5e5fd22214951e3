/*
 * Offers a popup list of ticket element types to add. Show first disables the types already
 * present on the ticket and then makes the panel visible. Picking an enabled entry hides the popup
 * and forwards the selection through OnTipoElementoSelected. Closing the inner panel only hides
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PopupNuevoElementoTiquet : UserControl
    {
		#region Variables
        /// <summary>
        /// The same instance is bound to ListBox, so Show changes the enabled state of the listed
        /// items instead of rebinding the list.
        /// </summary>
        private TiposElementoTiquet opciones;
        #endregion

        #region Constructor
        public PopupNuevoElementoTiquet()
        {
            InitializeComponent();
            //
            // Evento de panel cerrado
            this.Panel.OnPanelClosed += new EventHandler(Panel_OnPanelClosed);
            //
            //
            this.opciones = new TiposElementoTiquet();
            this.ListBox.ItemsSource = this.opciones;
            this.ListBox.ItemSelected += new DRADEVO.Base.ItemSelectedEventHandler(ListBox_ItemSelected);
        }
    	#endregion

		#region Métodos públicos

        public void Show(IList<ElementoTiquet> elementosVisibles)
        {
            this.opciones.DisableElementosVisibles(elementosVisibles);
            //
            //
            this.Panel.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            this.Panel.Visibility = Visibility.Collapsed;
        }

		#endregion

		#region Eventos Propios
        private void ListBox_ItemSelected(object sender, DRADEVO.Base.ItemSelectedEventArgs e)
        {
            Comando c = e.Value as Comando;
            // Disabled entries are ignored and the popup stays open. For an enabled entry, the
            // popup is hidden before the original event arguments are forwarded, so subscribers
            // receive the chosen Comando.
            if (c.IsEnabled)
            {
                this.Hide();
            	if (OnTipoElementoSelected != null)
            		OnTipoElementoSelected(this, e);
            }
        }

        public event DRADEVO.Base.ItemSelectedEventHandler OnTipoElementoSelected;
        #endregion

        #region Eventos del panel interno
        private void Panel_OnPanelClosed(object sender, EventArgs e)
        {
            this.Hide();
        }
        #endregion
    }
}
