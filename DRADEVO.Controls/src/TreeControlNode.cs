using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Nodo de TreeControl: muestra su dato (DataContext) con el estilo que le da el árbol y guarda
    /// su posición en el árbol (padre, hijos, nivel) y en el panel (Bounds).
    /// </summary>
    public class TreeControlNode : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeControlNode), new PropertyMetadata(false));

        public TreeControlNode(TreeControlNode parentNode, object data)
        {
            ParentNode = parentNode;
            Level = parentNode != null ? parentNode.Level + 1 : 0;
            Children = new List<TreeControlNode>();
            DataContext = data;
            Content = data;
            // A selectable item follows its node both ways, so SeleccionarRama selects the item
            // that the tree's source reads.
            if (data is ISeleccionable)
                SetBinding(IsSelectedProperty, new Binding("IsSelected") { Source = data, Mode = BindingMode.TwoWay });
        }

        public TreeControlNode ParentNode { get; private set; }
        public List<TreeControlNode> Children { get; private set; }
        public int Level { get; private set; }

        /// <summary>
        /// Nodo que no muestra un dato sino el hueco para crear un elemento nuevo en su nivel.
        /// </summary>
        public bool IsNodeNuevoItem { get; set; }
        public bool ChildrenLoaded { get; set; }

        /// <summary>
        /// Rectángulo que ocupa el nodo en el panel del árbol, fijado al colocarlo.
        /// </summary>
        public Rect Bounds { get; set; }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }

    public class NewTreeItemEventArgs : EventArgs
    {
        public NewTreeItemEventArgs(object parentNewItem, Point position)
        {
            ParentNewItem = parentNewItem;
            Position = position;
        }

        /// <summary>
        /// Dato del nodo padre del nuevo elemento; null en el primer nivel.
        /// </summary>
        public object ParentNewItem { get; private set; }
        public Point Position { get; private set; }
    }

    public class TreeNodeDragDropEventArgs : EventArgs
    {
        public TreeNodeDragDropEventArgs(TreeControlNode sourceNode, TreeControlNode destinyNode)
        {
            SourceNode = sourceNode;
            DestinyNode = destinyNode;
        }

        public TreeControlNode SourceNode { get; private set; }
        public TreeControlNode DestinyNode { get; private set; }
    }

    public class TreeNodeDragDropStartingEventArgs : EventArgs
    {
        public TreeNodeDragDropStartingEventArgs(TreeControlNode node)
        {
            Node = node;
        }

        public TreeControlNode Node { get; private set; }
        public bool Cancel { get; set; }
    }
}
