using System;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Tiquet del subtotal: las líneas del documento en curso, que se marcan tocándolas (IsSelected
    /// de cada línea, que leen las acciones de ModelDocumento sobre las líneas seleccionadas), y el
    /// pie con el total, que pide el descuento total.
    /// </summary>
    public partial class RegionEdicionTiquet : UserControl
    {
        public RegionEdicionTiquet()
        {
            InitializeComponent();
            tbTotal.Text = Strings.Get("sTotal");
            ListBoxLineas.SelectionChanged += ListBoxLineas_SelectionChanged;
            PieDocumento.MouseUp += PieDocumento_MouseUp;
        }

        public event EventHandler<SelectedChangedEventArgs> OnSelectedChanged;
        public event EventHandler OnPieDocumentoSelected;

        /// <summary>
        /// Desmarca todas las líneas; si había alguna marcada se notifica como deselección.
        /// </summary>
        public void UnSellectAll()
        {
            ListBoxLineas.UnselectAll();
        }

        private void ListBoxLineas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (LineaDocumento linea in e.RemovedItems)
                linea.IsSelected = false;
            foreach (LineaDocumento linea in e.AddedItems)
                linea.IsSelected = true;

            if (OnSelectedChanged != null)
                OnSelectedChanged(this, new SelectedChangedEventArgs(ListBoxLineas.SelectedItems.Count > 0));
        }

        private void PieDocumento_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (OnPieDocumentoSelected != null)
                OnPieDocumentoSelected(this, new EventArgs());
        }
    }
}
