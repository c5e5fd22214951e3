using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Lo que GraficoSeries dibuja de una Serie: sus puntos (calculados por el gráfico), las líneas
    /// que los unen o las barras que los representan, y la leyenda con el valor de cada punto.
    /// </summary>
    public class ContentSerie : DependencyObject, INotifyPropertyChanged, IComparable<ContentSerie>
    {
        private const double ALTO_LEYENDA = 20;

        public static readonly DependencyProperty IsValorPuntoVisibleProperty =
            DependencyProperty.Register("IsValorPuntoVisible", typeof(bool), typeof(ContentSerie), new PropertyMetadata(false, Propiedad_changed));

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(ContentSerie), new PropertyMetadata(true, Propiedad_changed));

        public ContentSerie()
        {
            IsAnimada = true;
            Puntos = new List<Point>();
            Lineas = new List<Line>();
            Barras = new List<Control>();
            LeyendasPuntos = new List<Control>();
        }

        public int Id { get; set; }
        public IEnumerable ItemsSource { get; set; }
        public string Titulo { get; set; }
        public ControlTemplate TemplateElemento { get; set; }
        public string PropiedadX { get; set; }
        public KeyValuePair<string, enumTipoPropiedad> PropiedadY { get; set; }
        public enumTipoGrafico TipoGrafico { get; set; }
        public Brush ColorLinea { get; set; }

        /// <summary>
        /// La serie se anima la primera vez que se dibuja; el gráfico la pone a false al acabar.
        /// </summary>
        public bool IsAnimada { get; set; }

        public List<Point> Puntos { get; private set; }
        public List<Line> Lineas { get; private set; }
        public List<Control> Barras { get; private set; }
        public List<Control> LeyendasPuntos { get; private set; }

        public bool IsValorPuntoVisible
        {
            get { return (bool)GetValue(IsValorPuntoVisibleProperty); }
            set { SetValue(IsValorPuntoVisibleProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private static void Propiedad_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentSerie serie = (ContentSerie)d;
            if (e.Property == IsValorPuntoVisibleProperty)
            {
                foreach (Control leyenda in serie.LeyendasPuntos)
                    leyenda.Visibility = serie.IsValorPuntoVisible ? Visibility.Visible : Visibility.Hidden;
            }
            if (serie.PropertyChanged != null)
                serie.PropertyChanged(serie, new PropertyChangedEventArgs(e.Property.Name));
        }

        /// <summary>
        /// Une cada punto con el siguiente y pone la leyenda del valor encima de cada punto.
        /// </summary>
        public void CreateLineas()
        {
            Lineas.Clear();
            for (int i = 1; i < Puntos.Count; i++)
            {
                Lineas.Add(new Line
                {
                    X1 = Puntos[i - 1].X, Y1 = Puntos[i - 1].Y, X2 = Puntos[i].X, Y2 = Puntos[i].Y,
                    Stroke = ColorLinea ?? Brushes.Black, StrokeThickness = 2
                });
            }
            CreateLeyendas(0);
        }

        /// <summary>
        /// Una barra por punto, desde el punto hasta el eje X. Las barras de las series visibles
        /// se reparten el 80% del hueco de cada valor del eje X, la de índice indiceSerie en su sitio.
        /// </summary>
        public void CreateBarras(int indiceSerie, double width, double height, int numSeriesBarras, double distanciaEntrePuntosX)
        {
            Barras.Clear();
            double anchoBarra = distanciaEntrePuntosX * 0.8 / Math.Max(1, numSeriesBarras);
            double desplazamiento = distanciaEntrePuntosX * 0.1 + Math.Max(0, indiceSerie) * anchoBarra;
            for (int i = 0; i < Puntos.Count; i++)
            {
                Control barra = new Control
                {
                    Name = "barra" + Id + "_" + i,
                    Template = TemplateElemento,
                    Background = ColorLinea,
                    Width = anchoBarra,
                    Height = Math.Max(0, height - Puntos[i].Y),
                    Visibility = IsAnimada ? Visibility.Hidden : Visibility.Visible
                };
                Canvas.SetLeft(barra, Puntos[i].X + desplazamiento);
                Canvas.SetTop(barra, Puntos[i].Y);
                Barras.Add(barra);
            }
            CreateLeyendas(desplazamiento + anchoBarra / 2);
        }

        /// <summary>
        /// El mayor valor de la propiedad entre los elementos de la serie, redondeado hacia arriba.
        /// </summary>
        public int GetValorMaximo(string propiedad)
        {
            double maximo = 0;
            foreach (object item in ItemsSource)
            {
                PropertyInfo info = GetPropertyInfo(item, propiedad);
                if (info != null)
                    maximo = Math.Max(maximo, Convert.ToDouble(info.GetValue(item, null)));
            }
            return (int)Math.Ceiling(maximo);
        }

        public int CompareTo(ContentSerie other)
        {
            return other == null ? 1 : Id.CompareTo(other.Id);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void CreateLeyendas(double desplazamientoX)
        {
            LeyendasPuntos.Clear();
            int i = 0;
            foreach (object item in ItemsSource)
            {
                if (i >= Puntos.Count)
                    break;
                PropertyInfo info = GetPropertyInfo(item, PropiedadY.Key);
                double valor = info != null ? Convert.ToDouble(info.GetValue(item, null)) : 0;
                Control leyenda = new Control
                {
                    DataContext = GetTextoValor(valor),
                    Visibility = IsValorPuntoVisible ? Visibility.Visible : Visibility.Hidden
                };
                double x = Puntos[i].X + desplazamientoX;
                leyenda.SizeChanged += (sender, e) => Canvas.SetLeft(leyenda, x - e.NewSize.Width / 2);
                Canvas.SetLeft(leyenda, x);
                Canvas.SetTop(leyenda, Puntos[i].Y - ALTO_LEYENDA);
                LeyendasPuntos.Add(leyenda);
                i++;
            }
        }

        private string GetTextoValor(double valor)
        {
            switch (PropiedadY.Value)
            {
                case enumTipoPropiedad.Porcentaje:
                    return valor.ToString("0.##", CultureInfo.CurrentCulture) + "%";
                case enumTipoPropiedad.Moneda:
                    return valor.ToString("0.00", CultureInfo.CurrentCulture);
                default:
                    return valor.ToString("0.##", CultureInfo.CurrentCulture);
            }
        }

        private static PropertyInfo GetPropertyInfo(object item, string propiedad)
        {
            return item == null || propiedad == null ? null : item.GetType().GetProperty(propiedad, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }
    }
}
