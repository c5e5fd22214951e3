/*
 * Barcode label editor that reuses a nested font editor. It hides the alignment controls and shows
 * the bold, italic, font and size controls. On Loaded it hands the font editor its DataContext and
 * controller. The visibility checkbox marks the template as modified and redraws the label.
 */
using System.Windows;
using System.Windows.Controls;


namespace DRADEVO.Modules.Etiquetas
{
    public partial class EditorCodigoBarras : UserControl
    {
        public EditorCodigoBarras()
        {
            InitializeComponent();

            editorFuente.ListBoxAlineacionHorizontal.Visibility = Visibility.Collapsed;
            editorFuente.ListBoxAlineacionVertical.Visibility = Visibility.Collapsed;
            editorFuente.tbAlineacion.Visibility = Visibility.Collapsed;
            editorFuente.tbAlineacionVertical.Visibility = Visibility.Collapsed;
            editorFuente.chkCursiva.Visibility = Visibility.Visible;
            editorFuente.chkBold.Visibility = Visibility.Visible;
            editorFuente.ComboFonts.Visibility = Visibility.Visible;
            editorFuente.ComboSize.Visibility = Visibility.Visible;

            this.chkLabelVisible.Content = Recursos.Strings.Get("sCodigoVisible");
            this.Loaded += new RoutedEventHandler(EditorCodigoBarras_Loaded);
        }




        /// <summary>
        /// Must be set before Loaded, because it is copied to the font editor only then.
        /// </summary>
        public IControllerEtiqueta ControllerEtiqueta { get; set; }

        void EditorCodigoBarras_Loaded(object sender, RoutedEventArgs e)
        {
            // The direct cast requires DataContext to be an EditorEtiqueta or null when Loaded
            // fires; any other type throws.
            editorFuente.EditorEtiqueta = (EditorEtiqueta)this.DataContext;
            editorFuente.ControllerEtiqueta = this.ControllerEtiqueta;
        }





        private void chkLabelVisible_Click(object sender, RoutedEventArgs e)
        {
            // Before Loaded has set the font editor's EditorEtiqueta, the click does nothing.
            if (editorFuente.EditorEtiqueta != null)
            {
                // Flags the template as modified, then redraws the label.
                editorFuente.EditorEtiqueta.Plantilla.IsModified = true;

                editorFuente.EditorEtiqueta.Visualizar();
            }
        }
    }
}
