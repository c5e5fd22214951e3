/*
 * Runs a quick-entry grid of articles that takes its controller from the DataContext. The field
 * navigator cycles through code, description, barcode, price and a delete button, and its
 * new-record, button and edit-finished events are passed to the controller's ModelEdicionArticulo.
 * In the other direction, the model's action events and the source's next and previous moves
 * scroll the viewer to the current item and focus one field. When the DataContext changes,
 * subscriptions move from the old controller to the new one, and each size change re-fits the
 * viewer below the title row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionGridArticulo : UserControl, IRegionGridArticulo
    {
        
        /// <summary>
        /// The controller is never stored; it is read from the DataContext each time it is needed.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get
            {
                // Returns null when the DataContext is not a controller, which is why every
                // handler below checks Controller before using it.
                return DataContext as IControllerEdicionArticulo;
            }
        }

        public ISourceArticulo ItemsSource
        {
            get
            {
                // The "as" cast returns null when the viewer holds a source of another type, even
                // if that source has items.
                return viewerEntradaRapidaArticulo.ItemsSource as ISourceArticulo;
            }
            set
            {
                viewerEntradaRapidaArticulo.ItemsSource = value;
            }
        }
       
        public RegionGridArticulo()
        {
            this.InitializeComponent();
            
            // Heights are recalculated on every resize rather than left to layout, as
            // RegionGridArticulo_SizeChanged shows.
            this.SizeChanged += new SizeChangedEventHandler(RegionGridArticulo_SizeChanged);


            #region FieldNavigator
            // The second argument is the name that SetFocusToField and the FieldName checks below
            // compare against, so renaming it here means changing those strings too.
            viewerEntradaRapidaArticulo.FieldNavigator.AddField("PanelFieldCodigo", "tBoxCodigo", TypeControl.TextBox);
 
            viewerEntradaRapidaArticulo.FieldNavigator.AddField("PanelFieldDescripcion", "tBoxDescripcion", TypeControl.TextBox);
            viewerEntradaRapidaArticulo.FieldNavigator.AddField("PanelFieldCodigoBarras", "tBoxCodigoBarras", TypeControl.TextBox);
            viewerEntradaRapidaArticulo.FieldNavigator.AddField("PanelFieldPrecio", "tBoxPrecio", TypeControl.TextBox);
            // The delete button is registered as TypeControl.Button so its clicks reach
            // FieldNavigator_OnButtonClick, which matches "btBorrarArticulo".
            viewerEntradaRapidaArticulo.FieldNavigator.AddField("PanelFieldBorrarArticulo", "btBorrarArticulo", TypeControl.Button);
            viewerEntradaRapidaArticulo.FieldNavigator.OnNewRecord += new EventHandler<CreateNewRecordRequieredEventArgs>(FieldNavigator_OnNewRecord);
            viewerEntradaRapidaArticulo.FieldNavigator.OnButtonClick += new EventHandler<FieldClickedEventArgs>(FieldNavigator_OnButtonClick);
            viewerEntradaRapidaArticulo.FieldNavigator.OnEditionFinished += new EventHandler<FieldEditionFinishedEventArgs>(FieldNavigator_OnEditionFinished);
            #endregion

            
            //
            // CONTROLLER
            //
            InscribirseEventosController(this.Controller, true);
            // The constructor has already subscribed to any controller present at that moment.
            // This lambda first unsubscribes from the old value and then subscribes to the new
            // one, so the handlers listen only to the current controller and a swap does not add a
            // second subscription.
            this.DataContextChanged += (sender, e) => { InscribirseEventosController(e.OldValue as IControllerEdicionArticulo, false); InscribirseEventosController(e.NewValue as IControllerEdicionArticulo, true); };


            // Header labels come from the localized string table, with the same keys used by the
            // other configuration regions.
            tbCodigo.Text = Recursos.Strings.Get("sCodigo");
            tbDescripcion.Text = Recursos.Strings.Get("sDescripcion");
            tbCodigoBarras.Text = Recursos.Strings.Get("sCodigoBarras");
            tbPrecio.Text = Recursos.Strings.Get("sPrecio");
        }

        /// <summary>
        /// A null controller is skipped. A non-null controller is expected to have
        /// ModelEdicionArticulo and SourceArticulo set, because neither is checked here.
        /// </summary>
        private void InscribirseEventosController(IControllerEdicionArticulo controller, bool inscribirse)
        {
            if (controller == null)
            {
                return;
            }

            if (inscribirse)
            {
                controller.ModelEdicionArticulo.OnAction += new EventHandler<ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
                controller.ModelEdicionArticulo.SourceArticulo.MovedToNextArticulo += new EventHandler<EventArgs>(SourceArticulo_MovedToNextArticulo);
                controller.ModelEdicionArticulo.SourceArticulo.MovedToPreviousArticulo += new EventHandler<EventArgs>(SourceArticulo_MovedToPreviousArticulo);
            }
            else
            {
                // Removing works with a new delegate instance because C# delegates compare equal
                // by target and method, so the handler added earlier is the one removed.
                controller.ModelEdicionArticulo.OnAction -= new EventHandler<ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
                controller.ModelEdicionArticulo.SourceArticulo.MovedToNextArticulo -= new EventHandler<EventArgs>(SourceArticulo_MovedToNextArticulo);
                controller.ModelEdicionArticulo.SourceArticulo.MovedToPreviousArticulo -= new EventHandler<EventArgs>(SourceArticulo_MovedToPreviousArticulo);
            }
        }

        /// <summary>
        /// Each action scrolls to the current item and then focuses one field. Actions not listed
        /// here are ignored.
        /// </summary>
        void ModelEdicionArticulo_OnAction(object sender, ActionEdicionArticuloEventArgs e)
        {
            // Returning early when there is no current item means ScrollIntoView is never called
            // with null.
            if (this.Controller == null || this.Controller.ModelEdicionArticulo == null || this.Controller.ModelEdicionArticulo.SourceArticulo.Current == null)
            {
                return;
            }

            object articulo = this.Controller.ModelEdicionArticulo.SourceArticulo.Current;
            
            // Each of the three actions focuses a field by the name registered in the constructor:
            // code, description or barcode.
            if (e.Action == ActionEdicionArticulo.FocusToControlEnPaginaEscaneoDeProductos)
            {
                this.viewerEntradaRapidaArticulo.ScrollIntoView(articulo);
                this.viewerEntradaRapidaArticulo.SetFocusToField("tBoxCodigo");
            }
            else if (e.Action == ActionEdicionArticulo.FocusDescripcionEnNuevoArticuloEnPaginaEscaneoDeProductos)
            {
                this.viewerEntradaRapidaArticulo.ScrollIntoView(articulo);
                this.viewerEntradaRapidaArticulo.SetFocusToField("tBoxDescripcion");
            }
            else if (e.Action == ActionEdicionArticulo.FocusCodigoBarrasEnNuevoArticuloEnPaginaEscaneoDeProductos)
            {
                this.viewerEntradaRapidaArticulo.ScrollIntoView(articulo);
                this.viewerEntradaRapidaArticulo.SetFocusToField("tBoxCodigoBarras");
            }            
        }
        
        /// <summary>
        /// Setting Cancel to true stops the navigator from moving to a new row when the model could
        /// not create an item.
        /// </summary>
        private void FieldNavigator_OnNewRecord(object sender, CreateNewRecordRequieredEventArgs e)
        {
            if (this.Controller == null || this.Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            // When there is no controller, the method returns before this line and Cancel keeps
            // whatever value the navigator passed in. If NewArticulo returns false, Cancel becomes
            // true.
            e.Cancel = !this.Controller.ModelEdicionArticulo.NewArticulo();
        }

        private void FieldNavigator_OnButtonClick(object sender, FieldClickedEventArgs e)
        {
            string campo = e.FieldName;
            // Only the delete button is handled. DeleteArticulo takes no argument, so the model
            // decides which item is removed.
            if (campo == "btBorrarArticulo")
            {
                if (this.Controller != null && this.Controller.ModelEdicionArticulo != null)
                {
                    this.Controller.ModelEdicionArticulo.DeleteArticulo();
                }
            }
        }

        /// <summary>
        /// After the code is edited, the item refreshes the data that depends on that code.
        /// </summary>
        private void FieldNavigator_OnEditionFinished(object sender, FieldEditionFinishedEventArgs e)
        {
            string fieldName = e.FieldName;

            if (fieldName == "tBoxCodigo")
            {
                // Items that are not an Articulo, including null, are skipped without a refresh.
                Articulo articulo = e.Item as Articulo;
                if (articulo != null)
                {
                    articulo.RefreshCodigoArticulo();
                }
            }
        }

        #region IRegionGridArticulo Members

        public void AssignKeyboard(DRADEVO.Controls.IVirtualKeyboard teclado)
        {
            // The viewer receives the on-screen keyboard and uses it for text entry in its fields.
            viewerEntradaRapidaArticulo.VirtualKeyboard = teclado;
        }

        void SourceArticulo_MovedToPreviousArticulo(object sender, EventArgs e)
        {
            // This handler and the next-item handler do the same thing: they scroll the source's
            // current item into view after a move, and they do nothing when there is no controller
            // or model.
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                object articulo = Controller.ModelEdicionArticulo.SourceArticulo.Current;
                viewerEntradaRapidaArticulo.ScrollIntoView(articulo);
            }
        }

        void SourceArticulo_MovedToNextArticulo(object sender, EventArgs e)
        {
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                object articulo = Controller.ModelEdicionArticulo.SourceArticulo.Current;
                viewerEntradaRapidaArticulo.ScrollIntoView(articulo);
            }
        }     

        #endregion

        /// <summary>
        /// The viewer, the paginator and their panel take the control height minus the fixed title
        /// row. Max(0, ...) avoids a negative height, which WPF rejects. For example, a height of
        /// 20 with a 30 title row gives 0.
        /// </summary>
        private void RegionGridArticulo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PanelViewer.Height = Math.Max(0, e.NewSize.Height - PanelTitulosGrid.Height);
            viewerEntradaRapidaArticulo.Height = Math.Max(0, e.NewSize.Height - PanelTitulosGrid.Height);
            // Width is copied unchanged, because NewSize in WPF is never negative. For example, a
            // 400-high control with a 30-high title row gives 370 to the panel, the viewer and the
            // paginator.
            viewerEntradaRapidaArticulo.Width = e.NewSize.Width;
            paginadorViewerEntradaRapidaArticulos.Height = Math.Max(0, e.NewSize.Height - PanelTitulosGrid.Height);
        }
    }
}
