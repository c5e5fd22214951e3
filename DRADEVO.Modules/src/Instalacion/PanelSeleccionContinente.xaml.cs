/*
 * Continent picker built around a list box that exposes the list's selected index as IndexSelected
 * and raises OnIndexSelelected when an item is selected. Its selection and enabled-state handlers
 * are attached on Loaded and detached on Unloaded, so the control does not react while it is out
 * of the visual tree. Because the handlers are removed on unload, the next Loaded does not add
 * them twice. The opacity follows IsEnabled: fully opaque when enabled and half transparent when
 * disabled.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Base;

namespace DRADEVO.Modules.Instalacion
{    
    public partial class PanelSeleccionContinente : UserControl
    {
        public PanelSeleccionContinente()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(SelectorContinente_Loaded);
            this.Unloaded += new RoutedEventHandler(SelectorContinente_Unloaded);
        }

        void SelectorContinente_Loaded(object sender, RoutedEventArgs e)
        {
            ListBoxSeleccionContinentes.SelectionChanged += ListBoxSeleccionContinentes_SelectionChanged;
            this.IsEnabledChanged += SelectorContinente_IsEnabledChanged;
            // Applied right away because IsEnabledChanged only fires on later changes, not for the
            // state the control already has when loaded.
            ChangeOpacity();
        }

        void SelectorContinente_Unloaded(object sender, RoutedEventArgs e)
        {
            ListBoxSeleccionContinentes.SelectionChanged -= ListBoxSeleccionContinentes_SelectionChanged;
            this.IsEnabledChanged -= SelectorContinente_IsEnabledChanged;
        }

        void SelectorContinente_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeOpacity();
        }

        void ChangeOpacity()
        {
            this.Opacity = this.IsEnabled ? 1d : 0.5d;
        }

        /// <summary>
        /// Setting a valid index selects that item, and while the control is loaded this also
        /// raises OnIndexSelelected through the SelectionChanged handler.
        /// </summary>
        public int IndexSelected 
        {
            get
            { 
                return ListBoxSeleccionContinentes.SelectedIndex;
            }
            set
            {
                ListBoxSeleccionContinentes.SelectedIndex = value;
            }
        }
                
        void SendIndexSelected(int index)
        {
            if (OnIndexSelelected != null)
                OnIndexSelelected(this, new IndexSelectedEventArgs(index));
        }
    
        #region OnIndexSelelected
        public event IndexSelectedEventHandler OnIndexSelelected;
        #endregion
     
        #region Private Methods

        private void ListBoxSeleccionContinentes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes that only remove items are ignored, so clearing the selection (for example
            // IndexSelected = -1) raises no event.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {                
                this.IndexSelected = this.ListBoxSeleccionContinentes.SelectedIndex;
                SendIndexSelected(this.IndexSelected);
            }
        }

        #endregion
    }
}
