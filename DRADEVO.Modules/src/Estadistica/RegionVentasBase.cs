/*
 * An abstract base for sales statistics screens builds shared controls in code: a title bar, a
 * connection-state panel, a date selector, a document-type selector, a report-preview button and a
 * training-mode checkbox. On Loaded it adds these, plus the list panel, to the subclass's Root
 * canvas. Subclasses supply Root, Initialize, GenerarInforme and, by overriding PanelListBox,
 * their own list panel. Previewing a report swaps this control's Content from Root to a
 * RegionInformeEstadistica. When that region closes, Content goes back to Root and Root gets the
 * controller taken from DataContext.
 */
using System;
using DRADEVO.Base;
using System.Windows.Controls;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Model.Estadistica;
using System.Windows;

namespace DRADEVO.Modules.Estadistica
{
    public abstract class RegionVentasBase : UserControl, IRegionEstadisticaFecha
    {
        /// <summary>
        /// Raised from the title bar close button. Subclasses may attach their own handlers to the
        /// same title bar as well.
        /// </summary>
        public event EventHandler OnClosed;

        /// <summary>
        /// Backing field for the lazily created PanelListBox. It is protected so subclass overrides
        /// can fill it with their own panel type.
        /// </summary>
        protected IPanelListBox panelListBox;

        public abstract Canvas Root { get; }

        public RegionVentasBase()
        {
            Loaded += RegionVentasBase_Loaded;

            BarraTitulo = new RegionBarraTitulo();
            BarraTitulo.Width = 1024;
            // Subscribers are read when the click happens, so handlers added to OnClosed after
            // construction are still called.
            BarraTitulo.OnClose += (sender, e) => {
                if (OnClosed != null)
                    OnClosed(this, new EventArgs());
            };

            ControlConexion = new ContentControl();
            ControlConexion.DataContext = DRADEVO.Model.ControlConexion.Instance;
            ControlConexion.Style = (Style)Application.Current.Resources["StylePanelDesconexion"];
            // The initial visibility is computed once here from IsOnLine. The DataContext gives
            // the style the same connection instance.
            ControlConexion.Visibility = DRADEVO.Model.ControlConexion.Instance.IsOnLine ? Visibility.Collapsed : Visibility.Visible;
            Canvas.SetLeft(ControlConexion, 350);

            SelectorFecha = new ToolBarSelectorFecha();
            SelectorTipoDocumento = new FrameSelectorTipoDocumento();
            // The date bar and the type summary sit below the list; the type balloon opens above.
            Canvas.SetLeft((UIElement)SelectorFecha, 10);
            Canvas.SetTop((UIElement)SelectorFecha, 690);
            Canvas.SetLeft((UIElement)SelectorTipoDocumento, 600);
            Canvas.SetTop((UIElement)SelectorTipoDocumento, 650);
            ((FrameSelectorTipoDocumento)SelectorTipoDocumento).ShowBalloonEncimaSelector = true;

            ButtonVerInforme = new Button();
            ButtonVerInforme.Content = Recursos.Strings.Get("sPrevisualizarInforme");
            ButtonVerInforme.Click += new RoutedEventHandler(ButtonVerInforme_Click);
            Canvas.SetLeft(ButtonVerInforme, 750);
            Canvas.SetTop(ButtonVerInforme, 55);

            try
            {
                // TryFindResource returns null when the resource is missing, and then the button
                // keeps its default style. The empty catch ignores any other failure.
                Style style = (Style)Application.Current.TryFindResource("StyleBotonVerDocumentoEstadisitica");
                if (style != null)
                    ButtonVerInforme.Style = style;
            }
            catch { }

            CheckVerVentasModoTraining = new CheckBox();
            CheckVerVentasModoTraining.Content = Recursos.Strings.Get("sModoTraining");
            Canvas.SetTop(CheckVerVentasModoTraining, 660);
            Canvas.SetLeft(CheckVerVentasModoTraining, 10);

            // The checkbox is always added to the root but is visible only when training mode is
            // enabled in configuration.
            CheckVerVentasModoTraining.Visibility = HelperConfigManager.UseTrainingMode ? Visibility.Visible : Visibility.Collapsed;
        }

