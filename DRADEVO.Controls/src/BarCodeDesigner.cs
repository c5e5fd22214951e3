using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Windows.Input;
namespace DRADEVO.Controls
{
    /// <summary>
    /// Componente visual que representa un codigo de barras.
    /// </summary>
    public class BarCodeDesigner : FrameworkElement
    {
        /// <summary>
        /// Lista de items del codigo de barras <see cref="BarCodeItem"/>
        /// </summary>
        protected  List<BarCodeItem> items;

        /// <summary>
        /// Dependence Propierty
        /// </summary>
        public static readonly DependencyProperty MinPositionProperty =
            DependencyProperty.Register("MinPosition",
                                        typeof(short),typeof(BarCodeDesigner),
                                        new PropertyMetadata(MinPosition_changed));
      
        /// <summary>
        /// Dependence Propierty
        /// </summary>
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register("Mask",
                                        typeof(string),typeof(BarCodeDesigner),
                                        new PropertyMetadata(Mask_changed));


        /// <summary>
        /// Dependence Propierty
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", 
                                        typeof(ControlTemplate),typeof(BarCodeDesigner),
                                        new PropertyMetadata(ItemTemplate_changed));

        /// <summary>
        /// Inicializa instancia de la clase
        /// </summary>
        public BarCodeDesigner()
        {
            // Items are hosted directly as visual children, so the list must exist before any
            // child count or measure query.
            items = new List<BarCodeItem>();
            // Left alignment keeps the digits packed at their measured width instead of being
            // stretched.
            HorizontalAlignment = HorizontalAlignment.Left;
            // Items are non-focusable too, so selection happens only by mouse.
            Focusable = false;
        }

        /// <summary>
        /// Posicion minima del primer item del codigo de barras.
        /// </summary>
        public short MinPosition
        {
            get{return (short)GetValue(MinPositionProperty);}
            set{SetValue(MinPositionProperty, value);}
        }

