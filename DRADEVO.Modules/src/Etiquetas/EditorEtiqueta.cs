using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Editor de la plantilla de etiqueta: dibuja sus elementos sobre un Canvas con
    /// GraphicElementsBuilder, deja seleccionado el elemento pulsado, lo mueve arrastrándolo sobre la
    /// cuadrícula o cambia su tamaño arrastrando una de sus esquinas, y añade y borra elementos.
    /// OnPlantillaModificada avisa de cada cambio de IsModified de la plantilla.
    /// </summary>
    public class EditorEtiqueta : UserControl, IEditorEtiqueta
    {
        public static readonly DependencyProperty PlantillaProperty = DependencyProperty.Register(
            "Plantilla", typeof(IPlantillaEtiqueta), typeof(EditorEtiqueta),
            new PropertyMetadata(null, Plantilla_Changed));

        public static readonly DependencyProperty ElementoSelectedProperty = DependencyProperty.Register(
            "ElementoSelected", typeof(ElementoEtiqueta), typeof(EditorEtiqueta),
            new PropertyMetadata(null, ElementoSelected_Changed));

        private readonly Canvas canvas;
        private GraphicElementsBuilder builder;

        // Arrastre en curso (null si no lo hay): Omnidireccional mueve el elemento seleccionado, los
        // demás cambian su tamaño desde la esquina pulsada.
        private TipoMovimiento? movimiento;
        private TipoElipse esquina;
        private Point inicioArrastre;
        private Rect rectInicial;
        private AdornerElemento adornerCursor;
        private AdornerElemento adornerNoPermitido;

        public EditorEtiqueta()
        {
            canvas = new Canvas();
            canvas.Background = Brushes.White;
            canvas.MouseLeftButtonDown += new MouseButtonEventHandler(canvas_MouseLeftButtonDown);
            canvas.MouseMove += new MouseEventHandler(canvas_MouseMove);
            canvas.MouseLeftButtonUp += new MouseButtonEventHandler(canvas_MouseLeftButtonUp);
            this.Content = canvas;
        }

        public IPlantillaEtiqueta Plantilla
        {
            get { return (IPlantillaEtiqueta)GetValue(PlantillaProperty); }
            set { SetValue(PlantillaProperty, value); }
        }

        public ElementoEtiqueta ElementoSelected
        {
            get { return (ElementoEtiqueta)GetValue(ElementoSelectedProperty); }
            private set { SetValue(ElementoSelectedProperty, value); }
        }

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
            if (e.PropertyName == "IsModified")
            {
                if (OnPlantillaModificada != null)
                    OnPlantillaModificada(this, e);
            }
            // El tamaño, el avance y la cuadrícula cambian el lienzo y sus puntos.
            else if (e.PropertyName != "Descripcion" && builder != null)
                Visualizar();
        }

        private static void ElementoSelected_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditorEtiqueta editor = (EditorEtiqueta)d;
            if (e.OldValue != null)
                ((ElementoEtiqueta)e.OldValue).PropertyChanged -= editor.Elemento_PropertyChanged;
            if (e.NewValue != null)
                ((ElementoEtiqueta)e.NewValue).PropertyChanged += editor.Elemento_PropertyChanged;
        }

        /// <summary>
        /// Lo que los editores cambian en el elemento seleccionado modifica la plantilla; la selección
        /// y el giro que Build quita y repone al dibujar no.
        /// </summary>
        private void Elemento_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsSelected" && e.PropertyName != "IsElementoRotado")
                Plantilla.IsModified = true;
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
                builder.ColorSeleccion = Brushes.SteelBlue;
            }
            builder.Build();
        }

        /// <summary>
        /// Añade a la plantilla un elemento del tipo dado en su esquina superior izquierda y lo deja
        /// seleccionado.
        /// </summary>
        public ElementoEtiqueta AddElemento(TipoElementoEtiqueta tipo)
        {
            ElementoEtiqueta elemento = Plantilla.AddElemento(tipo, Plantilla.GetPuntoCuadricula(new Point(0, 0)));
            Visualizar();
            Seleccionar(elemento);
            return elemento;
        }

        /// <summary>
        /// Quita el elemento seleccionado de la plantilla y del lienzo.
        /// </summary>
        public void BorrarElemento()
        {
            if (ElementoSelected == null)
                return;
            builder.EliminarElemento(ElementoSelected.Indice);
            Plantilla.Elementos.Remove(ElementoSelected);
            Seleccionar(null);
            Plantilla.IsModified = true;
        }

        private void Seleccionar(ElementoEtiqueta elemento)
        {
            if (ElementoSelected != null)
                ElementoSelected.IsSelected = false;
            ElementoSelected = elemento;
            if (elemento != null)
                elemento.IsSelected = true;
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (builder == null)
                return;
            Ellipse asa = e.OriginalSource as Ellipse;
            ElipseSeleccion esquinaPulsada = asa != null ? asa.Tag as ElipseSeleccion : null;
            if (esquinaPulsada != null)
            {
                // Las esquinas sólo se ven en el elemento seleccionado: se cambia su tamaño; una
                // línea sólo se alarga a lo largo.
                esquina = esquinaPulsada.TipoElipse;
                if (ElementoSelected.Tipo == TipoElementoEtiqueta.LineaHorizontal)
                    movimiento = TipoMovimiento.SpanHorizontal;
                else if (ElementoSelected.Tipo == TipoElementoEtiqueta.LineaVertical)
                    movimiento = TipoMovimiento.SpanVertical;
                else
                    movimiento = esquina == TipoElipse.IzqSuperior ? TipoMovimiento.SpanDiagonalIzqSup : TipoMovimiento.SpanDiagonalDerInf;
            }
            else
            {
                DependencyObject pulsado = e.OriginalSource as DependencyObject;
                while (pulsado != null && pulsado != canvas && !builder.ElementosCanvas.ContainsValue(pulsado as FrameworkElement))
                    pulsado = VisualTreeHelper.GetParent(pulsado);

                long indice = builder.ElementosCanvas.FirstOrDefault(p => p.Value == pulsado).Key;
                Seleccionar(Plantilla.Elementos.FirstOrDefault(el => el.Indice == indice && indice >= 0));
                if (ElementoSelected == null)
                    return;
                movimiento = TipoMovimiento.Omnidireccional;
            }

            inicioArrastre = e.GetPosition(canvas);
            rectInicial = new Rect(ElementoSelected.Posicion.X, ElementoSelected.Posicion.Y, ElementoSelected.Width, ElementoSelected.Height);
            canvas.CaptureMouse();
            if (movimiento == TipoMovimiento.SpanHorizontal)
                adornerCursor = new AdornerCursorSpanHorizontal(canvas);
            else if (movimiento == TipoMovimiento.SpanVertical)
                adornerCursor = new AdornerCursorSpanVertical(canvas);
            MostrarAdorner(adornerCursor);
        }

        /// <summary>
        /// Mueve el lado o los lados arrastrados; la esquina superior izquierda se ajusta a la
        /// cuadrícula y el elemento no puede salir de la parte visible de la plantilla.
        /// </summary>
        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (movimiento == null)
                return;
            Vector desplazamiento = e.GetPosition(canvas) - inicioArrastre;
            double dx = movimiento == TipoMovimiento.SpanVertical ? 0 : desplazamiento.X;
            double dy = movimiento == TipoMovimiento.SpanHorizontal ? 0 : desplazamiento.Y;
            bool mover = movimiento == TipoMovimiento.Omnidireccional;
            bool ladoIzq = esquina == TipoElipse.IzqSuperior || esquina == TipoElipse.IzqInferior;
            bool ladoSup = esquina == TipoElipse.IzqSuperior || esquina == TipoElipse.DerSuperior;
            double izq = rectInicial.Left + (mover || ladoIzq ? dx : 0);
            double sup = rectInicial.Top + (mover || ladoSup ? dy : 0);
            double der = rectInicial.Right + (mover || !ladoIzq ? dx : 0);
            double inf = rectInicial.Bottom + (mover || !ladoSup ? dy : 0);

            PuntoCuadricula punto = Plantilla.GetPuntoCuadricula(new Point(izq, sup));
            double ancho = punto == null ? 0 : (mover ? rectInicial.Width : der - punto.X);
            double alto = punto == null ? 0 : (mover ? rectInicial.Height : inf - punto.Y);
            bool permitido = ancho >= 1 && alto >= 1 && punto.X + ancho <= Plantilla.Width && punto.Y + alto <= Plantilla.HeightVisible;

            QuitarAdorner(ref adornerNoPermitido);
            if (!permitido)
            {
                adornerNoPermitido = new AdornerMovimientoNoPermitido(canvas, rectInicial.Size, new Point(izq, sup));
                MostrarAdorner(adornerNoPermitido);
                return;
            }
            ElementoSelected.Posicion = punto;
            ElementoSelected.Width = ancho;
            ElementoSelected.Height = alto;
            Plantilla.IsModified = true;
            Visualizar();
            if (adornerCursor != null)
                adornerCursor.InvalidateVisual();
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            movimiento = null;
            canvas.ReleaseMouseCapture();
            QuitarAdorner(ref adornerCursor);
            QuitarAdorner(ref adornerNoPermitido);
        }

        private void MostrarAdorner(AdornerElemento adorner)
        {
            AdornerLayer capa = AdornerLayer.GetAdornerLayer(canvas);
            if (adorner != null && capa != null)
            {
                adorner.IsHitTestVisible = false;
                capa.Add(adorner);
            }
        }

        private void QuitarAdorner(ref AdornerElemento adorner)
        {
            AdornerLayer capa = AdornerLayer.GetAdornerLayer(canvas);
            if (adorner != null && capa != null)
                capa.Remove(adorner);
            adorner = null;
        }
    }
}
