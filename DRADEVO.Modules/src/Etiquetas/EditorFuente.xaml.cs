/*
 * Code-behind for a panel that edits the text properties of the label element in its DataContext.
 * Each font, size and alignment selector stores its current selection on PreviewMouseDown, and its
 * SelectionChanged handler acts only when that stored value is set and differs from the element's
 * value, so selection changes made by bindings before any click are ignored. Font, size and the
 * check boxes mark the controller's current record modified and redraw through RefrescarEtiqueta;
 * the alignment lists only mark the record modified.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRADEVO.Entities;
using System.Drawing;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Control para determinar las propiedades de un elemento de etiquetas. El datacontext sera el objeto
    /// ElementoEtiquetaText
    /// </summary>
    public partial class EditorFuente : UserControl
    {
        /// <summary>
        /// Lets XAML bind the owning EditorEtiqueta; RefrescarEtiqueta uses it to redraw, and while
        /// it is null the redraw is skipped.
        /// </summary>
        public static readonly DependencyProperty EditorEtiquetaProperty = DependencyProperty.Register(
            "EditorEtiqueta",
            typeof(EditorEtiqueta),
            typeof(EditorFuente),
            new PropertyMetadata()
        );

        /// <summary>
        /// Values captured on mouse down; 0, an empty string and -1 mean nothing has been captured,
        /// and the change handlers treat them as a signal to ignore the change.
        /// </summary>
        private double sizeOldValue;
        private string oldFontFamily;
        private int oldAlineacionVertical;
        private int oldAlineacionHorizontal;

        public EditorFuente()
        {
            InitializeComponent();

            tbPropiedadesTexto.Text = Recursos.Strings.Get("sPropiedadesTexto");
            tbAlineacionVertical.Text = Recursos.Strings.Get("sAlineacionVertical");
            tbAlineacion.Text = Recursos.Strings.Get("sAlineacionHorizontal");

            DataContextChanged += new DependencyPropertyChangedEventHandler(EditorFuente_DataContextChanged);
        }

        /// <summary>
        /// Resets the captured values so selection changes raised while the new element's values
        /// are bound in are not counted as user edits.
        /// </summary>
        void EditorFuente_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            sizeOldValue = 0;
            oldFontFamily = "";
            oldAlineacionVertical = -1;
            oldAlineacionHorizontal = -1;
        }  

        public ElementoEtiqueta ElementoEtiqueta
        {
            get
            {
                return (ElementoEtiqueta)DataContext;
            }
        }

        public IControllerEtiqueta ControllerEtiqueta
        {
            get;
            set;
        }

        public EditorEtiqueta EditorEtiqueta
        {
            get
            {
                return (EditorEtiqueta)this.GetValue(EditorEtiquetaProperty);
            }
            set
            {
                SetValue(EditorEtiquetaProperty, value);
            }
        }

        #region Eventos

        private void chkBold_Click(object sender, RoutedEventArgs e)
        {
            RefrescarEtiqueta();
        }

        private void chkCursiva_Click(object sender, RoutedEventArgs e)
        {
            RefrescarEtiqueta();
        }

        private void chkRotacion_Click(object sender, RoutedEventArgs e)
        {
            RefrescarEtiqueta();
        }
           
        private void ComboFonts_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ComboFonts.SelectedItem != null)
                oldFontFamily = ((ComboBoxItem)ComboFonts.SelectedItem).Content.ToString();
        }

        private void ComboFonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This only detects a user change if the binding has already written the new font to
            // the element when the handler runs; the captured name stays set afterwards, so later
            // changes are compared against it until the DataContext changes.
            if (!string.IsNullOrEmpty(oldFontFamily) && ElementoEtiqueta.FontFamily != oldFontFamily)
                RefrescarEtiqueta();
        }

        private void ComboSize_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Item content is parsed with the current culture, for example "12" gives 12.0, which
            // is later compared with the element's FontSize.
            if (ComboSize.SelectedItem != null)
                sizeOldValue = Convert.ToDouble(((ComboBoxItem)ComboSize.SelectedItem).Content.ToString());
        }

        private void ComboSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            //Al principio en el combo, se llenan los combos y se llama al selectionChanged
            //Se lanza primer evento con valor null y se envia al documento.

            if (sizeOldValue != 0 && ElementoEtiqueta.FontSize != sizeOldValue) //Clase converter comboSize asegurar que siempre tiene valor
                RefrescarEtiqueta();
        }

        private void RefrescarEtiqueta()
        {
            // The record is marked modified even when no redraw follows, for example when the
            // selected element is not of text type.
            if (ControllerEtiqueta != null)
                ControllerEtiqueta.ModelEtiqueta.Ficha.Current.IsModified = true;
            
            if (EditorEtiqueta != null && EditorEtiqueta.ElementoSelected != null && EditorEtiqueta.ElementoSelected.Tipo == TipoElementoEtiqueta.Texto)
                EditorEtiqueta.Visualizar();
        }

        private void ListBoxAlineacionVertical_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            oldAlineacionVertical = ListBoxAlineacionVertical.SelectedIndex;
        }

        private void ListBoxAlineacionVertical_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (oldAlineacionVertical != -1) //Al empezar inicializa
            {
                // Compares a list index with the enum's integer value, so the list items must
                // follow the enum's numeric order; a -1 captured because nothing was selected is
                // also treated as unset.
                if(oldAlineacionVertical != (int)ElementoEtiqueta.VerticalAlignment)
                {
                    if(ControllerEtiqueta != null)
                        ControllerEtiqueta.ModelEtiqueta.Ficha.Current.IsModified = true;
                }
            }
        }

        private void ListBoxAlineacionHorizontal_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            oldAlineacionHorizontal = ListBoxAlineacionHorizontal.SelectedIndex;
        }

        private void ListBoxAlineacionHorizontal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (oldAlineacionHorizontal != -1) //Al empezar inicializa
            {
                if (oldAlineacionHorizontal != (int)ElementoEtiqueta.TextAlignment)
                {
                    if (ControllerEtiqueta != null)
                        ControllerEtiqueta.ModelEtiqueta.Ficha.Current.IsModified = true;
                }
            }
        }
        #endregion
    }
}
