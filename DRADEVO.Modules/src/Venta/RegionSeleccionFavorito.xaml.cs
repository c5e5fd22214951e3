/*
 * Shows favourite articles in a list box with a pager and passes a picked article on as an
 * ArticuloSeleccionado event carrying its id and description. The enabled and visible flags are
 * kept in fields and reflected in Opacity and Visibility. While disabled, picks are still received
 * but no event is raised. The host sizes the list and its items and places the pager through the
 * size methods.
 */
namespace DRADEVO.Modules.Venta
{
    using DRADEVO.Base;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class RegionSeleccionFavorito : UserControl, IRegionSeleccionFavorito
    {
        #region Fields

        /// <summary>
        /// Both start true, matching the control's default full opacity and visibility, so the
        /// setters' change checks never skip a needed update.
        /// </summary>
        private bool isRegionEnabled = true;
        private bool isRegionVisible = true;

        #endregion

        #region Constructor

        public RegionSeleccionFavorito()
        {
            this.InitializeComponent();
            this.listBoxFavoritos.ItemSelelected += this.listBoxFavoritos_ItemSelelected;
        }

        #endregion

        #region Properties

        public bool IsRegionEnabled
        {
            get { return this.isRegionEnabled; }
            set
            {
                if (this.isRegionEnabled != value)
                {
                    this.isRegionEnabled = value;
                    // A disabled region is only dimmed to half opacity, so it still receives
                    // clicks.
                    this.Opacity = (this.isRegionEnabled == true) ? 1 : 0.5;
                }
            }
        }

        public bool IsRegionVisible
        {
            get { return this.isRegionVisible; }
            set
            {
                if (this.isRegionVisible != value)
                {
                    this.isRegionVisible = value;
                    this.Visibility = (this.isRegionVisible == true) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        #endregion

        #region Size

        public void SetListBoxSize(Size sizeListBoxFavoritos)
        {
            this.listBoxFavoritos.Height = sizeListBoxFavoritos.Height;
            this.listBoxFavoritos.Width = sizeListBoxFavoritos.Width;
        }

        public void SetItemSize(Size itemSize)
        {
            this.listBoxFavoritos.ItemSize = itemSize;

            //centrar verticalmente el paginador para cuando el item es más pequeño que el alto del boyview:
            double yIndent = 0;
            // Items shorter than 100 move the pager up by half the difference: a height of 60
            // gives -(40 / 2) = -20. A height of 100 or more leaves it at 0.
            if (itemSize.Height < 100)
            {
                yIndent = -(Math.Abs(itemSize.Height - 100) / 2);
            }

            Canvas.SetTop(this.paginador, yIndent);
        }

        public void SetPosicionHorizontalScroll(double posicionHorizontal)
        {
            Canvas.SetLeft(this.paginador, posicionHorizontal);
        }

        #endregion

        #region ListBox Favoritos

        private void listBoxFavoritos_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // Selected values that are not Articulo are ignored.
            DRADEVO.Entities.Articulo articulo = e.Value as DRADEVO.Entities.Articulo;

            if (articulo != null)
            {
                this.SendOnArticuloSeleccionado(articulo);
            }
        }

        public void DeseleccionarFavorito()
        {
            this.listBoxFavoritos.SelectedItem = null;
        }

        #endregion

        #region Event OnArticuloSeleccionado

        public event EventHandler<ArticuloSeleccionadoEventArgs> OnArticuloSeleccionado;

        private void SendOnArticuloSeleccionado(DRADEVO.Entities.Articulo articulo)
        {
            // Nothing is sent while the region is disabled or when nothing is subscribed. Only the
            // id and the description leave this control.
            if (this.isRegionEnabled == true && this.OnArticuloSeleccionado != null)
            {
                int idArticulo = articulo.IdArticulo;
                string descripcion = articulo.Descripcion;

                this.OnArticuloSeleccionado(this, new ArticuloSeleccionadoEventArgs(idArticulo, descripcion));
            }
        }

        #endregion
    }
}
