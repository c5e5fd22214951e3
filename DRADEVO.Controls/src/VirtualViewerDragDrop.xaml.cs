/*
 * Wraps an inner drag-and-drop panel in a canvas, with a column of page markers on its left and a
 * strip of navigation buttons on its right. Most dependency properties are passed straight on to
 * the panel. The marker styles and button templates are measured to size the outer columns. The
 * panel's PropertyChanged notifications drive the work: they resize the layout, rebuild or scroll
 * the page markers, and enable or disable the forward and back buttons. Item-position and
 * selection events from the panel are raised again with this control as the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    public partial class VirtualViewerDragDrop : UserControl, IVirtualViewerDragDrop
    {
        #region .: Variables internas :.

        /// <summary>
        /// Backing delegates for the public events declared with custom accessors. They are only
        /// invoked by SendOnItemsPositionChanged and SendItemSeleccionado, so subscribers always
        /// receive this control as sender instead of the inner panel.
        /// </summary>
        private event ItemsPositionChangedEventHandler internalItemsPositionChangedEventHandler;
        private event ItemSelectedEventHandler internalItemSeleccionadoEventHandler;

        /// <summary>
        /// Size of one page marker. Width comes from the template of the current marker style.
        /// Height is rows per page times item height, so an item height of 50 with 3 rows per page
        /// gives 150.
        /// </summary>
        private Size sizeMarcadorPagina = new Size();
        /// <summary>
        /// Largest width and height of the two navigation button templates. RedimensionarControl
        /// uses its width to reserve space on the right of the panel.
        /// </summary>
        private Size sizeBotonNavegacion = new Size();

        /// <summary>
        /// Data objects of the current page markers, in the same order as the children of
        /// stackPanelMarcadores. CrearMarcadoresPagina clears and refills it together with the
        /// children.
        /// </summary>
        private List<InfoMarcadorPagina> infoMarcadoresPagina = new List<InfoMarcadorPagina>();

        #endregion

        #region .: Dependency properties :.

        #region ItemsSource

        public static readonly DependencyProperty ItemsSourceProperty =
                DependencyProperty.Register("ItemsSource", typeof(IVirtualSource), typeof(VirtualViewerDragDrop),
                    new PropertyMetadata(ItemsSource_changed));

        public IVirtualSource ItemsSource
        {
            get { return (IVirtualSource)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// A new source can change how many lines exist, so the button state is recomputed right
        /// after the panel receives it.
        /// </summary>
        private static void ItemsSource_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            IVirtualSource value = (IVirtualSource)e.NewValue;

            VirtualViewerDragDrop.PanelDragDrop.ItemsSource = value;

            VirtualViewerDragDrop.ActualizarEstadoBotonesNavegacion();
        }

        #endregion ItemsSource

        #region ItemSize

        public static readonly DependencyProperty ItemSizeProperty =
                DependencyProperty.Register("ItemSize", typeof(Size), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(new Size(0, 0), ItemSize_changed));

        public Size ItemSize
        {
            get { return (Size)GetValue(ItemSizeProperty); }
            set { SetValue(ItemSizeProperty, value); }
        }

        /// <summary>
        /// Only forwards the value. Marker resizing happens when the panel reports "ItemSize"
        /// through PropertyChanged.
        /// </summary>
        private static void ItemSize_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            Size value = (Size)e.NewValue;

            VirtualViewerDragDrop.PanelDragDrop.ItemSize = value;
        }
        #endregion ItemSize

        #region NumeroFilasPagina

        public static readonly DependencyProperty NumeroFilasPaginaProperty =
                DependencyProperty.Register("NumeroFilasPagina", typeof(int), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(1, NumeroFilasPagina_changed));

        public int NumeroFilasPagina
        {
            get { return (int)GetValue(NumeroFilasPaginaProperty); }
            set { SetValue(NumeroFilasPaginaProperty, value); }
        }

        /// <summary>
        /// Only forwards the value. Marker height and marker count are recalculated from the
        /// panel's "NumeroFilasPagina" notification.
        /// </summary>
        private static void NumeroFilasPagina_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            int value = (int)e.NewValue;

            VirtualViewerDragDrop.PanelDragDrop.NumeroFilasPagina = value;
        }

        #endregion NumeroFilasPagina

        #region AllowDrag

        public static readonly DependencyProperty AllowDragProperty =
                DependencyProperty.Register("AllowDrag", typeof(bool), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(false, AllowDrag_changed));

        public bool AllowDrag
        {
            get { return (bool)GetValue(AllowDragProperty); }
            set { SetValue(AllowDragProperty, value); }
        }

        private static void AllowDrag_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            bool value = (bool)e.NewValue;

            // Writes through the named element panelDragDrop, the same object the PanelDragDrop
            // property returns.
            VirtualViewerDragDrop.panelDragDrop.AllowDrag = value;
        }

        #endregion AllowDrag

        #region DurationAnimationDragDrop

        /// <summary>
        /// Default is 200, given as a parsed string; the panel decides what unit the value means.
        /// </summary>
        public static readonly DependencyProperty DurationAnimationDragDropProperty =
                DependencyProperty.Register("DurationAnimationDragDrop", typeof(double), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(double.Parse("200"), DurationAnimationDragDrop_changed));

        public double DurationAnimationDragDrop
        {
            get { return (double)GetValue(DurationAnimationDragDropProperty); }
            set { SetValue(DurationAnimationDragDropProperty, value); }
        }

        private static void DurationAnimationDragDrop_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            double value = (double)e.NewValue;

            VirtualViewerDragDrop.PanelDragDrop.DurationAnimationDragDrop = value;
        }

        #endregion DurationAnimationDragDrop

        #region IsMarcadoresPaginaVisible

        public static readonly DependencyProperty IsMarcadoresPaginaVisibleProperty =
                DependencyProperty.Register("IsMarcadoresPaginaVisible", typeof(bool), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(true, IsMarcadoresPaginaVisible_changed));

        public bool IsMarcadoresPaginaVisible
        {
            get { return (bool)GetValue(IsMarcadoresPaginaVisibleProperty); }
            set { SetValue(IsMarcadoresPaginaVisibleProperty, value); }
        }

        /// <summary>
        /// Collapsed removes the column from layout. RedimensionarControl then reads this property
        /// again and gives the freed width back to the panel.
        /// </summary>
        private static void IsMarcadoresPaginaVisible_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            bool value = (bool)e.NewValue;

            VirtualViewerDragDrop.marcadorPaginas.Visibility = value ? Visibility.Visible : Visibility.Collapsed;

            VirtualViewerDragDrop.RedimensionarControl();
        }

        #endregion IsMarcadoresPaginaVisible

        #region IsBotonesNavegacionVisible

        public static readonly DependencyProperty IsBotonesNavegacionVisibleProperty =
                DependencyProperty.Register("IsBotonesNavegacionVisible", typeof(bool), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(true, IsBotonesNavegacionVisible_changed));

        public bool IsBotonesNavegacionVisible
        {
            get { return (bool)GetValue(IsBotonesNavegacionVisibleProperty); }
            set { SetValue(IsBotonesNavegacionVisibleProperty, value); }
        }

        /// <summary>
        /// As with the markers, hiding the buttons collapses the strip and RedimensionarControl
        /// stops subtracting its width from the panel.
        /// </summary>
        private static void IsBotonesNavegacionVisible_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            bool value = (bool)e.NewValue;

            VirtualViewerDragDrop.botoneraNavegacion.Visibility = value ? Visibility.Visible : Visibility.Collapsed;

            VirtualViewerDragDrop.RedimensionarControl();
        }

        #endregion IsBotonesNavegacionVisible

        #region ItemStyleSelector

        public static readonly DependencyProperty ItemStyleSelectorProperty =
                DependencyProperty.Register("ItemStyleSelector", typeof(StyleSelector), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(ItemStyleSelector_changed));

        public StyleSelector ItemStyleSelector
        {
            get { return (StyleSelector)GetValue(ItemStyleSelectorProperty); }
            set { SetValue(ItemStyleSelectorProperty, value); }
        }

        private static void ItemStyleSelector_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            StyleSelector value = (StyleSelector)e.NewValue;

            VirtualViewerDragDrop.PanelDragDrop.ItemStyleSelector = value;
        }

        #endregion ItemStyleSelector

        #region ItemStyle

        public static readonly DependencyProperty ItemStyleProperty =
                DependencyProperty.Register("ItemStyle", typeof(Style), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(ItemStyle_changed));

        public Style ItemStyle
        {
            get { return (Style)GetValue(ItemStyleProperty); }
            set { SetValue(ItemStyleProperty, value); }
        }

        /// <summary>
        /// Sets ItemStyle through the concrete PanelDragDrop type, so the inner panel has to be
        /// that class and not just any IPanelDragDrop.
        /// </summary>
        private static void ItemStyle_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            Style value = (Style)e.NewValue;

            ((VirtualViewerDragDrop.PanelDragDrop as PanelDragDrop)).ItemStyle = value;
        }

        #endregion ItemStyle

        #region ItemEmptyStyle

        public static readonly DependencyProperty ItemEmptyStyleProperty =
                DependencyProperty.Register("ItemEmptyStyle", typeof(Style), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(null, ItemEmptyStyle_changed));

        public Style ItemEmptyStyle
        {
            get { return (Style)GetValue(ItemEmptyStyleProperty); }
            set { SetValue(ItemEmptyStyleProperty, value); }
        }

        /// <summary>
        /// Same route as ItemStyle: the value reaches the panel through the concrete PanelDragDrop
        /// type.
        /// </summary>
        private static void ItemEmptyStyle_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            Style value = (Style)e.NewValue;

            ((VirtualViewerDragDrop.PanelDragDrop as PanelDragDrop)).ItemEmptyStyle = value;
        }

        #endregion ItemEmptyStyle


        #region StyleMarcadorPaginaPar

        public static readonly DependencyProperty StyleMarcadorPaginaParProperty =
                DependencyProperty.Register("StyleMarcadorPaginaPar", typeof(Style), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(StyleMarcadorPaginaPar_changed));

        public Style StyleMarcadorPaginaPar
        {
            get { return (Style)GetValue(StyleMarcadorPaginaParProperty); }
            set { SetValue(StyleMarcadorPaginaParProperty, value); }
        }

        /// <summary>
        /// Applies the style to a throwaway ContentControl so that its Template can be measured.
        /// The odd-style callback does the same measurement, so whichever marker style was set last
        /// decides the column width.
        /// </summary>
        private static void StyleMarcadorPaginaPar_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            Style value = (Style)e.NewValue;

            //Calculo el ancho total de la pagina
            ContentControl cc = new ContentControl();
            cc.Style = value;
            VirtualViewerDragDrop.sizeMarcadorPagina.Width = new HelperTemplate().GetTemplateSize(cc.Template).Width;

            VirtualViewerDragDrop.marcadorPaginas.Width = VirtualViewerDragDrop.sizeMarcadorPagina.Width;

            //Reestilo los elementos con estilo par
            foreach (ContentControl itemU in VirtualViewerDragDrop.stackPanelMarcadores.Children) {
                InfoMarcadorPagina info = itemU.DataContext as InfoMarcadorPagina;
                // Only markers whose Pagina number is even take this style. Children without an
                // InfoMarcadorPagina context are left alone.
                if (info != null && info.Pagina % 2 == 0)
                    itemU.Style = value;
            }

            // Order matters. The layout is recomputed first with the new column width, then each
            // marker is resized, then the stack is scrolled back to the current line.
            VirtualViewerDragDrop.RedimensionarControl();
            VirtualViewerDragDrop.RedimensionarMarcadoresPaginas();
            VirtualViewerDragDrop.PosicionarMarcadoresPagina();
        }

        #endregion StyleMarcadorPaginaPar

        #region StyleMarcadorPaginaImpar

        public static readonly DependencyProperty StyleMarcadorPaginaImparProperty =
                DependencyProperty.Register("StyleMarcadorPaginaImpar", typeof(Style), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(StyleMarcadorPaginaImpar_changed));

        public Style StyleMarcadorPaginaImpar
        {
            get { return (Style)GetValue(StyleMarcadorPaginaImparProperty); }
            set { SetValue(StyleMarcadorPaginaImparProperty, value); }
        }

        private static void StyleMarcadorPaginaImpar_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            Style value = (Style)e.NewValue;

            //Calculo el ancho total de la pagina
            ContentControl cc = new ContentControl();
            cc.Style = value;
            VirtualViewerDragDrop.sizeMarcadorPagina.Width = new HelperTemplate().GetTemplateSize(cc.Template).Width;

            VirtualViewerDragDrop.marcadorPaginas.Width = VirtualViewerDragDrop.sizeMarcadorPagina.Width;

            //Reestilo los elementos con estilo impar
            foreach (ContentControl itemU in VirtualViewerDragDrop.stackPanelMarcadores.Children) {
                InfoMarcadorPagina info = itemU.DataContext as InfoMarcadorPagina;
                // Only markers whose Pagina number is odd are restyled here. Even pages keep
                // StyleMarcadorPaginaPar.
                if (info != null && info.Pagina % 2 != 0)
                    itemU.Style = value;
            }

            VirtualViewerDragDrop.RedimensionarControl();
            VirtualViewerDragDrop.RedimensionarMarcadoresPaginas();
            VirtualViewerDragDrop.PosicionarMarcadoresPagina();
        }

        #endregion StyleMarcadorPaginaImpar


        #region TemplateBotonAvanzar

        public static readonly DependencyProperty TemplateBotonAvanzarProperty =
                DependencyProperty.Register("TemplateBotonAvanzar", typeof(ControlTemplate), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(TemplateBotonAvanzar_changed));

        public ControlTemplate TemplateBotonAvanzar
        {
            get { return (ControlTemplate)GetValue(TemplateBotonAvanzarProperty); }
            set { SetValue(TemplateBotonAvanzarProperty, value); }
        }

        /// <summary>
        /// After swapping the template, the button strip size becomes the largest of both templates
        /// in each dimension. For example, 30x40 and 36x32 give 36x40. No relayout is triggered, so
        /// the new width is used on the next RedimensionarControl call.
        /// </summary>
        private static void TemplateBotonAvanzar_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            ControlTemplate value = (ControlTemplate)e.NewValue;

            VirtualViewerDragDrop.btAvanzar.Template = value;

            // Calculo tamaña maximo entre los dos botones
            Size templateBotonDerecha = new HelperTemplate().GetTemplateSize(value);
            Size templateBotonIzquierda = new HelperTemplate().GetTemplateSize(VirtualViewerDragDrop.TemplateBotonRetroceder);

            VirtualViewerDragDrop.sizeBotonNavegacion = new Size(
                Math.Max(templateBotonDerecha.Width, templateBotonIzquierda.Width),
                Math.Max(templateBotonDerecha.Height, templateBotonIzquierda.Height));
        }

        #endregion TemplateBotonAvanzar



        #region TemplateBotonRetroceder

        public static readonly DependencyProperty TemplateBotonRetrocederProperty =
                DependencyProperty.Register("TemplateBotonRetroceder", typeof(ControlTemplate), typeof(VirtualViewerDragDrop),
                        new PropertyMetadata(TemplateBotonRetroceder_changed));

        public ControlTemplate TemplateBotonRetroceder
        {
            get { return (ControlTemplate)GetValue(TemplateBotonRetrocederProperty); }
            set { SetValue(TemplateBotonRetrocederProperty, value); }
        }

        /// <summary>
        /// Mirror of the forward-button callback: sets this template, then takes the larger width
        /// and height of the two templates.
        /// </summary>
        private static void TemplateBotonRetroceder_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualViewerDragDrop VirtualViewerDragDrop = (VirtualViewerDragDrop)d;
            ControlTemplate value = (ControlTemplate)e.NewValue;

            VirtualViewerDragDrop.btRetroceder.Template = value;

            // Calculo tamaña maximo entre los dos botones
            Size templateBotonIzquierda = new HelperTemplate().GetTemplateSize(value);
            Size templateBotonDerecha = new HelperTemplate().GetTemplateSize(VirtualViewerDragDrop.TemplateBotonAvanzar);

            VirtualViewerDragDrop.sizeBotonNavegacion = new Size(
                Math.Max(templateBotonDerecha.Width, templateBotonIzquierda.Width),
                Math.Max(templateBotonDerecha.Height, templateBotonIzquierda.Height));
        }
        #endregion TemplateBotonRetroceder
        #endregion Dependency properties




        #region .: IVirtualViewerDragDrop :.

        /// <summary>
        /// Devuelve el panel de DragDrop con el que se trabaja
        /// </summary>
        public IPanelDragDrop PanelDragDrop
        {
            // Exposes the named panel element defined in the control's markup.
            get { return panelDragDrop; }
        }

        #endregion

        #region .: constructor :.

        /// <summary>
        /// InitializeComponent must run first, because FindResource and the named elements are used
        /// right after it. Assigning the four resources fires their change callbacks, which set the
        /// marker column width and the button templates and sizes.
        /// </summary>
        public VirtualViewerDragDrop()
        {
            this.InitializeComponent();

            //Recojo lo estilos definidos para las páginas
            StyleMarcadorPaginaPar = (Style)this.FindResource("StyleMarcadorPaginaPar");
            StyleMarcadorPaginaImpar = (Style)this.FindResource("StyleMarcadorPaginaImpar");
            TemplateBotonAvanzar = (ControlTemplate)this.FindResource("TemplateBotonAvanzar");
            TemplateBotonRetroceder = (ControlTemplate)this.FindResource("TemplateBotonRetroceder");

            //Calculo el ancho total de la pagina
            ContentControl cc = new ContentControl();
            cc.Style = StyleMarcadorPaginaPar;
            
            sizeMarcadorPagina.Width = new HelperTemplate().GetTemplateSize(cc.Template).Width;
            // Marker height is taken from the panel's values at construction. Later changes arrive
            // through VirtualViewerDragDrop_PropertyChanged.
            sizeMarcadorPagina.Height = PanelDragDrop.ItemSize.Height * PanelDragDrop.NumeroFilasPagina;

            //Registro eventos
            PanelDragDrop.PropertyChanged += VirtualViewerDragDrop_PropertyChanged;
            // Any resize of the outer control shares width out again between markers, panel and
            // buttons, and rechecks whether the buttons can move.
            this.SizeChanged += (sender, e) => { RedimensionarControl(); ActualizarEstadoBotonesNavegacion(); };
            // Passes the panel's position changes on as this control's OnItemsPositionChanged,
            // keeping the same item list.
            PanelDragDrop.OnItemsPositionChanged += (sender, e) => { SendOnItemsPositionChanged(e.Items); };
            PanelDragDrop.ItemSeleccionado += (sender, e) => { SendItemSeleccionado(e); };

            (PanelDragDrop as FrameworkElement).Loaded += (sender, e) => { CrearMarcadoresPagina(); ActualizarEstadoBotonesNavegacion(); };
            (PanelDragDrop as FrameworkElement).SizeChanged += (sender, e) => { ActualizarEstadoBotonesNavegacion(); };
        }

        #endregion

        #region .: Eventos :.

        // Eventos de paneldragdrop
        private void VirtualViewerDragDrop_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Groups the panel's notifications. Size changes recompute marker height and layout.
            // Changes to page or line counts rebuild the markers. A CurrentLinea change only
            // scrolls the markers and refreshes the buttons. Any other property name is ignored.
            switch (e.PropertyName) {
                case "SizeViewer":
                case "ItemSize":
                case "NumeroFilasPagina":
                    // For example, 4 rows per page with an item height of 30 makes each marker 120
                    // tall.
                    sizeMarcadorPagina.Height = PanelDragDrop.NumeroFilasPagina * PanelDragDrop.ItemSize.Height;
                    RedimensionarControl();
                    RedimensionarMarcadoresPaginas();
                    PosicionarMarcadoresPagina();
                    break;
                case "TotalPaginas":
                case "ItemsVerticales":
                case "ItemsHorizontales":
                    CrearMarcadoresPagina();
                    PosicionarMarcadoresPagina();
                    ActualizarEstadoBotonesNavegacion();
                    break;
                case "CurrentLinea":
                    PosicionarMarcadoresPagina();
                    ActualizarEstadoBotonesNavegacion();
                    break;
            }
        }


        #endregion Eventos

        #region .: Metodos privados :.

        /// <summary>
        /// Redimensiona el control en base a si están visibles o no los marcadores de paginas y los botones de navegación.
        /// </summary>
        private void RedimensionarControl() {
            // A NaN Width, meaning no explicit width, counts as 0. The panel then ends up with
            // width 0 because of the clamp below.
            double width = double.IsNaN(this.Width) ? 0 : this.Width;

            double anchoMarcadoresPaginas = 0;
            if (IsMarcadoresPaginaVisible) {
                anchoMarcadoresPaginas = double.IsNaN(sizeMarcadorPagina.Width) ? 0 : sizeMarcadorPagina.Width;
            }
            double anchoBotonNavegacion = 0;
            if (IsBotonesNavegacionVisible) {
                anchoBotonNavegacion = double.IsNaN(sizeBotonNavegacion.Width) ? 0 : sizeBotonNavegacion.Width;
            }

            // For example, Width 500, a 40-wide marker column and a 30-wide button strip leave 430
            // for the panel, placed at left 40.
            panelDragDrop.Width = Math.Max(0, width - anchoMarcadoresPaginas - anchoBotonNavegacion);
            panelDragDrop.Height = this.Height;

            Canvas.SetLeft(panelDragDrop, anchoMarcadoresPaginas);
            // The buttons are placed after the panel's reported SizeViewer width, not the Width
            // just assigned, so they follow whatever viewer size the panel computes.
            Canvas.SetLeft(botoneraNavegacion, anchoMarcadoresPaginas + panelDragDrop.SizeViewer.Width);
        }


        /// <summary>
        /// The marker column is as tall as the panel's viewer, and every existing marker is resized
        /// to the current marker size.
        /// </summary>
        private void RedimensionarMarcadoresPaginas() {
            marcadorPaginas.Height = PanelDragDrop.SizeViewer.Height;
            marcadorPaginas.Width = sizeMarcadorPagina.Width;

            foreach (ContentControl item in stackPanelMarcadores.Children) {
                item.Height = sizeMarcadorPagina.Height;
                item.Width = sizeMarcadorPagina.Width;
            }
        }

        private void PosicionarMarcadoresPagina() {
            double itemHeight = PanelDragDrop.ItemSize.Height;
            int linea = Math.Max(0, PanelDragDrop.CurrentLinea);

            Canvas.SetTop(stackPanelMarcadores, -(itemHeight * (linea)));
        }

        #region Marcadores paginas
        /// <summary>
        /// Rebuilds all markers from scratch, so any per-marker styling or caption change made
        /// earlier is lost.
        /// </summary>
        private void CrearMarcadoresPagina()
        {
            // Exits before the control is loaded. The panel's Loaded handler calls it again later.
            if (!this.IsLoaded)
                return;

            stackPanelMarcadores.Children.Clear();
            infoMarcadoresPagina.Clear();

            // Rounds up: 7 vertical items at 3 rows per page gives 2 remainder 1, so 3 pages. A
            // NumeroFilasPagina of 0 makes Math.DivRem throw DivideByZeroException.
            int resto = 0;
            int numPaginas = Math.DivRem(PanelDragDrop.ItemsVerticales, PanelDragDrop.NumeroFilasPagina, out resto);
            numPaginas = resto > 0 ? numPaginas + 1 : numPaginas;

            // Uses the larger of the panel's TotalPaginas and the pages needed for the visible
            // rows, so markers cover the visible height even when there is little data.
            int numItemsMarcadorPagina = Math.Max(PanelDragDrop.TotalPaginas, numPaginas);

            for (int i = 0; i < numItemsMarcadorPagina; i++) {

                ContentControl item = new ContentControl();
                stackPanelMarcadores.Children.Add(item);

                // Indexes 0, 2, 4 (pages 1, 3, 5) get the even-named style, and the others get the
                // odd-named style.
                item.Style = i % 2 == 0 ? StyleMarcadorPaginaPar : StyleMarcadorPaginaImpar;
                item.Height = sizeMarcadorPagina.Height;
                item.Width = sizeMarcadorPagina.Width;

                // Pages are numbered from 1, and the caption is just that number as text.
                InfoMarcadorPagina info = new InfoMarcadorPagina(i + 1, (i + 1).ToString());
                item.DataContext = info;

                infoMarcadoresPagina.Add(info);
            }
        }


        /// <summary>
        /// Clase interna para gestionar las notificaciones ante cambios en el caption y el num de página
        /// </summary>
        private class InfoMarcadorPagina : NotifyPropertyClass
        {
            /// <summary>
            /// Sets both values through their properties, so each assignment goes through the
            /// change check and notification.
            /// </summary>
            public InfoMarcadorPagina(int pagina, string caption)
            {
                Caption = caption;
                Pagina = pagina;
            }

            #region .: PROPIEDADES :.

            private string caption;
            public string Caption
            {
                get { return caption; }
                set {
                    // Notification is raised only on a real change, comparing strings by value, so
                    // setting the same caption twice is silent.
                    if(caption != value) {
                        caption = value;
                        base.SendPropertyChanged("Caption");
                    }
                }
            }

            private int pagina;
            public int Pagina
            {
                get { return pagina; }
                set
                {
                    // Same rule as Caption: assigning the current page number raises nothing.
                    if (pagina != value)
                    {
                        pagina = value;
                        base.SendPropertyChanged("Pagina");
                    }
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Actualiza el estado de los botones de navegación, en funcion de la posición del viewer.
        /// </summary>
        private void ActualizarEstadoBotonesNavegacion()
        {
            // Uses the named panel directly. The values are line indexes and counts as reported by
            // the panel.
            int currentLinea = panelDragDrop.CurrentLinea;
            int totalLineas = panelDragDrop.TotalLineas;
            int verticales = panelDragDrop.ItemsVerticales;

            // Back is enabled only once the view has moved past the first line and there are lines
            // at all.
            btRetroceder.IsEnabled = currentLinea > 0 && totalLineas > 0;
            btAvanzar.IsEnabled = totalLineas > verticales && currentLinea < totalLineas - verticales;
        }

        #endregion

        /// <summary>
        /// Delegates to the public method, so a click acts exactly like calling RetrocederLinea
        /// from code.
        /// </summary>
        private void btRetroceder_Click(object sender, RoutedEventArgs e) {
            RetrocederLinea();
        }

        /// <summary>
        /// Delegates to the public method, so a click acts exactly like calling AvanzarLinea from
        /// code.
        /// </summary>
        private void btAvanzar_Click(object sender, RoutedEventArgs e) {
            AvanzarLinea();
        }

        /// <summary>
        /// Avanza una posición en la disposición del control. Es el equivalente a mover hacia abajo la barra de scroll mediante el ratón.
        /// </summary>
        public void AvanzarLinea()
        {
            // Only asks the panel to move. Markers and buttons are updated in the "CurrentLinea"
            // case of the PropertyChanged handler, not here.
            this.PanelDragDrop.AvanzarLinea();
        }

        /// <summary>
        /// Retrocede una posición en la disposición del control. Es el equivalente a mover hacia arriba la barra de scroll mediante el ratón.
        /// </summary>
        public void RetrocederLinea()
        {
            // Only asks the panel to move back. Marker scrolling and button state follow from the
            // panel's CurrentLinea notification.
            this.PanelDragDrop.RetrocederLinea();
        }


        #region .: Gestion de eventos :.

        /// <summary>
        /// Evento de cambio de posición de él o los items intercambiados
        /// </summary>
        public event ItemsPositionChangedEventHandler OnItemsPositionChanged
        {
            // Custom accessors keep subscribers on the private delegate, which only this class
            // invokes.
            add { internalItemsPositionChangedEventHandler += value; }
            remove { internalItemsPositionChangedEventHandler -= value; }
        }

        /// <summary>
        /// Envía el evento de cambio de posición del items
        /// </summary>
        /// <param name="items"></param>
        private void SendOnItemsPositionChanged(List<ItemPositionChanged> items)
        {
            // With no subscribers the delegate is null and nothing is raised.
            if (internalItemsPositionChangedEventHandler != null)
                internalItemsPositionChangedEventHandler(this, new ItemsPositionChangedEventArgs(items));
        }


        /// <summary>
        /// Evento de selección sobre un item del control
        /// </summary>
        public event ItemSelectedEventHandler ItemSeleccionado
        {
            add { internalItemSeleccionadoEventHandler += value; }
            remove { internalItemSeleccionadoEventHandler -= value; }
        }

        /// <summary>
        /// Envía el evento de item seleccionado del PanelDragDrop
        /// </summary>
        /// <param name="e"></param>
        private void SendItemSeleccionado(ItemSelectedEventArgs e)
        {
            // Builds new arguments that copy the value, position and selected panel name, with
            // this control as sender in place of the inner panel.
            if (internalItemSeleccionadoEventHandler != null)
                internalItemSeleccionadoEventHandler(this, new ItemSelectedEventArgs(e.Value, e.Position, e.NameSelectedPanel));
        }

        #endregion
    }
}
