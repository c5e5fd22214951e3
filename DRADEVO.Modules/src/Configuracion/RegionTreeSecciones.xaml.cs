using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionTreeSecciones : UserControl, IRegionTreeSecciones, Base.IRegion
    {
        /// <summary>
        /// Canvas position of the tree; it must match Canvas.Left and Canvas.Top of treeSecciones
        /// in the XAML, or the copy/move balloon is placed off its node.
        /// </summary>
        private const double POS_LEFT_TREE_SECCIONES = 200;
        private const double POS_TOP_TREE_SECCIONES = 180;
        /// <summary>
        /// Size of one tree node, used to centre the balloon beside the drop target.
        /// </summary>
        private const double HEIGHT_TREE_NODE = 43;
        private const double WIDTH_TREE_NODE = 220;

        /// <summary>
        /// Ids of the copy and move commands in the drag-and-drop balloon; the handler for the
        /// chosen option switches on them.
        /// </summary>
        private const int ID_COMANDO_COPIAR_FAMILIA = 200;
        private const int ID_COMANDO_MOVER_FAMILIA = 201;

        /// <summary>
        /// Holds the last valid drop until the user picks copy or move; it is replaced on each
        /// valid drop, never cleared.
        /// </summary>
        private DragDropInfo dragDropInfo = new DragDropInfo();

        public event EventHandler<EventArgs> OnEdicionSeccionRequiered;
        public event EventHandler<EventArgs> OnEdicionFamiliaRequiered;
        public event EventHandler<EventArgs> OnClosed;

        /// <summary>
        /// Hooks the tree and title bar events, sets the scroll buttons for the current extent, and
        /// fills the copy/move list and the localized labels.
        /// </summary>
        public RegionTreeSecciones()
        {
            InitializeComponent();

            treeSecciones.NodeSelected += treeSecciones_NodeSelected;
            treeSecciones.OnNewItem += treeSecciones_OnNewItem;
            treeSecciones.OnDragDropItem += treeSecciones_OnDragDropItem;
            treeSecciones.OnDragDropStarting += treeSecciones_OnDragDropStarting;

            BarraTitulo.OnClose += BarraTitulo_OnClose;
            // The viewer's ScrollViewer sits in a Canvas, which sizes it to the whole tree: it
            // scrolls only when given the tree's height.
            treeSecciones.ScrollViewer.Height = treeSecciones.Height;
            treeSecciones.ScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

            // Runs once now because ScrollChanged has not fired yet, so the buttons start in the
            // right state.
            RefreshBotonesScroll(treeSecciones.ScrollViewer);

            List<Base.Comando> itemsOpcionesDragDrop = new List<Base.Comando>();
            itemsOpcionesDragDrop.Add(new Base.Comando(ID_COMANDO_COPIAR_FAMILIA, Recursos.Strings.Get("sCopiar"), "Img_BotCopy"));
            itemsOpcionesDragDrop.Add(new Base.Comando(ID_COMANDO_MOVER_FAMILIA, Recursos.Strings.Get("sMover"), "Img_BotMove"));
            listBoxOpcionesDragDrop.ItemsSource = itemsOpcionesDragDrop;

            BarraTitulo.Titulo = Recursos.Strings.Get("sMostradores");

            btNuevaSeccion.Content = Recursos.Strings.Get("sNuevoMostrador");
            tbTituloFamilia.Text = Recursos.Strings.Get("sFamilias");
            tbTituloSeccion.Text = Recursos.Strings.Get("sMostradores");
            btNuevaFamilia.Content = Recursos.Strings.Get("sNuevaFamilia");
        }

        /// <summary>
        /// Null until a DataContext that implements IControllerEdicionArticulo is set, so every
        /// caller checks it first.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get { return DataContext as IControllerEdicionArticulo; }
        }

        /// <summary>
        /// Null when the controller, its model or the tree source is missing.
        /// </summary>
        private Entities.Seccion CurrentSeccion
        {
            get
            {
                Entities.Seccion currentSeccion = null;

                if ((Controller != null) &&
                    (Controller.ModelEdicionArticulo != null) &&
                    (Controller.ModelEdicionArticulo.TreeSourceSeccion != null))
                {
                    currentSeccion = Controller.ModelEdicionArticulo.TreeSourceSeccion.CurrentSeccion;
                }

                return currentSeccion;
            }
        }

        #region IRegion

        /// <summary>
        /// Propiedad que permite obtener o establecer si una Region es visible.
        /// </summary>
        public bool IsRegionVisible
        {
            get { return Visibility == System.Windows.Visibility.Visible; }
            set { Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
        }

        object Base.IRegion.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Inicializa la región con el modelo indicado.
        /// </summary>
        /// <param name="model">Modelo que utilizará la región.</param>
        public void Initialize(Model.IModelEdicionArticulo model)
        {
            if (model != null)
            {
                model.OnAction += ModelEdicionArticulo_OnAction;

                if (model.TipoEdicion == Model.TipoEdicionArticulo.Completa)
                {
                    // Subscribed before ItemsSource is assigned, so the first assignment already
                    // triggers a Refresh.
                    treeSecciones.InternalTreeControl.ItemsSourceChanged += InternalTreeControl_ItemsSourceChanged;
                    treeSecciones.ItemsSource = model.TreeSourceSeccion;
                }
            }
        }

        /// <summary>
        /// Evento producido al cerar la barra de título de la ventana.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (Controller != null && Controller.ModelEdicionArticulo != null)
            {
                Controller.ModelEdicionArticulo.OnAction -= ModelEdicionArticulo_OnAction;

                if (Controller.ModelEdicionArticulo.TipoEdicion == Model.TipoEdicionArticulo.Completa)
                {
                    treeSecciones.InternalTreeControl.ItemsSourceChanged -= InternalTreeControl_ItemsSourceChanged;
                    // Clearing ItemsSource after unsubscribing avoids one more Refresh while the
                    // region closes.
                    treeSecciones.ItemsSource = null;
                }
            }

            SendOnClosed();
        }

        /// <summary>
        /// Refresca el contenido y los estilos del control TreeControlViewer.
        /// </summary>
        public void Refresh()
        {
            treeSecciones.InternalTreeControl.Refresh();
            treeSecciones.InternalTreeControl.RefreshStyles();
        }

        /// <summary>
        /// Evento producido al cambiar el valor de la propiedad ItemsSource
        /// en el control TreeControlViewer.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void InternalTreeControl_ItemsSourceChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        #endregion

        #region TreeSecciones

        /// <summary>
        /// Evento producido cuando se ha seleccionado un nodo del control TreeControlViewer.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void treeSecciones_NodeSelected(object sender, Base.ItemSelectedEventArgs e)
        {
            BalloonOpcionesDragDrop.Hide();

            if (e.Value is Entities.Seccion)
            {
                var seccion = e.Value as Entities.Seccion;

                // A section opens for editing when it was already selected or its edit panel was
                // tapped; a family opens on any selection.
                if (seccion.IsSelected || (e.NameSelectedPanel != null && e.NameSelectedPanel.Equals("PanelEdicionNodo")))
                {
                    SendOnEdicionSeccionRequiered();
                }
            }
            else if (e.Value is Entities.Familia)
            {
                SendOnEdicionFamiliaRequiered();
            }
        }

        /// <summary>
        /// Evento producido cuando se genera un nuevo nodo TreeControlItem
        /// en el control TreeControlViewer.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void treeSecciones_OnNewItem(object sender, Controls.NewTreeItemEventArgs e)
        {
            BalloonOpcionesDragDrop.Hide();

            if (Controller == null || Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            if (e.ParentNewItem == null)
            {
                Controller.ModelEdicionArticulo.NewSeccion();
            }
            else if (e.ParentNewItem is Entities.Seccion)
            {
                Controller.ModelEdicionArticulo.NewFamilia();
            }
        }

        /// <summary>
        /// Evento producido al pulsar en el botón btNuevaSeccion.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void btNuevaSeccion_Click(object sender, RoutedEventArgs e)
        {
            BalloonOpcionesDragDrop.Hide();

            if (Controller == null || Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            Controller.ModelEdicionArticulo.NewSeccion();
            SendOnEdicionSeccionRequiered();
        }

        /// <summary>
        /// Evento producido al pulsar en el botón btNuevaFamilia.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void btNuevaFamilia_Click(object sender, RoutedEventArgs e)
        {
            BalloonOpcionesDragDrop.Hide();

            if (Controller == null || Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            Controller.ModelEdicionArticulo.NewFamilia();
            SendOnEdicionFamiliaRequiered();
        }

        /// <summary>
        /// Muestra el panel de opciones Copiar o Mover una familia de una sección
        /// a otra.
        /// </summary>
        /// <param name="itemPosition">Posición del nodo sobre el que actua el panel.</param>
        private void ShowBalloonDragDrop(Point itemPosition)
        {
            double left = POS_LEFT_TREE_SECCIONES + itemPosition.X + WIDTH_TREE_NODE;
            double top = POS_TOP_TREE_SECCIONES + itemPosition.Y + (HEIGHT_TREE_NODE - BalloonOpcionesDragDrop.Height) / 2;

            Canvas.SetLeft(BalloonOpcionesDragDrop, left);
            // Subtracting the scroll offset keeps the balloon next to the node while the tree is
            // scrolled.
            Canvas.SetTop(BalloonOpcionesDragDrop, top - treeSecciones.VerticalOffset);

            BalloonOpcionesDragDrop.Show();
        }

        /// <summary>
        /// Evento producido cuando se ha finalizado la operación de Drag&Drop de un
        /// nodo TreeControlItem del control TreeControlViewer.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void treeSecciones_OnDragDropItem(object sender, Controls.TreeNodeDragDropEventArgs e)
        {
            BalloonOpcionesDragDrop.Hide();

            Entities.Seccion newSeccion = null;
            Entities.Seccion oldSeccion = null;
            Entities.Familia familia = null;

            if (e.DestinyNode != null)
            {
                newSeccion = e.DestinyNode.DataContext as Entities.Seccion;
            }
            if (e.SourceNode != null && e.SourceNode.ParentNode != null)
            {
                oldSeccion = e.SourceNode.ParentNode.DataContext as Entities.Seccion;
            }
            if (e.SourceNode != null)
            {
                familia = e.SourceNode.DataContext as Entities.Familia;
            }

            //Si el nodo destino existe y si son nodos de tipo seccion/familia, no actua sobre si mismo
            if (newSeccion != null && familia != null && oldSeccion != null)
            {
                dragDropInfo = new DragDropInfo(oldSeccion, newSeccion, familia);

                //Muestra el panel en la posicion del nodo destino del evento producido
                Point itemPosition = new Point(e.DestinyNode.Bounds.X, e.DestinyNode.Bounds.Y);
                ShowBalloonDragDrop(itemPosition);
            }
        }

        /// <summary>
        /// Evento producido cuando esta a punto de iniciarse la operación de Drag&Drop de
        /// un nodo TreeControlItem del control TreeControlViewer.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void treeSecciones_OnDragDropStarting(object sender, Controls.TreeNodeDragDropStartingEventArgs e)
        {
            //Si el nodo es de tipo seccion, cancela el inicio del Drag&Drop
            if (e.Node.DataContext is Entities.Seccion)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Evento producido al seleccionar un opcion Copiar/Mover del panel de opciones
        /// mostrado con la operación Drag&Drop realizada entre dos nodos del control 
        /// TreeControlViewer.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void OpcionesDragDrop_ItemSelelected(object sender, Base.ItemSelectedEventArgs e)
        {
            BalloonOpcionesDragDrop.Hide();

            if (Controller == null || Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            Base.Comando comando = e.Value as Base.Comando;

            // Any id other than the two command ids does nothing.
            switch (comando.Id)
            {
                case ID_COMANDO_MOVER_FAMILIA:
                    Controller.ModelEdicionArticulo.MoverFamiliaToSeccion(dragDropInfo.Familia, dragDropInfo.OldSeccion, dragDropInfo.NewSeccion);
                    break;
                case ID_COMANDO_COPIAR_FAMILIA:
                    Controller.ModelEdicionArticulo.CopiarFamiliaToSeccion(dragDropInfo.Familia, dragDropInfo.NewSeccion);
                    break;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            RefreshBotonesScroll(treeSecciones.ScrollViewer);
        }

        /// <summary>
        /// Activa o desactiva los botones de navegación en función si el tamaño del
        /// control ScrollViewer vinculado con el control TreeControlViewer.
        /// </summary>
        /// <param name="scrollViewer">El ScrollViewer vinculado con el control
        /// TreeControlViewer.</param>
        private void RefreshBotonesScroll(ScrollViewer scrollViewer)
        {
            if (scrollViewer == null)
            {
                return;
            }

            bool enableScroll = scrollViewer.ExtentHeight > scrollViewer.ViewportHeight;
            btAvanzarScrollTree.Visibility = enableScroll ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            btRetrocederScrollTree.Visibility = enableScroll ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            btRetrocederScrollTree.IsEnabled = scrollViewer.VerticalOffset > 0;
            // This is an exact double comparison: with offset 300, viewport 450 and extent 750 the
            // down button is disabled.
            btAvanzarScrollTree.IsEnabled = scrollViewer.VerticalOffset + scrollViewer.ViewportHeight != scrollViewer.ExtentHeight;
        }

        /// <summary>
        /// Evento producido al pulsar el botón btRetrocederScrollTree.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void btRetrocederScrollTree_Click(object sender, RoutedEventArgs e)
        {
            // Each press scrolls 450 units, roughly one page of the tree.
            treeSecciones.ScrollArriba(450);
        }

        /// <summary>
        /// Evento producido al pulsar el botón btAvanzarcrollTree.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void btAvanzarScrollTree_Click(object sender, RoutedEventArgs e)
        {
            treeSecciones.ScrollAbajo(450);
        }

        #endregion


        #region ModelEdicionArticulo

        /// <summary>
        /// Evento producido al producirse una acción en el modelo IModelEdicionArticulo vinculado.
        /// </summary>
        /// <param name="sender">El objeto origen del evento.</param>
        /// <param name="e">Los datos del evento.</param>
        private void ModelEdicionArticulo_OnAction(object sender, Model.ActionEdicionArticuloEventArgs e)
        {
            if (Controller == null || Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            switch (e.Action)
            {
                case Model.ActionEdicionArticulo.DeleteFamilia:
                case Model.ActionEdicionArticulo.DeleteSeccion:
                case Model.ActionEdicionArticulo.UpdateFamilia:
                case Model.ActionEdicionArticulo.UpdateSeccion:
                case Model.ActionEdicionArticulo.MoveFamilia:
                case Model.ActionEdicionArticulo.CopyFamilia:
                    Refresh();
                    break;
            }
        }

        #endregion

        #region Eventos
        private void SendOnEdicionSeccionRequiered()
        {
            if (OnEdicionSeccionRequiered != null)
            {
                OnEdicionSeccionRequiered(this, new EventArgs());
            }
        }

        private void SendOnEdicionFamiliaRequiered()
        {
            if (OnEdicionFamiliaRequiered != null)
            {
                OnEdicionFamiliaRequiered(this, new EventArgs());
            }
        }

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #endregion

        #region Clases internas

        /// <summary>
        /// Value type that holds the family, its source section and the target section from one
        /// drop.
        /// </summary>
        private struct DragDropInfo
        {
            public Entities.Familia Familia;
            public Entities.Seccion OldSeccion;
            public Entities.Seccion NewSeccion;

            /// <summary>
            /// Constructor de la estructura DragDropInfo.
            /// </summary>
            /// <param name="newSeccion">Instancia de clase Seccion que representa
            /// la nueva sección de la Familia.</param>
            /// <param name="oldSeccion">Instancia de clase Seccion que representa
            /// la sección actual de la Familia.</param>
            /// <param name="familia">Instancia de clase Familia que representa la 
            /// familia cuya sección actual se desea modificar.</param>
            public DragDropInfo(Entities.Seccion oldSeccion, Entities.Seccion newSeccion, Entities.Familia familia)
            {
                NewSeccion = newSeccion;
                OldSeccion = oldSeccion;
                Familia = familia;
            }
        }

        #endregion
    }
}
