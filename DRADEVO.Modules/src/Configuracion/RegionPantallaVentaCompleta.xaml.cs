/*
 * Hosts an editor for the sales screen layout. A numeric spinner sets how many items fit across
 * one row, and a reorderable viewer shows the model's articles and reports each drag back to the
 * model. Initialize must run after construction to attach the model and hook both controls. Close
 * undoes those hooks and raises OnClosed. The per-row count is static, so it carries over to later
 * instances.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionPantallaVentaCompleta : UserControl, IRegionPantallaVentaCompleta
    {
        /// <summary>
        /// Shared by all instances, so the last spinner value becomes the starting value for the
        /// next Initialize.
        /// </summary>
        static int itemsHorizontales = 6;
        const double ITEM_WIDTH = 93;
        const double WIDTH_SCROLL = 40;

        public RegionPantallaVentaCompleta()
        {
            this.InitializeComponent();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            BarraTitulo.Titulo = Strings.Get("sPantallaVenta");

            this.tbTituloSizeRejilla.Text = Strings.Get("sTamRejilla");
            this.btCerrar.Content = Strings.Get("sCerrar");
        }

        public IModelPantallaVentaCompleta Model { get; private set; }

        public void Initialize(IModelPantallaVentaCompleta model)
        {
            this.Model = model;
            this.numericUpDown.Value = itemsHorizontales;
            // The viewer is as wide as N items plus room for the scrollbar, e.g. 6 × 93 + 40 =
            // 598.
            this.viewerOrdenacionArticulo.Width = itemsHorizontales * ITEM_WIDTH + WIDTH_SCROLL;
            this.numericUpDown.OnNumericValueChanged += new NumericValueChangedEventHandler(numericUpDown_OnNumericValueChanged);
            this.viewerOrdenacionArticulo.ItemsSource = model.SourceArticulo;
            this.viewerOrdenacionArticulo.OnItemsPositionChanged += new ItemsPositionChangedEventHandler(viewerOrdenacionArticulo_OnItemsPositionChanged);
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        private void btCerrar_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            // Removing with a fresh delegate works because delegates compare equal by target and
            // method. Clearing ItemsSource drops the viewer's link to the model's collection.
            numericUpDown.OnNumericValueChanged -= new NumericValueChangedEventHandler(numericUpDown_OnNumericValueChanged);
            viewerOrdenacionArticulo.ItemsSource = null;
            viewerOrdenacionArticulo.OnItemsPositionChanged -= new ItemsPositionChangedEventHandler(viewerOrdenacionArticulo_OnItemsPositionChanged);
            SendOnClosed();
        }

        void viewerOrdenacionArticulo_OnItemsPositionChanged(object sender, ItemsPositionChangedEventArgs e)
        {
            // Guards against a drag before Initialize and against short reports. Only the first
            // entry's old and new positions are passed to the model.
            if (Model != null && e.Items != null && e.Items.Count > 1)
            {
                Model.ChangePosicionArticulo(e.Items[0].OldPosition, e.Items[0].NewPosition);
            }
        }

        void numericUpDown_OnNumericValueChanged(object sender, NumericValueChangedEventArgs e)
        {
            // Stored statically so that a reopened screen starts at the same width.
            itemsHorizontales = e.NewValue;
            viewerOrdenacionArticulo.Width = e.NewValue*ITEM_WIDTH+WIDTH_SCROLL;
        }

        public event EventHandler<EventArgs> OnClosed;

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #region IRegion Members

        object IRegion.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #endregion
    }
}