        /// <summary>
        /// Cuando se cambia la propiedad <see cref="MinPosition"/> se vuelven a crear los items
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void MinPosition_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarCodeDesigner designer = (BarCodeDesigner)d;
            designer.ClearItems();
            if (designer.Mask != null)
                designer.CreateItems(designer.Mask);
        }

        /// <summary>
        /// Mascara del codigo de barras.
        /// </summary>
        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Cuando se cambia la propiedad <see cref="Mask"/> se crean los items <see cref="BarCodeItem"/>
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        protected static void Mask_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any Mask change discards every item, along with its selection and any value set
            // through SetValor, then rebuilds from the new mask. A null mask leaves the designer
            // empty.
            BarCodeDesigner designer = (BarCodeDesigner)d;
            designer.ClearItems();
            if (e.NewValue != null)
                designer.CreateItems(e.NewValue as string);
        }

        /// <summary>
        /// Platilla visual de los items de la mascara.
        /// </summary>
        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Cuando se cambia la plantilla, se actualiza la interfaz visual
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ItemTemplate_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Existing items get the new template here. Items created later get it in CreateItems.
            BarCodeDesigner designer = (BarCodeDesigner)d;
            ControlTemplate template = (ControlTemplate)e.NewValue;
            foreach (BarCodeItem item in designer.items)
            {
                item.Template = template;
            }
            designer.Invalidate();
        }

        #region Overrides


        /// <summary>
        /// Cuenta de elementos que contiene el codigo deb arras.
        /// </summary>
        protected override int VisualChildrenCount
        {
            // Count and index follow the items list, which must stay in step with the
            // AddVisualChild and RemoveVisualChild calls.
            get { return items.Count; }
        }

        /// <summary>
        /// Obtiene el elemento visual por indice
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            return items[index];
        }
        
        /// <summary>
        /// Mide la forma que ocupa el codigo de barras.
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Items are measured unconstrained, so the desired width is the sum of item widths and
            // may exceed the available size.
            Size infiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (BarCodeItem item in items)
            {
                item.Measure(infiniteSize);
            }
            double totalWidth = 0;
            double maxHeight = 0;
            foreach (BarCodeItem item in items)
            {
                // Items 20, 20 and 24 wide and 30, 32 and 30 high give a desired size of 64 by 32.
                maxHeight = Math.Max(item.DesiredSize.Height, maxHeight);
                totalWidth += item.DesiredSize.Width;
            }

            return new Size(totalWidth,maxHeight);
            
        }

        /// <summary>
        /// Coloca en su posición los items del codigo de barras
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Items are placed left to right in list order at their desired sizes. finalSize is
            // returned as given, and any extra space stays empty.
            Rect rect = new Rect();

            double totalWidth = 0;
            foreach (BarCodeItem item in items)
            {
                rect.Y = 0;
                rect.X = totalWidth;
                rect.Width = item.DesiredSize.Width;
                rect.Height = item.DesiredSize.Height;
                item.Arrange(rect);
                totalWidth += item.DesiredSize.Width;
            }

            return finalSize;
        }
        #endregion

        /// <summary>
        /// Ajusta el visual
        /// </summary>
        /// 
        protected void Invalidate()
        {
            // Measure, arrange and render are all invalidated so that a change in item count or
            // template shows up.
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }

        /// <summary>
        /// Crea cada <see cref="BarCodeItem"/> en función de la mascara
        /// </summary>
        /// <param name="mask"></param>
        internal void CreateItems(string mask)
        {
            // Positions are consecutive from MinPosition, one per mask character. With MinPosition
            // 1, a 13-character mask numbers the items 1 to 13.
            short posicionInicial = MinPosition;
            foreach (char caracter in mask)
            {
                BarCodeItem newItem = new BarCodeItem();
                newItem.Position = posicionInicial;
                newItem.LabelPosition = posicionInicial.ToString();
                newItem.IsEnabled = true;
                newItem.IsSelected = false;
                newItem.LabelValue = new string(new char[]{caracter});
                newItem.Focusable = false;
                newItem.Cursor = Cursors.Hand;
                // The item at position 13 of a 13-character mask, or 14 of a 14-character mask, is
                // disabled. It is the last item only when MinPosition is 1.
                if (mask.Length == 13 && posicionInicial == 13)
                    newItem.IsEnabled = false;
                if (mask.Length == 14 && posicionInicial == 14)
                    newItem.IsEnabled = false;

                // Without an ItemTemplate, the item keeps the template from its default style.
                if (ItemTemplate != null)
                    newItem.Template = ItemTemplate;
                newItem.Click += new EventHandler(newItem_Click);
                items.Add(newItem);
                // AddVisualChild is required for the item to render and get input. It pairs with
                // the items list that VisualChildrenCount reads.
                this.AddVisualChild(newItem);
                posicionInicial++;
            }

            Invalidate();
        }

        /// <summary>
        /// Cuando el usuario hace click en un item del codigo de barras...
        /// </summary>
        /// <param name="sender"><see cref="BarCodeItem"/> pulsado por el ususario</param>
        /// <param name="e"></param>
        private void newItem_Click(object sender, EventArgs e)
        {
            BarCodeItem itemClick = sender as BarCodeItem;
            // A click on a disabled item changes no selection and raises no event.
            if (itemClick.IsEnabled)
            {
                // Selection is exclusive: every item is cleared before the clicked one is marked.
                foreach (BarCodeItem item in items)
                {
                    item.IsSelected = false;
                }
                itemClick.IsSelected = true;
                SendItemSelected(itemClick);
            }
        }

        /// <summary>
        /// Elimina todos los items <see cref="BarCodeItem"/> creados.
        /// </summary>
        public void ClearItems()
        {
            // Children are detached from the visual tree before the list is cleared, so the child
            // count never refers to removed items.
            if (items != null)
            {
                foreach (BarCodeItem item in items)
                {
                    this.RemoveVisualChild(item);
                }
                items.Clear();
            }
        }

        /// <summary>
        /// Evento de cliente
        /// </summary>
        public event EventHandler<BarCodeItemSelectedEventArgs> ItemSelected;

        /// <summary>
        /// Envia evento cual se selecciona un <see cref="BarCodeItem"/>
        /// </summary>
        /// <param name="item">Item seleccionado por el usuario</param>
        private void SendItemSelected(BarCodeItem item)
        {
            // LabelValue must hold at least one character when an item is clicked, because only
            // its first character is reported.
            if (ItemSelected != null)
                ItemSelected(this, new BarCodeItemSelectedEventArgs(item.Position, item.LabelValue[0]));
        }

        /// <summary>
        /// Deselecciona todos los <see cref="BarCodeItem"/>
        /// </summary>
        public void ClearSelection()
        {
            // Clears every item's flag without raising ItemSelected.
            foreach (BarCodeItem item in items)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Obtiene el <see cref="BarCodeItem"/> cuya posición coincide
        /// con la indicada.
        /// </summary>
        /// <param name="posicion"></param>
        /// <returns></returns>
        private BarCodeItem GetItemByPosicion(int posicion)
        {
            // Linear search that returns the first item with that Position, or null when none has
            // it.
            foreach (BarCodeItem item in items)
            {
                if (item.Position == posicion)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Cambia el valor de un <see cref="BarCodeItem"/> que tenga la posición indicada
        /// </summary>
        /// <param name="posicion"></param>
        /// <param name="inicial"></param>
        public void SetValor(int posicion, string inicial)
        {
            // An unknown position is ignored. The whole string is displayed, but selection reports
            // only its first character.
            BarCodeItem item = GetItemByPosicion(posicion);
            if (item != null)
            {
                item.LabelValue = inicial;
            }
        }
    }
}
