/*
 * Edits the price list of the article being edited. It wires listBoxPrecios' field navigator and
 * item events in the constructor. It reads the current article through the DataContext controller
 * chain. Some clicks and edits change the article directly, by removing offers or resetting an
 * offer period. Others raise OnSelectorRequiered, so the owner can open a period or price-range
 * selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelTarifaArticulo: UserControl
    {
        /// <summary>
        /// Raised through SendOnSelectorRequiered with the selector type and an optional parameter;
        /// the owner decides what to open.
        /// </summary>
        public event EventHandler<RegionFichaArticulo.SelectorRequieredEventArgs> OnSelectorRequiered;

        public PanelTarifaArticulo()
        {
            InitializeComponent();            

            // The navigator must be assigned before the next two lines, because they subscribe to
            // events on this navigator instance.
            this.listBoxPrecios.FieldNavigator = new FieldEdicionTarifaNavigator();
            this.listBoxPrecios.FieldNavigator.OnButtonClick += new EventHandler<FieldClickedEventArgs>(FieldNavigator_OnButtonClick);
            this.listBoxPrecios.FieldNavigator.OnEditionFinished += new EventHandler<FieldEditionFinishedEventArgs>(FieldNavigator_OnEditionFinished);
            this.listBoxPrecios.ItemSelected += new ItemSelectedEventHandler(listBoxPrecios_ItemSelelected);
            this.listBoxPrecios.SelectionChanged += new SelectionChangedEventHandler(listBoxPrecios_SelectionChanged);

            this.tbTituloPrecio.Text = Strings.Get("sPrecio");
            this.tbPrecioOferta.Text = Strings.Get("sCambioPrecioYOfertas");
        }

        /// <summary>
        /// Null whenever DataContext is not an IControllerEdicionArticulo, which is why the
        /// handlers go through CurrentArticulo with null checks.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get { return this.DataContext as IControllerEdicionArticulo; }
        }

        /// <summary>
        /// Walks Controller, ModelEdicionArticulo, SourceArticulo, then Current. Returns null if
        /// any link is null or Current is not an Articulo.
        /// </summary>
        private Articulo CurrentArticulo
        {
            get 
            {
                Articulo articulo = null;
                if (this.Controller != null && 
                    this.Controller.ModelEdicionArticulo != null &&
                    this.Controller.ModelEdicionArticulo.SourceArticulo != null)
                {
                    articulo = this.Controller.ModelEdicionArticulo.SourceArticulo.Current as Articulo;
                }
                return articulo;
            }
        }

        /// <summary>
        /// Passes the keyboard to the list box for its editable fields.
        /// </summary>
        public void AssignKeyboard(IVirtualKeyboard virtualKeyboard)
        {
            this.listBoxPrecios.VirtualKeyboard = virtualKeyboard;
        }

        /// <summary>
        /// Dispatches on the name of the panel clicked inside an item; nothing happens without a
        /// current article.
        /// </summary>
        private void listBoxPrecios_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            if(this.CurrentArticulo == null)
            {
                return;
            }

            switch (e.NameSelectedPanel)
            {
                // Both panel names request the Periodo selector with no parameter.
                case "PanelFieldFechaOferta":
                case "PanelFechaOferta":
                    this.SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Periodo, null);
                    break;

                case "PanelBorrarOferta":
                    {
                        // This case takes the price from the sender's DataContext, while
                        // PanelFieldRango takes it from e.Value.
                        Precio precio = (sender as FrameworkElement).DataContext as Precio;
                        if (precio != null)
                        {
                            // Offers are removed by tariff id, so every offer the article holds
                            // under that tariff goes.
                            this.CurrentArticulo.RemoveOfertas(precio.IdTarifa);
                        }
                    }
                    break;

                case "PanelFieldRango":
                    {
                        Precio precio = e.Value as Precio;
                        if (precio != null)
                        {
                            // Passes the tariff id so the range selector knows which price it
                            // applies to.
                            this.SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.RangoPrecio, precio.IdTarifa);
                        }
                    }
                    break;
            }  
        }

        /// <summary>
        /// The navigator's delete button takes the same removal path as PanelBorrarOferta.
        /// </summary>
        private void FieldNavigator_OnButtonClick(object sender, FieldClickedEventArgs e)
        {
            switch (e.FieldName)
            {
                case "btBorrarOferta":
                    Precio precio = e.Item as Precio;
                    if (this.CurrentArticulo != null && precio != null)
                    {
                        this.CurrentArticulo.RemoveOfertas(precio.IdTarifa);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs after a field edit ends; items that are not a Precio are ignored.
        /// </summary>
        private void FieldNavigator_OnEditionFinished(object sender, FieldEditionFinishedEventArgs e)
        {
            Precio precio = e.Item as Precio;

            if(precio == null)
            {
                return;
            }

            switch (e.FieldName)
            {
                // A default-price change only needs the price's derived values refreshed.
                case "tBoxPrecioDefecto":
                    precio.RefreshPrecios();
                    break;

                case "tBoxPrecioOferta":
                    // An offer-price change re-applies the price's current offer dates through the
                    // article, then refreshes the price.
                    this.CurrentArticulo.SetPeriodoPrecioEdicion(precio, precio.FechaInicioOferta, precio.FechaFinOferta);
                    precio.RefreshPrecios();
                    break;
            }
        }

        /// <summary>
        /// Keeps each Precio.IsSelected in step with the list box: only the selected price is true,
        /// and with no selection all become false.
        /// </summary>
        private void listBoxPrecios_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.CurrentArticulo != null)
            {
                foreach (Precio precio in this.CurrentArticulo.Precios)
                {
                    precio.IsSelected = this.listBoxPrecios.SelectedItem == precio;
                }
            }
        }

        /// <summary>
        /// Checks for subscribers before raising, since the event is null when none are attached.
        /// </summary>
        private void SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector typeSelector, object param)
        {
            if (this.OnSelectorRequiered != null)
            {
                this.OnSelectorRequiered(this, new RegionFichaArticulo.SelectorRequieredEventArgs(typeSelector, param));
            }
        }
	}
}
