/*
 * Popup that lists barcode types, optionally preceded by an "all" entry. Choosing an entry raises
 * OnSelected with the chosen string and hides the popup. Closing the panel hides it and raises
 * OnClosed. IsRegionVisible drives showing and hiding of the underlying panel.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DRADEVO.Modules
{
    public partial class PopupTipoCodigoBarras : System.Windows.Controls.UserControl
    {
        private bool isRegionVisible;

        public PopupTipoCodigoBarras()
        {
            this.InitializeComponent();
            this.Panel.OnPanelClosed += new EventHandler(this.Panel_OnPanelClosed);
            this.ListBox.ItemSelected += new ItemSelectedEventHandler(this.ListBox_ItemSelected);
        }

        /// <summary>
        /// The items are built only once; later calls do nothing, even with a different
        /// showOpcionTodos value.
        /// </summary>
        public void GenerateItems(bool showOpcionTodos)
        {
            if (this.ListBox.ItemsSource != null)
                return;
            List<string> stringList = new List<string>();
            if (showOpcionTodos)
                stringList.Add(DRADEVO.Recursos.Strings.Get("sTodos"));
            stringList.Add("EAN-13");
            stringList.Add("GTIN-14");
            stringList.Add("EAN-128");
            stringList.Add("CODE-128");
            this.ListBox.ItemsSource = (System.Collections.IEnumerable)stringList;
        }

        private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Cancelled or empty selections are ignored, and the popup stays open.
            if (e.IsCancelled || e.Value == null)
                return;
            this.SendSelected(e.Value);
        }

        public bool IsRegionVisible
        {
            get
            {
                return this.isRegionVisible;
            }
            set
            {
                // Show or Hide is called only when the value actually changes, so repeated
                // assignments have no effect.
                if (this.isRegionVisible == value)
                    return;
                this.isRegionVisible = value;
                if (this.isRegionVisible)
                    this.Panel.Show();
                else
                    this.Panel.Hide();
            }
        }

        private event ObjectSelectedEventHandler SelectedHandlers;

        /// <summary>
        /// Subscribing and unsubscribing are synchronized on the instance.
        /// </summary>
        public event ObjectSelectedEventHandler OnSelected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.SelectedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.SelectedHandlers -= value;
            }
        }

        private void SendSelected(object value)
        {
            if (this.SelectedHandlers != null)
                this.SelectedHandlers((object)this, new ObjectSelectedEventArgs(value));
            // The popup hides after notifying handlers, even when nobody is subscribed.
            this.IsRegionVisible = false;
        }

        public event EventHandler OnClosed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ClosedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ClosedHandlers -= value;
            }
        }

        private event EventHandler ClosedHandlers;

        /// <summary>
        /// The popup is hidden before OnClosed is raised; the panel's event arguments are passed on
        /// unchanged.
        /// </summary>
        private void Panel_OnPanelClosed(object sender, EventArgs e)
        {
            this.IsRegionVisible = false;
            if (this.ClosedHandlers == null)
                return;
            this.ClosedHandlers((object)this, e);
        }
    }
}
