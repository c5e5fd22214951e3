/*
 * A WPF panel for editing an article's approximate weight, waste, sale and packing tare,
 * preselection and label template. The constructor fills two radio lists, wires their click
 * handlers and the tare boxes' keyboard-exit handlers, and sets localized captions. Edits go to
 * the current Articulo of the controller's model, which is reached through DataContext, and each
 * editing handler returns early when there is none. A preselection choice resets
 * UnidadesPreseleccion to 0.1 and focuses the matching entry box. Choosing a user-selected label
 * raises OnSelectorRequiered so the host can open a selector, while other label choices clear the
 * template.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelPesoArticulo : UserControl
    {
        public PanelPesoArticulo()
        {
            // Must run first, because the named XAML elements used below are null until
            // InitializeComponent builds the tree.
            this.InitializeComponent();

            // Each item pairs an Articulo constant with a caption, and that constant comes back as
            // e.Value in the click handler, which casts it to short to pick a box to focus.
            RadioListTipoPreseleccion.AddItem(Articulo.TIPOPRESELECCION_UNIDADES, Strings.Get("sAlEnvasar"));
            RadioListTipoPreseleccion.AddItem(Articulo.TIPOPRESELECCION_PESO, Strings.Get("sAlEnvasar"));
            RadioListTipoPreseleccion.AddItem(Articulo.TIPOPRESELECCION_IMPORTE, Strings.Get("sAlEnvasar"));
            RadioListTipoPreseleccion.OnRadioButtonClick += RadioListTipoPreseleccion_OnRadioButtonClick;

            // Of these options, only TIPOETIQUETA_SELECCIONADA_POR_USUARIO leads to a selector
            // request, and the others clear any chosen template.
            RadioListTipoPlantillaEtiqueta.AddItem(Articulo.TIPOETIQUETA_SIN_ETIQUETA, Strings.Get("sSinEtiqueta"));
            RadioListTipoPlantillaEtiqueta.AddItem(Articulo.TIPOETIQUETA_DEFECTO, Strings.Get("sEtiquetaPorDefecto"));
            RadioListTipoPlantillaEtiqueta.AddItem(Articulo.TIPOETIQUETA_SELECCIONADA_POR_USUARIO, Strings.Get("sSeleccionaEtiqueta"));
            RadioListTipoPlantillaEtiqueta.OnRadioButtonClick += RadioListTipoPlantillaEtiqueta_OnRadioButtonClick;

            // Leaving a tare box by keyboard commits that one field through the model.
            this.tBoxTaraVenta.OnExitPorTeclado += this.tBoxTaraVenta_OnExitPorTeclado;
            this.tBoxTaraEnvasado.OnExitPorTeclado += this.tBoxTaraEnvasado_OnExitPorTeclado;

            tbPesoAproximado.Text = Strings.Get("sPesoAproximado");
            tbMerma.Text = Strings.Get("sMerma");
            tbTaraVenta.Text = Strings.Get("sTaraVenta");
            tbTaraEnvasado.Text = Strings.Get("sTaraEnvasado");

            tbPreseleccion.Text = Strings.Get("sPreseleccion");
            tbUnidades.Text = Strings.Get("sUnidades");
            tbUnidades2.Text = Strings.Get("sUnidades");

            tbModeloEtiqueta.Text = Strings.Get("sModeloEtiqueta");

            tbUnidadesStock.Text = Strings.Get("sUnidades");
           
        }

        /// <summary>
        /// Resolved from DataContext on every access, so it is null when DataContext is unset or of
        /// another type.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get { return this.DataContext as IControllerEdicionArticulo; }
        }

        /// <summary>
        /// Walks Controller, then ModelEdicionArticulo, then the current item of SourceArticulo
        /// seen as IVirtualSource. It yields null if any link is missing or the current item is not
        /// an Articulo, and it is re-evaluated on each use.
        /// </summary>
        private Articulo ArticuloEdicion
        {
            get
            {
                Articulo articulo = null;

                if ((Controller != null) && (Controller.ModelEdicionArticulo != null))
                {
                    articulo = ((IVirtualSource)Controller.ModelEdicionArticulo.SourceArticulo).Current as Articulo;
                }

                return articulo;
            }
        }

        /// <summary>
        /// Dispatches on the sender's Name, so these cases must match the XAML element names. An
        /// unknown name leaves the article unchanged.
        /// </summary>
        private void OpcionGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if ((element == null) || (String.IsNullOrEmpty(element.Name)))
            {
                return;
            }

            if (this.ArticuloEdicion == null)
            {
                return;
            }

            switch (element.Name)
            {
                case "PanelOpcionUnidades":
                    this.ArticuloEdicion.TipoPreseleccion = Articulo.TIPOPRESELECCION_UNIDADES;
                    this.ArticuloEdicion.UnidadesPreseleccion = 0.1M;
                    break;
                case "PanelOpcionPeso":
                    this.ArticuloEdicion.TipoPreseleccion = Articulo.TIPOPRESELECCION_PESO;
                    this.ArticuloEdicion.UnidadesPreseleccion = 0.1M;
                    break;
                case "PanelOpcionImporte":
                    this.ArticuloEdicion.TipoPreseleccion = Articulo.TIPOPRESELECCION_IMPORTE;
                    this.ArticuloEdicion.UnidadesPreseleccion = 0.1M;
                    break;
                default:
                    break;
            }

            // Focus follows the article's stored type, so the default case refocuses the box for
            // whatever type was already set.
            this.SetKeyboardFocusEdicionUnidades(this.ArticuloEdicion.TipoPreseleccion);
        }

        private void RadioListTipoPreseleccion_OnRadioButtonClick(object sender, RadioButtonListSelectionChangedEventArgs e)
        {
            if (this.ArticuloEdicion == null)
            {
                return;
            }

            // Here only the units are reset, and the focus target comes from the clicked value,
            // not from the article's stored TipoPreseleccion.
            this.ArticuloEdicion.UnidadesPreseleccion = 0.1M;
            this.SetKeyboardFocusEdicionUnidades((short)e.Value);
        }

        /// <summary>
        /// HelperView.SetFocus looks up the named box inside spTipoPreseleccion using the
        /// controller, and the returned element then gets keyboard focus. A value matching none of
        /// the three types leaves inputElemento null, so nothing is focused.
        /// </summary>
        private void SetKeyboardFocusEdicionUnidades(short value)
        {
            if (this.ArticuloEdicion == null)
            {
                return;
            }

            IInputElement inputElemento = null;

            switch (value)
            {
                case Articulo.TIPOPRESELECCION_PESO:

                    inputElemento = HelperView.SetFocus(this.spTipoPreseleccion, this.Controller, "tBoxKg");
                    break;
                case Articulo.TIPOPRESELECCION_IMPORTE:

                    inputElemento = HelperView.SetFocus(this.spTipoPreseleccion, this.Controller, "tBoxImporte");
                    break;
                case Articulo.TIPOPRESELECCION_UNIDADES:

                    inputElemento = HelperView.SetFocus(this.spTipoPreseleccion, this.Controller, "tBoxUnidades");
                    break;
            }

            if (inputElemento != null)
            {
                HelperView.SetFocus(inputElemento, true);
            }
        }
                                
        private void RadioListTipoPlantillaEtiqueta_OnRadioButtonClick(object sender, RadioButtonListSelectionChangedEventArgs e)
        {
            // On the selector path the event is raised even when no article is loaded, and the
            // template id is left for the selector's result to fill.
            int valueSelect = e.Value;

            if (valueSelect == Articulo.TIPOETIQUETA_SELECCIONADA_POR_USUARIO)
            {
                this.SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Etiqueta);
            }
            else if (this.ArticuloEdicion != null)
            {
                // Id 0 and an empty description together mark "no user template".
                this.ArticuloEdicion.IdPlantillaEtiqueta = 0;
                this.ArticuloEdicion.DescripcionPlantillaEtiqueta = "";
            }
        }
        
        /// <summary>
        /// Clicking the description reopens the selector whichever label option is selected.
        /// </summary>
        private void DescripcionPlantillaEtiqueta_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Etiqueta);
        }

        /// <summary>
        /// Public entry points let the host move focus straight to a tare box.
        /// </summary>
        public void SetKeyboardFocusToTaraVenta()
        {
            HelperView.SetFocus(this.tBoxTaraVenta, true);
        }

        public void SetKeyboardFocusToTaraEnvasado()
        {
            HelperView.SetFocus(this.tBoxTaraEnvasado, true);
        }

        private void tBoxTaraEnvasado_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo != null))
            {
                // Packing tare commits CampoEdicionArticulo.TaraEnvasado, while the sale tare
                // handler below commits CampoEdicionArticulo.Tara.
                this.Controller.ModelEdicionArticulo.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.TaraEnvasado);
            }
        }

        private void tBoxTaraVenta_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if ((this.Controller != null) && (this.Controller.ModelEdicionArticulo != null))
            {
                this.Controller.ModelEdicionArticulo.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.Tara);
            }
        }

        public event EventHandler<RegionFichaArticulo.SelectorRequieredEventArgs> OnSelectorRequiered;
        /// <summary>
        /// Raises OnSelectorRequiered with the requested selector type, and does nothing when no
        /// handler is attached.
        /// </summary>
        void SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector typeSelector)
        {
            if (OnSelectorRequiered != null)
            {
                OnSelectorRequiered(this, new RegionFichaArticulo.SelectorRequieredEventArgs(typeSelector));
            }
        }
    }
}
