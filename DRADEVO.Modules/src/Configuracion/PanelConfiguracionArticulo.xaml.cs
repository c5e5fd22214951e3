/*
 * WPF panel for editing an article's configuration, using its DataContext as an
 * IControllerEdicionArticulo whose model exposes the current article through SourceArticulo. Field
 * navigators drive the barcode and reference list boxes, and their edition-finished events commit
 * the field through FinalizarEdicionCampoArticulo. Lookups and image buttons do not open
 * selectors; they raise OnSelectorRequiered with a TypeSelector for the host to handle. The
 * CurrentChanged subscription follows the DataContext from one controller to the next, and each
 * article change resyncs the color selector and the list scroll positions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Utils;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para PanelConfiguracionArticulo.xaml
    /// </summary>
    public partial class PanelConfiguracionArticulo : UserControl
    {
        /// <summary>
        /// Raised by SendOnSelectorRequiered; the subscriber decides which selector to show for the
        /// given TypeSelector.
        /// </summary>
        public event EventHandler<RegionFichaArticulo.SelectorRequieredEventArgs> OnSelectorRequiered;

        public PanelConfiguracionArticulo()
        {
            InitializeComponent();
            // Registers the "tBoxCodigo" text box inside the "PanelFieldCodigo" panel so the
            // navigator can move focus into it for each barcode row.
            listBoxCodigosBarra.FieldNavigator.AddField("PanelFieldCodigo", "tBoxCodigo", TypeControl.TextBox);
            listBoxCodigosBarra.FieldNavigator.OnNewRecord += new EventHandler<CreateNewRecordRequieredEventArgs>(FieldNavigatorCodigoBarra_OnNewRecord);
            listBoxCodigosBarra.FieldNavigator.OnEditionFinished += new EventHandler<FieldEditionFinishedEventArgs>(FieldNavigatorCodigoBarra_OnEditionFinished);
            listBoxReferencias.FieldNavigator.AddField("PanelFieldReferencia", "tBoxReferencia", TypeControl.TextBox);
            // Only the barcode list may create records through its navigator; references can only
            // be edited.
            listBoxReferencias.FieldNavigator.CanCreateNewRecord = false;
            listBoxReferencias.FieldNavigator.OnEditionFinished += new EventHandler<FieldEditionFinishedEventArgs>(FieldNavigatorReferencias_OnEditionFinished);
            regionSeleccionColor.OnColorSelected += new EventHandler<ColorSelectedEventArgs>(regionSeleccionColor_OnColorSelected);
            listBoxReferencias.IsAutoScrollEnabled = false;
            listBoxCodigosBarra.IsAutoScrollEnabled = false;

            // If the DataContext is already a controller at construction, subscribe now; otherwise
            // the call returns at once and DataContextChanged subscribes later.
            InscribirseEventos(Controller, true);
            
            // Unsubscribes from the old controller before subscribing to the new one, so only the
            // active controller's article changes reach this panel, then resyncs the color
            // selection.
            DataContextChanged += (sender, e) => 
            {
                InscribirseEventos(e.OldValue as IControllerEdicionArticulo, false);
                InscribirseEventos(e.NewValue as IControllerEdicionArticulo, true);
                MarcarColorSelectorColores();
            };
            //Este caso lo contemplo porque cuando se crea una nueva ficha, el evento DataContextChanged no salta
            Loaded += (sender, e) => MarcarColorSelectorColores();
            //Textos Chapuzilla
            btNuevoCodigoBarra.Content = Strings.Get("sCodigoBarras");
            tbImpuestoTakeAway.Text = Strings.Get("sImpuestoTakeAway");
            tbImpuesto.Text = Strings.Get("sImpuesto");
            tbTipoVenta.Text = Strings.Get("sTipoVenta");
            tbFamilia.Text = Strings.Get("sFamilia");
            tbCodigo.Text = Strings.Get("sCodigo");
            tbDescripcion.Text = Strings.Get("sDescripcion");
            tbPlu.Text = Strings.Get("sPLU");
            tbImagen.Text = Strings.Get("sImagen");
            tbColores.Text = Strings.Get("sColores");
        }

        #region Eventos de Contexto
        
        /// <summary>
        /// Adds or removes SourceArticulo_CurrentChanged; removing with a fresh delegate works
        /// because delegates with the same target and method compare equal. A null controller is
        /// ignored.
        /// </summary>
        private void InscribirseEventos(IControllerEdicionArticulo controller, bool inscribirse)
        {
            if (controller == null) 
                return;
            
            if (inscribirse)
                controller.ModelEdicionArticulo.SourceArticulo.CurrentChanged += new EventHandler(SourceArticulo_CurrentChanged);
            else
                controller.ModelEdicionArticulo.SourceArticulo.CurrentChanged -= new EventHandler(SourceArticulo_CurrentChanged);

        }

        /// <summary>
        /// Null whenever the DataContext is not an IControllerEdicionArticulo, which is why most
        /// handlers check it first.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get { return DataContext as IControllerEdicionArticulo; }
        }

        /// <summary>
        /// Null when there is no controller or model, or when the current item of SourceArticulo is
        /// not an Articulo.
        /// </summary>
        private DRADEVO.Entities.Articulo CurrentArticulo
        {
            get
            {
                DRADEVO.Entities.Articulo articulo = null;

                if (Controller != null && Controller.ModelEdicionArticulo != null)
                {
                    articulo = Controller.ModelEdicionArticulo.SourceArticulo.Current as DRADEVO.Entities.Articulo;
                }

                return articulo;
            }
        }

        #endregion

        #region Eventos Navegador de Campos

        /// <summary>
        /// Creates the barcode through the model and cancels the navigator's request when the model
        /// returns nothing or an item that is not new.
        /// </summary>
        private void FieldNavigatorCodigoBarra_OnNewRecord(object sender, CreateNewRecordRequieredEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null) 
                return;

            CodigoBarra codigo = Controller.ModelEdicionArticulo.NewCodigoBarra();

            e.Cancel = (codigo == null || !codigo.IsNew);
        }

        /// <summary>
        /// Commits the barcode field once the navigator reports that editing ended.
        /// </summary>
        private void FieldNavigatorCodigoBarra_OnEditionFinished(object sender, FieldEditionFinishedEventArgs e)
        {
            if (Controller != null && Controller.ModelEdicionArticulo != null)
                Controller.ModelEdicionArticulo.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.CodigoBarra);
        }

        #endregion

        #region Interacción

        /// <summary>
        /// Uses the same NewCodigoBarra path as the navigator, but also moves focus into the new
        /// barcode's text box.
        /// </summary>
        private void btNuevoCodigoBarra_Click(object sender, RoutedEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null) 
                return;

            CodigoBarra codigo = Controller.ModelEdicionArticulo.NewCodigoBarra();

            if (codigo != null)
            {
                listBoxCodigosBarra.SetFocusToField("tBoxCodigo", codigo);
            }
        }

        public void SetKeyboardFocusToDescripcionArticulo()
        {
            HelperView.SetFocus(tBoxDescripcion,true);
        }

        /// <summary>
        /// Stores the chosen color's hex code on the current article; ignored when no article is
        /// current.
        /// </summary>
        private void regionSeleccionColor_OnColorSelected(object sender, ColorSelectedEventArgs e)
        {
            if (CurrentArticulo != null)
                CurrentArticulo.Color = e.Color.HexCodigo;
        }

        private void btSeleccionarImagen_Click(object sender, RoutedEventArgs e)
        {
            SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Imagen);
        }

        private void ImagenArticulo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Imagen);
        }

        /// <summary>
        /// Clears only the image data and keeps the ArticuloImagen object on the article.
        /// </summary>
        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if(CurrentArticulo != null && CurrentArticulo.ArticuloImagen != null)
                CurrentArticulo.ArticuloImagen.Imagen = null;
        }

        /// <summary>
        /// Selects the current article's Color in the selector, or clears the selection when no
        /// article is current.
        /// </summary>
        private void MarcarColorSelectorColores()
        {
            if (CurrentArticulo != null)
                this.regionSeleccionColor.SeleccionarColor(CurrentArticulo.Color);
            else
                this.regionSeleccionColor.DeseleccionarColor();
        }

        #region Controles de Informacion

        /// <summary>
        /// FinalizarEdicionCampoArticulo reports whether navigation happened; if it did not, focus
        /// returns to the same field and item that just finished editing.
        /// </summary>
        private void FieldNavigatorReferencias_OnEditionFinished(object sender, FieldEditionFinishedEventArgs e)
        {
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                var hasNavigated = Controller.ModelEdicionArticulo.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.ReferenciaExterna);

                if (!hasNavigated)
                    listBoxReferencias.SetFocusToField(e.FieldName, e.Item);
            }
        }

        #region Código de Barras

        /// <summary>
        /// Leaving the code text box by keyboard commits the Codigo field.
        /// </summary>
        private void tBoxCodigo_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (Controller != null && Controller.ModelEdicionArticulo != null)
                Controller.ModelEdicionArticulo.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.Codigo);
        }

        public void SetKeyboardFocusToCodigoArticulo()
        {
            HelperView.SetFocus(tBoxCodigo, true);
        }

        #endregion

        #endregion

        #endregion

        #region Asistencia
        
        /// <summary>
        /// Acts only in ficha mode, where a newly current article gets its color marked and both
        /// lists scrolled back to the start.
        /// </summary>
        private void SourceArticulo_CurrentChanged(object sender, EventArgs e)
        {
            if (Controller.ModelEdicionArticulo.IsModoFichaArticulo)
            {
                MarcarColorSelectorColores();
                listBoxCodigosBarra.ResetScroll();
                listBoxReferencias.ResetScroll();
            }
        }

        #endregion

        #region Configuración

        /// <summary>
        /// Both list boxes share the same virtual keyboard instance.
        /// </summary>
        public void AssignKeyboard(IVirtualKeyboard virtualKeyboard)
        {
            listBoxReferencias.VirtualKeyboard = virtualKeyboard;
            listBoxCodigosBarra.VirtualKeyboard = virtualKeyboard;
        }

        #endregion

        #region LookUps de Entidades de menu

        /// <summary>
        /// Each lookup only raises OnSelectorRequiered with its own TypeSelector.
        /// </summary>
        private void lookUpTipoVenta_Click(object sender, EventArgs e)
        {
            SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.TipoVenta);
        }

        private void lookUpImpuestoTakeAway_Click(object sender, EventArgs e)
        {
            SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.ImpuestoTakeAway);
        }

        private void lookUpFamilia_Click(object sender, EventArgs e)
        {
            SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Familia);
        }

        private void lookUpImpuesto_Click(object sender, EventArgs e)
        {
            SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Impuesto);
        }

        private void btVerDescripcionesExtendidas_Click(object sender, RoutedEventArgs e)
        {

            SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector.Descripciones);
        }

        #endregion

        #region Método Utilidad

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void SendOnSelectorRequiered(RegionFichaArticulo.TypeSelector typeSelector)
        {
            if (OnSelectorRequiered != null)
                OnSelectorRequiered(this, new RegionFichaArticulo.SelectorRequieredEventArgs(typeSelector));
        }

        #endregion
    }
}
