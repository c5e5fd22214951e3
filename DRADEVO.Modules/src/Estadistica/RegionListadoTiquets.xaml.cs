/*
 * Lets the user choose a period and print the tickets in it through a ModelListadoTiquets created
 * by Initialize. Choosing a period hides the listing panel and places a temporary period selector
 * on CanvasRoot. The selector's event removes it, shows the listing again and copies the dates
 * into the model unless the choice was cancelled. Printing swaps the print button for a cancel
 * button and locks the period panel and checkbox until the model reports completion. Closing is
 * refused with a popup while printing; otherwise the model is disposed and OnClosed is raised.
 */
namespace DRADEVO.Modules.Estadistica {
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using DRADEVO.Base;
    using DRADEVO.Utils;
    using DRADEVO.Entities;
    using DRADEVO.Model;
    using System;

    public partial class RegionListadoTiquets : System.Windows.Controls.UserControl, IRegionEstadistica {
        public RegionListadoTiquets() {
            InitializeComponent();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sListadoTiquets");
            tbPeriodo.Text = DRADEVO.Recursos.Strings.Get("sPeriodo");
            btImprimir.Content = DRADEVO.Recursos.Strings.Get("sImprimir");
            btCancelarImpresion.Content = DRADEVO.Recursos.Strings.Get("sCancelar");
            tbTitle.Text = DRADEVO.Recursos.Strings.Get("sTiquets");
            chkImpresionSimple.Content = DRADEVO.Recursos.Strings.Get("sSoloImprimirNumeroTiquetYImporte");
        }

        public IControllerEstadistica Controller {
            get {
                // Null when DataContext is unset or is not an IControllerEstadistica.
                return DataContext as IControllerEstadistica;
            }
        }

        public IModelListadoTiquets Model {
            get;
            private set;
        }

        public IRegionSelectorPeriodo RegionSelectorPeriodo {
            get;
            private set;
        }

        public void Initialize() {
            // Each call replaces the model. The caption is read after Model.Initialize, so it
            // shows the model's starting period.
            Model = new ModelListadoTiquets();
            Model.Initialize();
            // seteamos las caption de los lookup
            lookUpPeriodo.Caption = Model.LabelPeriodo;
        }

        #region Eventos

        void BarraTitulo_OnClose(object sender, EventArgs e) {
            if (Model != null) {
                if (Model.IsPrintingTiquets) {
                    // Closing is blocked while printing and only a message popup is shown. The
                    // region stays open and the model is kept.
                    var sService = DRADEVO.Base.Container.Instance.Get<IViewManager>();
                    sService.ShowMessagePopup(DRADEVO.Recursos.Strings.Get("sEspereAQueFinaliceImpresion"), 3);
                }
                else {
                    // The model is disposed and nulled before OnClosed is raised, so a later close
                    // takes the else branch and only raises the event.
                    Model.Dispose();
                    Model = null;
                    SendOnClosed();
                }
            }
            else {
                SendOnClosed();
            }
        }

        private void lookUpPeriodo_Click(object sender, System.EventArgs e) {
            // Only one period selector is open at a time. The listing is collapsed while it is
            // shown.
            if (RegionSelectorPeriodo == null) {
                regionListadoTiquet.Visibility = Visibility.Collapsed;
                RegionSelectorPeriodo = new RegionSelectorPeriodo();
                RegionSelectorPeriodo.OnPeriodoSelected += new EventHandler<PeriodoSelectedEventArgs>(RegionSelectorPeriodo_OnPeriodoSelected);
                // The Contains check keeps the same element from being added to the canvas twice.
                if (!CanvasRoot.Children.Contains(RegionSelectorPeriodo as UIElement)) {
                    CanvasRoot.Children.Add(RegionSelectorPeriodo as UIElement);
                }
                RegionSelectorPeriodo.Show(false);
            }
        }

        void RegionSelectorPeriodo_OnPeriodoSelected(object sender, PeriodoSelectedEventArgs e) {
            regionListadoTiquet.Visibility = Visibility.Visible;
            if (RegionSelectorPeriodo != null) {
                // The selector is detached, hidden and removed whether or not the choice was
                // cancelled.
                RegionSelectorPeriodo.OnPeriodoSelected -= new EventHandler<PeriodoSelectedEventArgs>(RegionSelectorPeriodo_OnPeriodoSelected);
                RegionSelectorPeriodo.Hide();
                if (CanvasRoot.Children.Contains(RegionSelectorPeriodo as UIElement)) {
                    CanvasRoot.Children.Remove(RegionSelectorPeriodo as UIElement);
                }
                RegionSelectorPeriodo = null;
            }
            // A cancelled selection leaves the model's dates and the caption as they were.
            if (!e.Cancelled) {
                Model.FechaInicio = e.FechaInicio;
                Model.FechaFin = e.FechaFin;
                lookUpPeriodo.Caption = Model.LabelPeriodo;
            }
        }

        void chkImpresionSimple_Click(object sender, RoutedEventArgs e) {
            if (Model != null) {
                // Records whether only the ticket number and amount should be printed.
                Model.IsImpresionSimpleSeleccionada = chkImpresionSimple.IsChecked.Value;
            }
        }

        private void btImprimir_Click(object sender, RoutedEventArgs e) {
            btImprimir.Visibility = Visibility.Collapsed;
            btCancelarImpresion.Visibility = Visibility.Visible;
            HelperView.SetEnabled(PanelSeleccionPeriodo, false);
            HelperView.SetEnabled(chkImpresionSimple, false);

            // Subscribes on every print. The completion handler unsubscribes, so each print run
            // holds exactly one subscription.
            Model.OnImpresionTiquetsFinalizada += new EventHandler<System.EventArgs>(Model_OnImpresionTiquetsFinalizada);
            Model.ImprimirTiquets();
        }

        private void btCancelarImpresion_Click(object sender, RoutedEventArgs e) {
            if (Model != null) {
                // Only forwards the cancel request. The buttons and panels are restored when the
                // model raises OnImpresionTiquetsFinalizada.
                Model.CancelarImpresion();
            }
        }

        /// <summary>
        /// Unsubscribes first, then puts back the print button and re-enables the inputs locked in
        /// btImprimir_Click.
        /// </summary>
        void Model_OnImpresionTiquetsFinalizada(object sender, System.EventArgs e) {
            if (Model != null) {
                Model.OnImpresionTiquetsFinalizada -= new EventHandler<System.EventArgs>(Model_OnImpresionTiquetsFinalizada);
            }
            // volvemos a habilitar todos los controles
            btImprimir.Visibility = Visibility.Visible;
            btCancelarImpresion.Visibility = Visibility.Collapsed;
            HelperView.SetEnabled(PanelSeleccionPeriodo, true);
            HelperView.SetEnabled(chkImpresionSimple, true);
        }
        #endregion

        // region para comunicar al regionmanager algo, por ahora solo dispara el evento OnClose
        private event EventHandler onClosed;
        /// <summary>
        /// Wraps a private delegate so SendOnClosed can test it for null before invoking.
        /// </summary>
        public event EventHandler OnClosed {
            add {
                onClosed += value;
            }
            remove {
                onClosed -= value;
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void SendOnClosed() {
            if (onClosed != null) {
                onClosed(this, new EventArgs());
            }
        }
    }
}