        void RegionVentasBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a root canvas, none of the shared controls are placed.
            if (Root == null)
                return;

            // Loaded can fire more than once, for example after Content is switched back from a
            // preview. The Contains checks stop an element being added twice, which WPF rejects
            // because an element can have only one parent.
            if (!Root.Children.Contains(BarraTitulo))
                Root.Children.Add(BarraTitulo);

            if (!Root.Children.Contains(ControlConexion))
                Root.Children.Add(ControlConexion);

            // This first access creates the panel, so the subclass override decides its type.
            if (!Root.Children.Contains(PanelListBox as UIElement))
                Root.Children.Add(PanelListBox as UIElement);

            if (!Root.Children.Contains(SelectorFecha as UIElement))
                Root.Children.Add(SelectorFecha as UIElement);

            if (!Root.Children.Contains(SelectorTipoDocumento as UIElement))
                Root.Children.Add(SelectorTipoDocumento as UIElement);

            if (!Root.Children.Contains(ButtonVerInforme))
                Root.Children.Add(ButtonVerInforme);

            if (!Root.Children.Contains(CheckVerVentasModoTraining))
                Root.Children.Add(CheckVerVentasModoTraining);
        }

        public abstract void Initialize();

        protected RegionBarraTitulo BarraTitulo { get; set; }

        protected ContentControl ControlConexion { get; set; }

        public IToolBarSelectorFecha SelectorFecha { get; protected set; }

        public IFrameSelectorTipoDocumento SelectorTipoDocumento { get; set; }

        protected virtual IPanelListBox PanelListBox
        {
            get
            {
                if (panelListBox == null)
                {
                    panelListBox = new PanelListBox();
                }
                return panelListBox;
            }
        }

        protected Button ButtonVerInforme { get; set; }

        protected CheckBox CheckVerVentasModoTraining { get; set; }

        private IRegionInformeEstadistica RegionInformeEstadistica { get; set; }

        public abstract IInformeEstadistica GenerarInforme(out string tituloInforme);

        public IControllerEstadistica Controller { get { return DataContext as IControllerEstadistica; } }

        void ButtonVerInforme_Click(object sender, RoutedEventArgs e)
        {
            // Only one preview can be open at a time. Further clicks are ignored until it closes
            // and the property is reset.
            if (RegionInformeEstadistica == null)
            {
                RegionInformeEstadistica = new RegionInformeEstadistica();
                // The region is shown and hooked before the report is generated and handed to it.
                ShowRegion(RegionInformeEstadistica as UIElement);
                RegionInformeEstadistica.OnClosed += new EventHandler<EventArgs>(regionInformeEstadistica_OnClosed);

                string titulo = "";
                IInformeEstadistica informe = GenerarInforme(out titulo);
                RegionInformeEstadistica.ShowPreview(informe, titulo);
            }
        }

        void regionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            if (RegionInformeEstadistica != null)
            {
                // A new delegate instance still removes the handler, because delegate equality
                // compares target and method.
                RegionInformeEstadistica.OnClosed -= new EventHandler<EventArgs>(regionInformeEstadistica_OnClosed);

                HideRegion(RegionInformeEstadistica as UIElement);
                RegionInformeEstadistica = null;
            }
        }

        protected void ShowRegion(UIElement region)
        {
            // Showing the region that is already displayed does nothing.
            if (region == null || region == Content)
                return;
            Content = region;
        }

        protected void HideRegion(UIElement region)
        {
            // Only acts when the given region is the current content, so a stale call cannot
            // replace a different view.
            if (region == null || Content != region)
                return;

            Content = Root;
            // After Root is put back as content it gets the controller explicitly as its
            // DataContext.
            Root.DataContext = Controller;
        }
    }
}
