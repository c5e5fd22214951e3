using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Región de edición de RegionEtiquetas: la descripción, el tipo, el tamaño, el avance y la
    /// cuadrícula de la plantilla, los botones que añaden y borran elementos, el editor y, a su
    /// lado, el editor del elemento seleccionado según su tipo.
    /// </summary>
    public partial class RegionEdicionEtiquetas : UserControl
    {
        public RegionEdicionEtiquetas()
        {
            InitializeComponent();
            // Los editores de elementos trabajan sobre el editor de la plantilla.
            panelEditores.DataContext = editorEtiqueta;
            DataContextChanged += new DependencyPropertyChangedEventHandler(RegionEdicionEtiquetas_DataContextChanged);

            tbTipo.Text = Strings.Get("sTipo");
            itemArticulo.Content = Strings.Get("sArticulo");
            itemDocumento.Content = Strings.Get("sDocumento");
            itemEnvasado.Content = Strings.Get("sEnvasado");
            tbAncho.Text = Strings.Get("sAnchoEtiqueta") + " (mm)";
            tbAlto.Text = Strings.Get("sLongitudEtiqueta") + " (mm)";
            tbForwardFeed.Text = Strings.Get("sForwardFeed");
            chkBackwardFeed.Content = Strings.Get("sBackwardFeed");
            tbRejilla.Text = Strings.Get("sTamRejilla");
            btTexto.Content = Strings.Get("sTexto");
            btCampo.Content = Strings.Get("sNuevoCampo");
            btCodigoBarras.Content = Strings.Get("sCodigoBarras");
            btImagen.Content = Strings.Get("sImagen");
            btBorrarElemento.Content = Strings.Get("sBorrar");
        }

        /// <summary>
        /// El controlador de la pantalla llega por el DataContext y los editores lo usan para marcar
        /// la plantilla como modificada y abrir la búsqueda de campos.
        /// </summary>
        private void RegionEdicionEtiquetas_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IControllerEtiqueta controller = DataContext as IControllerEtiqueta;
            editorLabels.ControllerEtiqueta = controller;
            editorCampos.ControllerEtiqueta = controller;
            editorCodigoBarras.ControllerEtiqueta = controller;
        }

        /// <summary>
        /// Alterna la pantalla completa del editor: en ella se ocultan la descripción, los datos de
        /// la plantilla y la barra de edición.
        /// </summary>
        public void SwitchPantallaCompleta()
        {
            IControllerEtiqueta controller = (IControllerEtiqueta)DataContext;
            controller.IsPantallaCompleta = !controller.IsPantallaCompleta;
            Visibility visibilidad = controller.IsPantallaCompleta ? Visibility.Collapsed : Visibility.Visible;
            tBoxDescripcion.Visibility = visibilidad;
            panelPlantilla.Visibility = visibilidad;
            controller.ToolBarEdicionEtiquetas.Visibility = visibilidad;
        }

        /// <summary>
        /// Añade un elemento del tipo que lleva el botón; un campo nuevo se asigna a continuación en
        /// su búsqueda, y un código de barras se añade sólo al elegirlo en la suya.
        /// </summary>
        private void btElemento_Click(object sender, RoutedEventArgs e)
        {
            TipoElementoEtiqueta tipo = (TipoElementoEtiqueta)((Button)sender).Tag;
            if (tipo != TipoElementoEtiqueta.CodigoBarras)
                editorEtiqueta.AddElemento(tipo);
            IControllerEtiqueta controller = (IControllerEtiqueta)DataContext;
            if (tipo == TipoElementoEtiqueta.Campo)
                controller.IsRegionBusquedaCamposDisponiblesVisible = true;
            else if (tipo == TipoElementoEtiqueta.CodigoBarras)
                controller.IsRegionBusquedaCodigoBarrasVisible = true;
        }

        private void btBorrarElemento_Click(object sender, RoutedEventArgs e)
        {
            editorEtiqueta.BorrarElemento();
        }

        /// <summary>
        /// Cambiar el tipo no marca la plantilla por sí solo. Al cargar otra plantilla también cambia
        /// la selección, pero la carga la deja después sin modificar.
        /// </summary>
        private void cmbTipo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && editorEtiqueta.Plantilla != null)
                editorEtiqueta.Plantilla.IsModified = true;
        }
    }
}
