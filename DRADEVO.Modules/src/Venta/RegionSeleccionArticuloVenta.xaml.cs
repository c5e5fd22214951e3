/*
 * Sale-screen article selection that combines a family selector and an article selector, both fed
 * from the DataContext viewed as IControllerArticulo. Picking a family loads that family's
 * articles into the article source. Picking an article is passed on as OnArticuloSeleccionado only
 * while the region is enabled and not in configuration mode. The article selector is disabled
 * while the family list is expanded. A ConfiguracionSeleccionArticuloVenta sets the canvas
 * position and size of both selectors and of their viewers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{    
    public partial class RegionSeleccionArticuloVenta : UserControl, IRegionSeleccionArticuloVenta
    {
        public event ItemSelectedEventHandler OnArticuloSeleccionado;

        /// <summary>
        /// Both flags start true, and their setters only act on a change, so the first true
        /// assignment leaves Opacity and Visibility untouched.
        /// </summary>
        private bool isRegionEnabled = true;
        private bool isRegionVisible = true;

        public RegionSeleccionArticuloVenta()
        {
            InitializeComponent();

            // Subscriptions are made after InitializeComponent, which creates the two sub-regions
            // returned by RegionSelectorFamilia and RegionSelectorArticulo.
            RegionSelectorFamilia.OnDespliegueFamiliasChanged += new DespliegueFamiliasChangedEventHandler(SelectorFamilia_OnDespliegueFamiliasChanged);
            RegionSelectorFamilia.ItemSelelected += new ItemSelectedEventHandler(RegionSelectorFamilia_ItemSelelected);
            RegionSelectorArticulo.ItemSelelected += new ItemSelectedEventHandler(RegionSelectorArticulo_ItemSelelected);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(RegionSeleccionArticuloVenta_DataContextChanged);

            // Also run here, not only on DataContextChanged, so both selectors start in line with
            // the current DataContext; with no controller their sources are set to null.
            ActualizarItemsSource();
        }

        private void RegionSeleccionArticuloVenta_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ActualizarItemsSource();
        }

        private void ActualizarItemsSource()
        {
            if (Controller != null)
            {
                this.RegionSelectorArticulo.ItemsSource = Controller.ModelArticulo.SourceArticulo;
                this.RegionSelectorFamilia.ItemsSource = Controller.ModelArticulo.SourceFamilia;
            }
            else
            {
                this.RegionSelectorArticulo.ItemsSource = null;
                this.RegionSelectorFamilia.ItemsSource = null;
            }
        }

        public RegionSeleccionArticulo RegionSelectorArticulo
        {
            get { return regionSeleccionArticulo; }
        }

        public RegionSeleccionFamilia RegionSelectorFamilia
        {
            get { return regionSeleccionFamilia; }
        }

        public IControllerArticulo Controller
        {
            // A direct cast: a null DataContext gives null, while a non-null object that is not an
            // IControllerArticulo throws InvalidCastException.
            get { return (IControllerArticulo)this.DataContext; }
        }

        ConfiguracionSeleccionArticuloVenta configuracion;
        public ConfiguracionSeleccionArticuloVenta Configuracion
        {
            get { return configuracion; }
            set 
            { 
                configuracion = value;
                // A null configuration is ignored by AplicarConfiguracion, so the previous layout
                // stays in place.
                AplicarConfiguracion(configuracion);
            }
        }

        public bool IsRegionEnabled
        {
            get
            {
                return isRegionEnabled;
            }
            set
            {
                if (isRegionEnabled != value)
                {
                    isRegionEnabled = value;
                    // This only dims the region and does not change the WPF IsEnabled property;
                    // the item handlers below check this flag and ignore selections while it is
                    // false.
                    if (isRegionEnabled)
                        this.Opacity = 1;
                    else
                        this.Opacity = 0.3;
                }
            }
        }        

        public bool IsRegionVisible
        {
            get
            {
                return isRegionVisible;
            }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    // Collapsed rather than Hidden, so the hidden region takes no layout space.
                    this.Visibility = (isRegionVisible == true)? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        bool isModoConfiguracionActivo;
        public bool IsModoConfiguracionActivo
        {
            get { return isModoConfiguracionActivo; }
            set 
            { 
                isModoConfiguracionActivo = value;
                // Either value, true or false, closes the family list, which in turn re-enables
                // the article selector through the expansion event.
                this.RegionSelectorFamilia.IsFamiliasDesplegadas = false;
            }
        }

        public bool IsRegionFamiliaVisible
        {
            get { return this.RegionSelectorFamilia.IsRegionVisible; }
            set { this.RegionSelectorFamilia.IsRegionVisible = value; }
        }

        private void RegionSelectorFamilia_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {        
            if (IsRegionEnabled)
            {
                Familia familia = e.Value as Familia;
                // Articles are reloaded only when the selected item is a Familia and the whole
                // controller, model and source chain exists; otherwise the selection is dropped
                // without notice.
                if (familia != null && Controller != null && Controller.ModelArticulo != null && Controller.ModelArticulo.SourceArticulo != null)
                {
                    Controller.ModelArticulo.SourceArticulo.LoadArticulosFamilia(familia.IdSeccion, familia.IdFamilia, familia.IdEstilo);
                }
            }
        }

        private void RegionSelectorArticulo_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // In configuration mode article taps are swallowed, while family taps still load
            // articles.
            if (IsRegionEnabled && !IsModoConfiguracionActivo)
            {
                if (OnArticuloSeleccionado != null)
                {                    
                    OnArticuloSeleccionado(sender, e);
                }
            }           
        }

        private void AplicarConfiguracion(ConfiguracionSeleccionArticuloVenta configuracion)
        {
            if(configuracion == null)
                return;

            // The width runs from the selector's left edge to the right-hand limit and is clamped
            // at zero, because WPF rejects a negative Width. For example, a limit of 800 and X of
            // 120 give 680, and an X of 900 gives 0.
            this.RegionSelectorArticulo.Width = Math.Max(0, configuracion.TopeLateralPaginadorArticulos - configuracion.PosicionSelectorArticulos.X);
            this.RegionSelectorArticulo.Paginador.Visibility = (configuracion.IsPaginadorArticulosVisible == true) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // Canvas.SetTop and SetLeft only take effect when the selectors' parent panel is a
            // Canvas.
            Canvas.SetTop(this.RegionSelectorArticulo, configuracion.PosicionSelectorArticulos.Y);
            Canvas.SetLeft(this.RegionSelectorArticulo, configuracion.PosicionSelectorArticulos.X);
            this.RegionSelectorArticulo.viewerArticulos.Height = configuracion.ViewerSizeArticulos.Height;
            this.RegionSelectorArticulo.viewerArticulos.Width = configuracion.ViewerSizeArticulos.Width;
            this.RegionSelectorArticulo.viewerArticulos.ItemSize = configuracion.ItemSizeArticulo;

            Canvas.SetTop(this.RegionSelectorFamilia, configuracion.PosicionSelectorFamilias.Y);
            Canvas.SetLeft(this.RegionSelectorFamilia, configuracion.PosicionSelectorFamilias.X);
            this.RegionSelectorFamilia.viewerFamilias.Height = configuracion.ViewerSizeFamilias.Height;
            this.RegionSelectorFamilia.viewerFamilias.Width = configuracion.ViewerSizeFamilias.Width;
            this.RegionSelectorFamilia.viewerFamilias.ItemSize = configuracion.ItemSizeFamilia;
        }

        private void SelectorFamilia_OnDespliegueFamiliasChanged(object sender, DespliegueFamiliasChangedEventArgs e)
        {
            // While the families are expanded over the articles, the article selector is disabled
            // so taps do not reach it.
            RegionSelectorArticulo.IsEnabled = e.IsFamiliasDesplegadas == false;
        }

        public void ShowBorderViewerArticulos()
        {
            // Collapsed is used for hiding, so the border also gives up its layout space.
            regionSeleccionArticulo.BorderViewerArticulos.Visibility = Visibility.Visible;
        }

        public void HideBorderViewerArticulos()
        {
            regionSeleccionArticulo.BorderViewerArticulos.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Deselecciona el artículo que está seleccionado en la región actual si hubiera alguno seleccionado.
        /// Es útil llamar a este método cuando queremos que la venta de un artículo pueda realizarse repetidas 
        /// veces consecutivas por una cuestión de economía gestual (el tactefast apenas tiene los botones por lo que
        /// requiere de métodos para poder vender artículos repetidos de forma fluida)
        /// </summary>
        public void DeseleccionarArticulo()
        {
            //la manera más sencilla de hacer esto es asignar a seleccionado a null en el viewerArticulos de esta región
            this.RegionSelectorArticulo.ViewerArticulos.SelectedItem = null;
        }
    }
}
