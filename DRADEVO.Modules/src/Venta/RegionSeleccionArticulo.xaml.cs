using System.Windows.Controls;
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Selector de artículos de la venta: el visor de artículos de la familia elegida, con su
    /// paginador.
    /// </summary>
    public partial class RegionSeleccionArticulo : UserControl
    {
        public RegionSeleccionArticulo()
        {
            InitializeComponent();
            this.viewerArticulos.ItemSelelected += new ItemSelectedEventHandler(viewerArticulos_ItemSelelected);
        }

        public DRADEVO.Controls.VirtualViewer ViewerArticulos
        {
            get { return this.viewerArticulos; }
        }

        public DRADEVO.Controls.PaginadorVirtualViewer Paginador
        {
            get { return this.paginadorViewerArticulos; }
        }

        public IVirtualSource ItemsSource
        {
            get { return this.viewerArticulos.ItemsSource; }
            set { this.viewerArticulos.ItemsSource = value; }
        }

        /// <summary>
        /// Se reenvía con esta región como emisor.
        /// </summary>
        public event ItemSelectedEventHandler ItemSelelected;

        private void viewerArticulos_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            if (this.ItemSelelected != null)
                this.ItemSelelected(this, new ItemSelectedEventArgs(e.Value, e.Position, e.NameSelectedPanel));
        }
    }
}
