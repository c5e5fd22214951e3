/*
 * User control for editing the element currently selected in an EditorEtiqueta, which is expected
 * as its DataContext. Choosing an available field stores the field's id in the selected element
 * and sets its value to the field description in brackets. The button asks the controller to show
 * the field search region. ControllerEtiqueta must be set before the control loads, because it is
 * passed on to editorFuente at that moment.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Recursos;
using DRADEVO.Base;
using System.ComponentModel;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Lógica de interacción para EditorCampos.xaml
    /// </summary>
    public partial class EditorCampos : UserControl
    {
        #region Constructor

        public EditorCampos()
        {
            InitializeComponent();

            botTipoCamposDisponibles.Content = Strings.Get("sCamposDisponibles");
            this.Loaded += new RoutedEventHandler(EditorCampos_Loaded);
        }

        #endregion


        #region Propiedades

        public IControllerEtiqueta ControllerEtiqueta { get; set; }

        /// <summary>
        /// Returns null when the DataContext is not an EditorEtiqueta.
        /// </summary>
        public EditorEtiqueta Editor
        {
            get 
            {
                return this.DataContext as EditorEtiqueta;
            }
        }


        #endregion

        #region Eventos

        void EditorCampos_Loaded(object sender, RoutedEventArgs e)
        {
            // The controller is copied once, at Loaded, so a controller assigned after loading
            // does not reach editorFuente.
            editorFuente.ControllerEtiqueta = this.ControllerEtiqueta;
        }

        private void lstCamposDisponibles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing happens when no element is being edited or when the change only removed
            // items from the selection.
            if (Editor.ElementoSelected == null || e.AddedItems.Count < 1)
            {
                return;
            }

            CampoDisponible item = e.AddedItems[0] as CampoDisponible;

            Editor.ElementoSelected.IdCampoDisponible = item.IdCampo;
            // For example, a field described as Precio gives the value "[Precio]".
            Editor.ElementoSelected.Valor = "[" + item.Descripcion + "]";
        }

        /// <summary>
        /// Abre la búsqueda de campos, que asigna el elegido al elemento seleccionado.
        /// </summary>
        private void botTipoCamposDisponibles_Click(object sender, RoutedEventArgs e)
        {
            ControllerEtiqueta.IsRegionBusquedaCamposDisponiblesVisible = true;
        }

        #endregion

    }

    
}
