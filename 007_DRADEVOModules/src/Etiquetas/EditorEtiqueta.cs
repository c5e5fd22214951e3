using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Editor de la plantilla de etiqueta: dibuja sus elementos sobre un Canvas con
    /// GraphicElementsBuilder y deja seleccionado el elemento pulsado. OnPlantillaModificada
    /// avisa de cada cambio de IsModified de la plantilla.
    /// </summary>
    public class EditorEtiqueta : UserControl, IEditorEtiqueta
    {
        public static readonly DependencyProperty PlantillaProperty = DependencyProperty.Register(
            "Plantilla", typeof(IPlantillaEtiqueta), typeof(EditorEtiqueta),
            new PropertyMetadata(null, Plantilla_Changed));

        private readonly Canvas canvas;
        private GraphicElementsBuilder builder;

        public EditorEtiqueta()
        {
            canvas = new Canvas();
            canvas.Background = Brushes.White;
            canvas.MouseLeftButtonDown += new MouseButtonEventHandler(canvas_MouseLeftButtonDown);
            this.Content = canvas;
        }

        public IPlantillaEtiqueta Plantilla
        {
            get { return (IPlantillaEtiqueta)GetValue(PlantillaProperty); }
            set { SetValue(PlantillaProperty, value); }
        }

        public ElementoEtiqueta ElementoSelected { get; private set; }

        public List<ICampoDisponible> CamposDisponibles { get; set; }

        public event PropertyChangedEventHandler OnPlantillaModificada;

        private static void Plantilla_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditorEtiqueta editor = (EditorEtiqueta)d;
            if (e.OldValue is INotifyPropertyChanged)
                (e.OldValue as INotifyPropertyChanged).PropertyChanged -= editor.Plantilla_PropertyChanged;
            if (e.NewValue is INotifyPropertyChanged)
                (e.NewValue as INotifyPropertyChanged).PropertyChanged += editor.Plantilla_PropertyChanged;
            editor.ElementoSelected = null;
            editor.builder = null;
        }

        private void Plantilla_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsModified" && OnPlantillaModificada != null)
                OnPlantillaModificada(this, e);
        }

        /// <summary>
        /// Carga la plantilla actual con el loader dado y la dibuja.
        /// </summary>
        public void CargarPlantilla(ILoaderEtiqueta loader, ILoaderDataSourceEtiqueta loaderData)
        {
            Plantilla.Loader = loader;
            Plantilla.LoaderDataSource = loaderData;
            loaderData.Plantilla = Plantilla;
            loader.Cargar(Plantilla, ControlConexion.Instance.IsOnLine);
            Plantilla.IsModified = false;
            ElementoSelected = null;
            builder = null;
            Visualizar();
        }

        public void GuardarPlantilla()
        {
            Plantilla.Loader.Guardar(Plantilla, ControlConexion.Instance.IsOnLine);
            Plantilla.IsModified = false;
        }

        /// <summary>
        /// Vuelve a dibujar la plantilla con sus valores actuales.
        /// </summary>
        public void Visualizar()
        {
            if (Plantilla == null)
                return;
            canvas.Width = Plantilla.Width;
            canvas.Height = Plantilla.Height;
            if (builder == null)
            {
                canvas.Children.Clear();
                builder = new GraphicElementsBuilder(canvas, Plantilla);
            }
            builder.Build();
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (builder == null)
                return;
            DependencyObject pulsado = e.OriginalSource as DependencyObject;
            while (pulsado != null && pulsado != canvas && !builder.ElementosCanvas.ContainsValue(pulsado as FrameworkElement))
                pulsado = VisualTreeHelper.GetParent(pulsado);

            if (ElementoSelected != null)
                ElementoSelected.IsSelected = false;
            long indice = builder.ElementosCanvas.FirstOrDefault(p => p.Value == pulsado).Key;
            ElementoSelected = Plantilla.Elementos.FirstOrDefault(el => el.Indice == indice && indice >= 0);
            if (ElementoSelected != null)
                ElementoSelected.IsSelected = true;
        }
    }
}
