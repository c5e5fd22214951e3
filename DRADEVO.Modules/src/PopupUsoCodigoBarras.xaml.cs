/*
 * Wraps a panel and a list box: picking an item raises OnSelected and hides the panel, while
 * closing the panel hides it and raises OnClosed.
 */
using System.Windows.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules
{
	public partial class PopupUsoCodigoBarras : UserControl
	{
		private bool isRegionVisible;
		
		public event ObjectSelectedEventHandler OnSelected;
		public event System.EventHandler OnClosed;

		public PopupUsoCodigoBarras()
		{
			this.InitializeComponent();

			Panel.OnPanelClosed += new System.EventHandler(Panel_OnPanelClosed);
			ListBox.ItemSelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
		}

		public void GenerateItems(bool showOpcionTodos)
		{
		}

		/// <summary>
		/// Cancelled selections and null values are ignored, so the popup stays open.
		/// </summary>
		private void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
		{
			if (!e.IsCancelled && e.Value != null)
			{
				SendSelected(e.Value);
			}
		}

		public bool IsRegionVisible
		{
			get { return isRegionVisible; }
			set
			{
				// Show or Hide runs only on an actual change, so setting the same value again does
				// nothing.
				if (isRegionVisible != value)
				{
					isRegionVisible = value;
					if (isRegionVisible)
					{
						Panel.Show();
					}
					else
					{
						Panel.Hide();
					}
				}
			}
		}

		/// <summary>
		/// OnSelected fires before hiding, so listeners get the value while the popup is still
		/// visible.
		/// </summary>
		private void SendSelected(object value)
		{
			if (OnSelected != null)
			{
				OnSelected(this, new ObjectSelectedEventArgs(value));
			}
			IsRegionVisible = false;
		}

		private void Panel_OnPanelClosed(object sender, System.EventArgs e)
		{
			// Hides before notifying, and passes on the panel's own event arguments.
			IsRegionVisible = false;

			if (OnClosed != null)
			{
				OnClosed(this, e);
			}
		}
	}
}
