/*
 * Computes the cell and viewer sizes for the article and family grids from the zoom, the article
 * viewer size and an allowed distortion percentage. Calcular first sizes article cells, then the
 * family viewer, then family cells, and each step reads the result of the one before. Setting the
 * article viewer size, the zoom or the percentage reruns Calcular before its change notification
 * is sent, so listeners see consistent sizes. Sizes are rounded to whole rows and columns, so the
 * cells fill the viewer exactly when the needed stretch stays within the percentage.
 */
using System;
using System.Linq;
using System.Windows;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    public class ConfiguracionSeleccionArticuloVenta : NotifyPropertyClass
    {
        #region campos

        /// <summary>
        /// The article cell is 128 by 110 at zoom 100, family height scales with article height at
        /// 52 per 110, and family width is capped at 190.
        /// </summary>
        public const double MAX_HEIGHT_ARTICULO = 110;
        public const double MAX_WIDTH_ARTICULO = 128;
        public const double MAX_HEIGHT_FAMILIA = 52;
        public const double MAX_WIDHT_FAMILIA = 190;
        public const int MAX_ZOOM = 100;
        /// <summary>
        /// The Zoom setter clamps values to 50–100; the constructor stores its zoom argument
        /// unclamped.
        /// </summary>
        public const int MIN_ZOOM = 50;

        private Size itemSizeArticulo;
        private Size itemSizeFamilia;

        private Size viewerSizeArticulos;
        private Size viewerSizeFamilias;

        private Point posicionSelectorArticulos;
        private Point posicionSelectorFamilias;

        private int zoom;

        /// <summary>
        /// The percentage by which an article cell's width may grow or shrink so that whole columns
        /// fill the viewer; the default is 5.
        /// </summary>
        private double porcentajeDesproporcion = 5;

        //Adaptaciones necesarias para Hematologia
        private Boolean isPaginadorArticulosVisible = true;
        /// <summary>
        /// Only stored and notified; no calculation here reads it.
        /// </summary>
        private double topeLateralPaginadorArticulos = 1014;

        #endregion
        #region Constructor

        public ConfiguracionSeleccionArticuloVenta()
        { }

        /// <summary>
        /// Fields are assigned directly, bypassing setters, so the values are neither clamped nor
        /// notified until Calcular runs. The family viewer height set here is replaced by Calcular,
        /// but the family cell width set here is kept.
        /// </summary>
        public ConfiguracionSeleccionArticuloVenta(int idZoom, int zoom, double porcentajeDesproporcion, Size viewerSizeArticulos, double widthViewerFamilias, Point posicionSelectorArticulos, Point posicionSelectorFamilias)
        {
            NumeroZoom = idZoom;
            this.zoom = zoom;
            this.porcentajeDesproporcion = porcentajeDesproporcion;

            this.viewerSizeArticulos = viewerSizeArticulos;
            viewerSizeFamilias.Width = widthViewerFamilias;
            viewerSizeFamilias.Height = viewerSizeArticulos.Height;
            itemSizeFamilia.Width = widthViewerFamilias;
            this.posicionSelectorArticulos = posicionSelectorArticulos;
            this.posicionSelectorFamilias = posicionSelectorFamilias;

            Calcular();
        }

        #endregion
        #region Properties

        public int NumeroZoom { get; set; }

        public Size ViewerSizeArticulos
        {
            get { return viewerSizeArticulos; }

            set
            {
                if (viewerSizeArticulos != value)
                {
                    viewerSizeArticulos = value;

                    // Recalculates before notifying, so dependent sizes are already updated when
                    // listeners react.
                    Calcular();

                    SendPropertyChanged("ViewerSizeArticulos");
                }
            }
        }

        public Size ViewerSizeFamilias
        {
            get { return viewerSizeFamilias; }

            set
            {
                if (viewerSizeFamilias != value)
                {
                    // Set by Calcular; assigning it directly does not recalculate anything.
                    viewerSizeFamilias = value;

                    SendPropertyChanged("ViewerSizeFamilias");
                }
            }
        }

        public Size ItemSizeFamilia
        {
            get { return itemSizeFamilia; }

            set
            {
                if (itemSizeFamilia != value)
                {
                    // Width is capped at 190, but the equality check uses the incoming value, so a
                    // width above 190 raises the notification on every set.
                    itemSizeFamilia.Width = Math.Min(MAX_WIDHT_FAMILIA, value.Width);
                    itemSizeFamilia.Height = value.Height;
                    SendPropertyChanged("ItemSizeFamilia");
                }
            }
        }

        public Size ItemSizeArticulo
        {
            get { return itemSizeArticulo; }
            set
            {
                if (itemSizeArticulo != value)
                {
                    itemSizeArticulo = value;
                    SendPropertyChanged("ItemSizeArticulo");
                }
            }
        }

        public Point PosicionSelectorArticulos
        {
            get { return posicionSelectorArticulos; }
            set
            {
                if (posicionSelectorArticulos != value)
                {
                    posicionSelectorArticulos = value;
                    SendPropertyChanged("PosicionSelectorArticulos");
                }
            }
        }

        public Point PosicionSelectorFamilias
        {
            get { return posicionSelectorFamilias; }
            set
            {
                if (posicionSelectorFamilias != value)
                {
                    posicionSelectorFamilias = value;
                    SendPropertyChanged("PosicionSelectorFamilias");
                }
            }
        }

        public int Zoom
        {
            get { return zoom; }
            set
            {
                // For example, 30 becomes 50 and 120 becomes 100; a value equal to the current
                // zoom after clamping changes nothing.
                int maxMin = Math.Max(MIN_ZOOM, Math.Min(MAX_ZOOM, value));

                if (zoom != maxMin)
                {
                    zoom = maxMin;
                    Calcular();
                    SendPropertyChanged("Zoom");
                }
            }
        }

        public double PorcentajeDesproporcion
        {
            get { return porcentajeDesproporcion; }
            set
            {
                // Negative values are ignored without any notification.
                if (porcentajeDesproporcion != value && value >= 0)
                {
                    porcentajeDesproporcion = value;
                    Calcular();
                    SendPropertyChanged("PorcentajeDesproporcion");
                }
            }
        }

        /// <summary>
        /// Requisito funcional necesario para Hematologia
        /// </summary>
        public Boolean IsPaginadorArticulosVisible
        {
            get { return isPaginadorArticulosVisible; }
            set
            {
                if (isPaginadorArticulosVisible != value)
                {
                    isPaginadorArticulosVisible = value;
                    SendPropertyChanged("IsPaginadorArticulosVisible");
                }

            }
        }

        /// <summary>
        /// Permite que el paginador de articulos cambie de posición, para Hematologia.
        /// </summary>
        public double TopeLateralPaginadorArticulos
        {
            get { return topeLateralPaginadorArticulos; }
            set
            {
                if (topeLateralPaginadorArticulos != value)
                {
                    topeLateralPaginadorArticulos = value;
                    SendPropertyChanged("TopeLateralPaginadorArticulos");
                }
            }
        }

        /// <summary>
        /// Tipo de venta(directa o cobrar ticket) para la que se configura la venta.
        /// </summary>
        public enumTipoVenta TipoVenta { get; set; }

        /// <summary>
        /// Indica que la vista para la que se esta configurando es la de configuración
        /// </summary>
        public Boolean IsPantallaConfiguracion { get; set; }

        #endregion
        #region Métodos

        public void Calcular()
        {
            // Order matters: family sizes read ItemSizeArticulo, and family cells read the
            // ViewerSizeFamilias computed just before.
            ItemSizeArticulo = CalcularItemSizeArticulo();
            ViewerSizeFamilias = CalcularViewerSizeFamilia();
            ItemSizeFamilia = CalcularItemSizeFamilia();
        }


        /// <summary>
        /// The family column is as tall as the whole article rows that fit in the article viewer.
        /// For example, a viewer 500 high with cells 83.3 high fits 6 rows, giving a height of
        /// about 500.
        /// </summary>
        private Size CalcularViewerSizeFamilia()
        {
            Size sizeReturn = new Size();
            Size pageSizePaginaArticulos = GetPageSizeAjustada(this.viewerSizeArticulos, this.ItemSizeArticulo);

            sizeReturn.Width = this.ItemSizeFamilia.Width;
            sizeReturn.Height = pageSizePaginaArticulos.Height;

            return sizeReturn;
        }

        private Size CalcularItemSizeFamilia()
        {
            Size sizeReturn = new Size();

            // Scales 52 by the article height, so an article height of 110 gives 52 and 55 gives
            // 26, before fitting to the family viewer.
            double newHeight = MAX_HEIGHT_FAMILIA * this.ItemSizeArticulo.Height / MAX_HEIGHT_ARTICULO;

            Size itemSizeSinDesproporcionar = new Size(this.ItemSizeFamilia.Width, newHeight);
            Size sizeAjustada = GetItemSizeAjustado(this.viewerSizeFamilias, itemSizeSinDesproporcionar);

            sizeReturn.Width = this.ItemSizeFamilia.Width;
            sizeReturn.Height = sizeAjustada.Height;

            return sizeReturn;
        }

        /// <summary>
        /// Width is round(zoom/100 × 128) and height is width × 110/128; for zoom 75 that is 96 by
        /// 82.5. In a viewer 1000 wide, 10 cells fit, so the stretched width is 100, which is
        /// within 91.2–100.8 at 5% and is accepted. In a viewer 1040 wide it would be 104, so the
        /// unstretched 96 is kept. Height is never stretched here.
        /// </summary>
        private Size CalcularItemSizeArticulo()
        {
            Size sizeReturn = new Size();
            double widthHeightProp = (double)110 / 128;

            double width = Math.Round(((double)Zoom / 100) * Venta.ConfiguracionSeleccionArticuloVenta.MAX_WIDTH_ARTICULO, 0);
            Size itemSizeSinDesporporcionar = new Size(width, width * widthHeightProp);
            Size sizeAjustada = GetItemSizeAjustado(this.viewerSizeArticulos, itemSizeSinDesporporcionar);

            double lowerBoundWith = itemSizeSinDesporporcionar.Width * (1 - PorcentajeDesproporcion / 100);
            double upperBoundWidth = itemSizeSinDesporporcionar.Width * (1 + PorcentajeDesproporcion / 100);


            if (lowerBoundWith <= sizeAjustada.Width
                && upperBoundWidth >= sizeAjustada.Width)
            {
                sizeReturn.Width = sizeAjustada.Width;
                sizeReturn.Height = itemSizeSinDesporporcionar.Height;
            }
            else
            {
                sizeReturn = itemSizeSinDesporporcionar;
            }
            return sizeReturn;
        }

        /// <summary>
        /// Counts the whole cells that fit on each axis and divides the viewer by that count, so
        /// the cells fill it exactly. For example, height 500 with cells 82.5 gives 6 rows of
        /// 83.33. A zero item size, or an item larger than the viewer, gives 0 on that axis.
        /// </summary>
        private Size GetItemSizeAjustado(Size sizeViewer, Size itemSize)
        {
            Size sizeReturn = new Size();
            int verticalItems = itemSize.Height != 0 ? (int)(sizeViewer.Height / itemSize.Height) : 0;

            sizeReturn.Height = verticalItems != 0 ? sizeViewer.Height / verticalItems : 0;

            int horizontalItems = itemSize.Width != 0 ? (int)(sizeViewer.Width / itemSize.Width) : 0;

            sizeReturn.Width = horizontalItems != 0 ? sizeViewer.Width / horizontalItems : 0;

            return sizeReturn;
        }

        /// <summary>
        /// At least one cell per axis is counted even when a cell is larger than the page, so the
        /// result is never smaller than one item.
        /// </summary>
        private Size GetPageSizeAjustada(Size sizePaginaSinAjustar, Size itemSize)
        {
            Size sizeReturn = new Size { Width = 0, Height = 0 };

            int horizontalItems = Math.Max((int)(sizePaginaSinAjustar.Width / itemSize.Width), 1);
            int verticalItems = Math.Max((int)(sizePaginaSinAjustar.Height / itemSize.Height), 1);

            sizeReturn.Width = horizontalItems * itemSize.Width;
            sizeReturn.Height = verticalItems * itemSize.Height;


            return sizeReturn;
        }

        #endregion
    }
}
