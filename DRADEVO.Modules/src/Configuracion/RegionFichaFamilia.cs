/*
 * Lets the user edit one product family, shown as a styled preview with color, image, traceability
 * sheet, label template and the sections it belongs to. The family edited is always the one the
 * DataContext's controller exposes as `TreeSourceSeccion.CurrentFamilia`, read again on every
 * access. Toolbar commands, navigation buttons and section clicks forward that family to the model
 * for create, delete, save, validate and move. `Initialize` must be called with the model to hook
 * its `OnAction` event and start editing; a `CerrarPanel` action unhooks it, disposes the image
 * selector and raises `OnClosed`. The lookup panels are built on demand, laid over `CanvasRoot`
 * while `RegionFicha` is collapsed, and discarded when they close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Base;
using DRADEVO.Modules.Venta;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Modules.Etiquetas;
using System.Windows.Ink;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para RegionFichaFamilia.xaml
    /// </summary>
    public partial class RegionFichaFamilia : UserControl, IRegionFichaFamilia
    {
        /// <summary>
        /// Built by `lookUpTipoFichaTrazabilidad_Click` and reset to null by
        /// `RemoveFrameBusquedaTipoFichaTrazabilidad`, so each opening after a close builds a new
        /// frame with fresh handlers.
        /// </summary>
        FrameBusquedaTipoFichaTrazabilidad frameBusquedaTipoFichaTrazabilidad = null;
        /// <summary>
        /// Same lifecycle as the traceability lookup, but created with new-item and import options
        /// switched off.
        /// </summary>
        RegionBusquedaEtiqueta frameBusquedaEtiqueta = null;

        public RegionFichaFamilia()
        {
            InitializeComponent();

            regionTeclado.ShowTecladoAlfabetico(true);

            BarraTitulo.Titulo = Strings.Get("sFamilias");
            BarraTitulo.OnClose += BarraTitulo_OnClose;

            ToolBarFichaFamilia.Comandos = new ComandosFichaFamilia();
            ToolBarFichaFamilia.ComandoSelected += ToolBarFichaFamilia_ComandoSelected;

            regionSeleccionColor.OnColorSelected += regionSeleccionColor_OnColorSelected;

            // While the DataContext holds no controller, `Familia` is null: nothing is subscribed
            // and the save command starts disabled.
            InscribirseEventosTreeSource();
            ActualizarEstadoOpcionGuardar();

            // A new controller can arrive after construction, so the tree source events are hooked
            // and the save state recomputed for it.
            this.DataContextChanged += (sender, e) =>
            {
                InscribirseEventosTreeSource();
                ActualizarEstadoOpcionGuardar();
            };

            // The image selector and `RegionFicha` take turns: the selector is shown only while
            // the card is collapsed, and vice versa.
            regionSelectorImagen.Hide();
            regionSelectorImagen.OnImagenSeleccionada += regionSelectorImagen_OnImagenSeleccionada;

            //textos
            tbDescripcion.Text = Strings.Get("sDescripcion");
            btQuitarImagen.Content = Strings.Get("sQuitarImagen");
            tbImagen.Text = Strings.Get("sColocarImagen");
            tbColores.Text = Strings.Get("sColor");
            tbFichaTrazabilidad.Text = Strings.Get("sFichaTrazabilidad");
            btEditarArticulos.Content = Strings.Get("sEditarArticulos");
            tbMostradores.Text = Strings.Get("sMostradores");
            tbCodigo.Text = Strings.Get("sCodigo");
            tbPlantillaEtiqueta.Text = Strings.Get("sEtiqueta");
        }


        #region IRegion members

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

        /// <summary>
        /// Null when the DataContext is not an `IControllerEdicionArticulo`, which is why nearly
        /// every handler checks it first.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get
            {
                return this.DataContext as IControllerEdicionArticulo;
            }
        }

        public IRegionTeclado RegionTeclado
        {
            get
            {
                return regionTeclado;
            }
        }

        /// <summary>
        /// Walks controller, model and tree source on each read and yields null if any link is
        /// missing. Because it is not cached, a handler that reads it twice can see two different
        /// families if the tree source moves in between.
        /// </summary>
        private Familia Familia
        {
            get
            {
                Familia familia = null;
                if ((Controller != null) && (Controller.ModelEdicionArticulo != null) && (Controller.ModelEdicionArticulo.TreeSourceSeccion !=null))
                {
                    familia = Controller.ModelEdicionArticulo.TreeSourceSeccion.CurrentFamilia;

                }
                return familia;
            }
        }

        public bool IsRegionVisible
        {
            get
            {
                return (this.Visibility == Visibility.Visible);
            }
            set
            {
                this.Visibility = (value == true ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Order matters: `OnAction` is hooked before `IniciarEdicionFamilia` so actions raised
        /// while editing starts are not missed. When editing a family directly
        /// (`TipoEdicionArticulo.Familia`) the previous/next buttons are hidden; for any other edit
        /// type they are shown.
        /// </summary>
        public void Initialize(IModelEdicionArticulo model)
        {
            HelperView.SetFocus(this.tBoxDescripcion);
            if (model != null)
            {
                model.OnAction += model_OnAction;
                model.IniciarEdicionFamilia();
                ListBoxSecciones.ItemsSource = model.Secciones;

                if (model.TreeSourceSeccion != null)
                {
                    // Called before the null check below because `RefrescarStylePreviewFamilia`
                    // ignores a null family itself.
                    RefrescarStylePreviewFamilia(model.TreeSourceSeccion.CurrentFamilia);
                    if (model.TreeSourceSeccion.CurrentFamilia != null)
                    {
                        regionSeleccionColor.SeleccionarColor(model.TreeSourceSeccion.CurrentFamilia.Color);
                    }
                    else
                    {
                        regionSeleccionColor.DeseleccionarColor();
                    }
                }

                var tipoEdicion = model.TipoEdicion;
                switch (tipoEdicion)
                {
                    case TipoEdicionArticulo.Familia:
                        btIrAnteriorFamilia.Visibility = Visibility.Collapsed;
                        btIrSiguienteFamilia.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        btIrAnteriorFamilia.Visibility = Visibility.Visible;
                        btIrSiguienteFamilia.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// `CerrarPanel` runs the full teardown; both editing actions put the caret in the code
        /// box. Other actions are ignored here.
        /// </summary>
        private void model_OnAction(object sender, ActionEdicionArticuloEventArgs e)
        {
            switch (e.Action)
            {
                case ActionEdicionArticulo.CerrarPanel:
                    Finalizar();
                    break;
                case ActionEdicionArticulo.EditandoSeccion:
                case ActionEdicionArticulo.EditandoFamilia:
                    HelperView.SetFocus(tBoxCodigo, true);
                    break;
            }
        }

        /// <summary>
        /// Only asks the model to finish editing; the local teardown in `Finalizar` runs when a
        /// `CerrarPanel` action comes back through `model_OnAction`.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if ((Controller != null) && (Controller.ModelEdicionArticulo != null))
            {
                Controller.ModelEdicionArticulo.FinalizarEdicionFamilia();
            }
        }

        /// <summary>
        /// Unhooks `OnAction` first so no further model actions reach this control, then frees the
        /// image selector before telling listeners the region closed.
        /// </summary>
        private void Finalizar()
        {
            if ((Controller != null) && (Controller.ModelEdicionArticulo != null))
            {
                Controller.ModelEdicionArticulo.OnAction -= model_OnAction;
            }

            regionSelectorImagen.Dispose();

            SendOnClosed();
        }

        /// <summary>
        /// Commands are dropped when no model is reachable. Delete and save receive the family
        /// current at click time, which may be null.
        /// </summary>
        private void ToolBarFichaFamilia_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            if ((Controller == null) || (Controller.ModelEdicionArticulo == null))
            {
                return;
            }

            switch (e.Comando.Id)
            {
                case ComandosFichaFamilia.NUEVA:
                    Controller.ModelEdicionArticulo.NewFamilia();
                    break;
                case ComandosFichaFamilia.ELIMINAR:
                    Controller.ModelEdicionArticulo.DeleteFamilia(Familia);
                    break;
                case ComandosFichaFamilia.GUARDAR:
                    Controller.ModelEdicionArticulo.SaveFamilia(Familia);
                    break;
            }
        }

        /// <summary>
        /// Moving on to article editing is allowed only if the model accepts the current family; on
        /// failure nothing else happens here.
        /// </summary>
        private void btEditarArticulos_Click(object sender, RoutedEventArgs e)
        {
            if ((Controller != null) && (Controller.ModelEdicionArticulo != null))
            {
                bool valido = Controller.ModelEdicionArticulo.ValidarFamilia(Familia);
                if (valido)
                {
                    Controller.ModelEdicionArticulo.IniciarEdicionArticulos();
                }
            }
        }


        /// <summary>
        /// `RegionFicha` is restored before the cancellation check, so cancelling also returns to
        /// the card. On acceptance the chosen file's full path is handed to the family, and the
        /// preview is restyled to show the new image.
        /// </summary>
        private void regionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            regionSelectorImagen.Hide();
            RegionFicha.Visibility = Visibility.Visible;
            if ((e.Cancelled == false) && (Controller != null) && (Controller.ModelEdicionArticulo != null))
            {
                Familia familia = Controller.ModelEdicionArticulo.TreeSourceSeccion.CurrentFamilia;
                if(familia != null)
                {
                    familia.AsignarImagenFromFichero(e.Imagen.FullName);
                }
                RefrescarStylePreviewFamilia(Familia);
            }
        }

        /// <summary>
        /// Clicking the image area and the search button both open the same selector in place of
        /// the card.
        /// </summary>
        private void SeleccionarImagen_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RegionFicha.Visibility = Visibility.Collapsed;
            regionSelectorImagen.Show();
        }

        private void btBuscarImagen_Click(object sender, RoutedEventArgs e)
        {
            RegionFicha.Visibility = Visibility.Collapsed;
            regionSelectorImagen.Show();
        }

        /// <summary>
        /// Clearing the image sets it to null and restyles the preview at once.
        /// </summary>
        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if (Familia != null)
            {
                Familia.Imagen = null;
                RefrescarStylePreviewFamilia(Familia);
            }
        }

        /// <summary>
        /// The color is stored on the family as its hex code string, then the preview is restyled
        /// so the change shows immediately.
        /// </summary>
        private void regionSeleccionColor_OnColorSelected(object sender, ColorSelectedEventArgs e)
        {
            if (Familia != null)
            {
                Familia.Color = e.Color.HexCodigo;
                RefrescarStylePreviewFamilia(Familia);
            }
        }

        /// <summary>
        /// `StyleSelectorFamilia` picks a style from the family's state for the preview item. The
        /// style is reassigned only when it differs, so an unchanged family does not restyle the
        /// preview. A null family leaves the preview as it was.
        /// </summary>
        private void RefrescarStylePreviewFamilia(Familia familia)
        {
            if (familia != null)
            {
                StyleSelectorFamilia selector = new StyleSelectorFamilia();
                Style style = selector.SelectStyle(familia, this.listBoxItemPreview);
                if (this.listBoxItemPreview.Style != style)
                {
                    this.listBoxItemPreview.Style = style;
                }
            }
        }

        /// <summary>
        /// Leaving the code box by keyboard triggers validation for its side effects only; the
        /// result is not used.
        /// </summary>
        private void tBoxCodigo_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if ((Controller != null) && (Controller.ModelEdicionArticulo != null))
            {
                Controller.ModelEdicionArticulo.ValidarFamilia(Familia);
            }
        }

        /// <summary>
        /// Navigation happens only when the current family validates, so an invalid family keeps
        /// the user on it. Previous works the same way.
        /// </summary>
        private void btIrSiguienteFamilia_Click(object sender, RoutedEventArgs e)
        {
            if ((Controller != null) && (Controller.ModelEdicionArticulo != null) && (Controller.ModelEdicionArticulo.TreeSourceSeccion != null))
            {
                bool valido = Controller.ModelEdicionArticulo.ValidarFamilia(Familia);
                if (valido)
                {
                    Controller.ModelEdicionArticulo.TreeSourceSeccion.NextFamilia();
                }
            }
        }

        private void btIrAnteriorFamilia_Click(object sender, RoutedEventArgs e)
        {
            if ((Controller != null) && (Controller.ModelEdicionArticulo != null) && (Controller.ModelEdicionArticulo.TreeSourceSeccion != null))
            {
                bool valido = Controller.ModelEdicionArticulo.ValidarFamilia(Familia);
                if (valido)
                {
                    Controller.ModelEdicionArticulo.TreeSourceSeccion.PreviousFamilia();
                }
            }
        }

        /// <summary>
        /// Needs the full controller → model → tree source chain; if any part is missing, no events
        /// are hooked.
        /// </summary>
        private void InscribirseEventosTreeSource()
        {
            if ((Controller != null) && (Controller.ModelEdicionArticulo != null) && (Controller.ModelEdicionArticulo.TreeSourceSeccion != null))
            {
                Controller.ModelEdicionArticulo.TreeSourceSeccion.OnFamiliaModificadaChanged += TreeSourceSeccion_OnFamiliaModificadaChanged;
                Controller.ModelEdicionArticulo.TreeSourceSeccion.CurrentFamiliaChanged += TreeSourceSeccion_CurrentFamiliaChanged;
            }
        }

        /// <summary>
        /// Keeps the whole card in step with the new current family: preview, color picker, focus
        /// on the description and the enabled state of panels and commands.
        /// </summary>
        private void TreeSourceSeccion_CurrentFamiliaChanged(object sender, EventArgs e)
        {
            RefrescarStylePreviewFamilia(Familia);
            if (Familia != null)
            {
                regionSeleccionColor.SeleccionarColor(Familia.Color);
            }
            else
            {
                regionSeleccionColor.DeseleccionarColor();
            }
            HelperView.SetFocus(tBoxDescripcion);
            ActualizarEstadoFicha();
        }

        void TreeSourceSeccion_OnFamiliaModificadaChanged(object sender, EventArgs e)
        {
            ActualizarEstadoOpcionGuardar();
        }

        /// <summary>
        /// Save is enabled only when a family exists and reports `IsModified`. With no family it is
        /// disabled.
        /// </summary>
        private void ActualizarEstadoOpcionGuardar()
        {
            bool isFamiliaModificada = false;
            if (Familia != null)
            {
                isFamiliaModificada = Familia.IsModified;
            }
            ToolBarFichaFamilia.SetComandoEnabled(ComandosFichaFamilia.GUARDAR, isFamiliaModificada);
        }

        /// <summary>
        /// With a family, every panel is enabled at full opacity, delete and new are on, and save
        /// follows the modified flag. Without one, the panels are disabled and dimmed to 0.17
        /// opacity, delete and save are off, and new stays on so a family can still be created.
        /// </summary>
        private void ActualizarEstadoFicha()
        {
            if (Familia != null)
            {
                this.PanelEdicionCampos.IsEnabled = true;
                this.PanelNavegacion.IsEnabled = true;
                this.PanelSeccionesFamilia.IsEnabled = true;
                this.btEditarArticulos.IsEnabled = true;

                this.PanelEdicionCampos.Opacity = 1.0;
                this.PanelNavegacion.Opacity = 1.0;
                this.PanelSeccionesFamilia.Opacity = 1.0;
                this.btEditarArticulos.Opacity = 1.0;

                ToolBarFichaFamilia.SetComandoEnabled(ComandosFichaFamilia.ELIMINAR, true);
                ToolBarFichaFamilia.SetComandoEnabled(ComandosFichaFamilia.NUEVA, true);

                ActualizarEstadoOpcionGuardar();
            }
            else
            {
                this.PanelEdicionCampos.IsEnabled = false;
                this.PanelNavegacion.IsEnabled = false;
                this.PanelSeccionesFamilia.IsEnabled = false;
                this.btEditarArticulos.IsEnabled = false;

                this.PanelEdicionCampos.Opacity = 0.17;
                this.PanelNavegacion.Opacity = 0.17;
                this.PanelSeccionesFamilia.Opacity = 0.17;
                this.btEditarArticulos.Opacity = 0.17;

                ToolBarFichaFamilia.SetComandoEnabled(ComandosFichaFamilia.ELIMINAR, false);
                ToolBarFichaFamilia.SetComandoEnabled(ComandosFichaFamilia.GUARDAR, false);
                ToolBarFichaFamilia.SetComandoEnabled(ComandosFichaFamilia.NUEVA, true);
            }
        }

        #endregion

        /// <summary>
        /// The `Contains` check keeps a reused frame from being added to `CanvasRoot` a second
        /// time.
        /// </summary>
        private void lookUpTipoFichaTrazabilidad_Click(object sender, EventArgs e)
        {
            RegionFicha.Visibility = Visibility.Collapsed;
            if (frameBusquedaTipoFichaTrazabilidad == null)
            {
                frameBusquedaTipoFichaTrazabilidad = new FrameBusquedaTipoFichaTrazabilidad();
                frameBusquedaTipoFichaTrazabilidad.OnClosed += frameBusquedaTipoFichaTrazabilidad_OnClosed;
                frameBusquedaTipoFichaTrazabilidad.OnTipoFichaSeleccionada += frameBusquedaTipoFichaTrazabilidad_OnTipoFichaSeleccionada;
            }
            if (!CanvasRoot.Children.Contains(frameBusquedaTipoFichaTrazabilidad))
            {
                CanvasRoot.Children.Add(frameBusquedaTipoFichaTrazabilidad);
            }
        }

        /// <summary>
        /// The frame is removed before the values are copied. The family receives both the sheet id
        /// and its description, so the card can show the name without another lookup.
        /// </summary>
        private void frameBusquedaTipoFichaTrazabilidad_OnTipoFichaSeleccionada(object sender, TipoFichaTrazabilidadSeleccionadaEventArgs e)
        {
            RemoveFrameBusquedaTipoFichaTrazabilidad();
            RegionFicha.Visibility = Visibility.Visible;

            if (Familia != null)
            {
                Familia.IdTipoFichaTrazabilidad = e.TipoFicha.IdTipoFicha;
                Familia.DescripcionTipoFichaTrazabilidad = e.TipoFicha.Descripcion;
            }
        }

        private void frameBusquedaTipoFichaTrazabilidad_OnClosed(object sender, EventArgs e)
        {
            RemoveFrameBusquedaTipoFichaTrazabilidad();
            RegionFicha.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Unhooks both handlers, takes the frame off the canvas and forgets it, so the next lookup
        /// starts with a new instance.
        /// </summary>
        private void RemoveFrameBusquedaTipoFichaTrazabilidad()
        {
            if (frameBusquedaTipoFichaTrazabilidad != null)
            {
                frameBusquedaTipoFichaTrazabilidad.OnClosed -= frameBusquedaTipoFichaTrazabilidad_OnClosed;
                frameBusquedaTipoFichaTrazabilidad.OnTipoFichaSeleccionada -= frameBusquedaTipoFichaTrazabilidad_OnTipoFichaSeleccionada;
                if (CanvasRoot.Children.Contains(frameBusquedaTipoFichaTrazabilidad))
                {
                    CanvasRoot.Children.Remove(frameBusquedaTipoFichaTrazabilidad);
                }
                frameBusquedaTipoFichaTrazabilidad = null;
            }
        }

        /// <summary>
        /// Clearing is delegated to the family, which decides which of its fields to reset.
        /// </summary>
        private void btQuitarTipoFichaTrazabilidad_Click(object sender, RoutedEventArgs e)
        {
            if (Familia != null)
            {
                Familia.QuitarTipoFichaTrazabilidad();
            }
        }

        /// <summary>
        /// Same overlay pattern as the traceability lookup.
        /// </summary>
        private void lookUpPlantillaEtiqueta_Click(object sender, EventArgs e)
        {
            RegionFicha.Visibility = Visibility.Collapsed;
            if (frameBusquedaEtiqueta == null)
            {
                frameBusquedaEtiqueta = new RegionBusquedaEtiqueta();
                frameBusquedaEtiqueta.IsNuevoEnabled = false;
                frameBusquedaEtiqueta.IsImportacionEnabled = false;
                frameBusquedaEtiqueta.OnClosed += frameBusquedaEtiqueta_OnClosed;
                frameBusquedaEtiqueta.OnEtiquetaSeleccionada += frameBusquedaEtiqueta_OnEtiquetaSeleccionada;

            }
            if (!CanvasRoot.Children.Contains(frameBusquedaEtiqueta))
            {
                CanvasRoot.Children.Add(frameBusquedaEtiqueta);
            }
        }

        /// <summary>
        /// Unlike the traceability lookup, values are assigned before removal, and a selection with
        /// no template changes nothing. The frame closes either way.
        /// </summary>
        private void frameBusquedaEtiqueta_OnEtiquetaSeleccionada(object sender, EtiquetaSeleccionadaEventArgs e)
        {
            if ((e.Plantilla != null) && (Familia != null))
            {
                Familia.IdPlantillaEtiqueta = e.Plantilla.Id;
                Familia.DescripcionPlantillaEtiqueta = e.Plantilla.Descripcion;
            }
            RemoveFrameBusquedaEtiqueta();
            RegionFicha.Visibility = Visibility.Visible;

        }

        private void frameBusquedaEtiqueta_OnClosed(object sender, EventArgs e)
        {
            RemoveFrameBusquedaEtiqueta();
            RegionFicha.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same teardown as `RemoveFrameBusquedaTipoFichaTrazabilidad`, for the label template
        /// lookup.
        /// </summary>
        private void RemoveFrameBusquedaEtiqueta()
        {
            if (frameBusquedaEtiqueta != null)
            {
                frameBusquedaEtiqueta.OnClosed -= frameBusquedaEtiqueta_OnClosed;
                frameBusquedaEtiqueta.OnEtiquetaSeleccionada -= frameBusquedaEtiqueta_OnEtiquetaSeleccionada;
                if (CanvasRoot.Children.Contains(frameBusquedaEtiqueta))
                {
                    CanvasRoot.Children.Remove(frameBusquedaEtiqueta);
                }
                frameBusquedaEtiqueta = null;
            }
        }

        /// <summary>
        /// Clearing is delegated to the family.
        /// </summary>
        private void btQuitarPlantillaEtiqueta_Click(object sender, RoutedEventArgs e)
        {
            if (Familia != null)
            {
                Familia.QuitarPlantillaEtiqueta();
            }
        }


        /// <summary>
        /// The section comes from the clicked element's DataContext. Its `IsSelected` value when
        /// the mouse is released decides the call: if true, the family is copied into that section;
        /// if false, the family is taken out of it.
        /// </summary>
        private void Seccion_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((Controller == null) || (Controller.ModelEdicionArticulo == null))
            {
                return;
            }

            Seccion seccion = (sender as FrameworkElement).DataContext as Seccion;
            if (seccion != null)
            {
                if (seccion.IsSelected)
                {
                    Controller.ModelEdicionArticulo.CopiarFamiliaToSeccion(Familia, seccion);
                }
                else
                {
                    Controller.ModelEdicionArticulo.QuitarFamiliaSeccion(Familia, seccion);
                }
            }
        }

        #region Eventos de región

        /// <summary>
        /// Raised once by `Finalizar` after the image selector is disposed.
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;
        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #endregion
    }

}
