/*
 * Hosts a chart control whose dependency properties feed an inner graficoSeries element through
 * bindings set in the constructor, and adds one-way converters that turn null, bool or int values
 * into Visibility. The Series collection is watched for additions. Each added series gets its
 * DataContext bound to this control's, and a matching Leyenda is appended to Leyendas. Setting
 * PosicionLeyenda to Ninguna collapses the legend list. When the control loads, the legend viewbox
 * is sized to a quarter of the control's width and height.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Interaction logic for Grafica.xaml
    /// </summary>
    public partial class Grafica : UserControl
    {
        public Grafica()
        {
            InitializeComponent();
            // El gráfico interior toma las series y las plantillas de las leyendas de este control.
            graficoSeries.SetBinding(GraficoSeries.SeriesProperty, new Binding("Series") { Source = this });
            graficoSeries.SetBinding(GraficoSeries.TemplateLeyendasEjeXProperty, new Binding("TemplateLeyendasEjeX") { Source = this });
            graficoSeries.SetBinding(GraficoSeries.TemplateLeyendasEjeYProperty, new Binding("TemplateLeyendasEjeY") { Source = this });
            graficoSeries.SetBinding(GraficoSeries.TemplateLeyendasValoresProperty, new Binding("TemplateLeyendasValores") { Source = this });
            // Assigning the collection runs Series_CallBack, which subscribes to its
            // CollectionChanged; the Series binding set above then hands this same instance to
            // graficoSeries.
            this.Series = new ObservableCollection<Serie>();
            // Leyendas must be non-null before any Serie is added, because
            // Series_CollectionChanged appends to it directly; here the collection starts empty,
            // so no Add event can arrive first.
            this.Leyendas = new List<Leyenda>();
            this.Loaded += (sender, e) =>
            {
                // Width and Height are the explicitly set values: with Width 800 the viewbox gets
                // 200. When they are unset they are NaN, and NaN times 0.25 stays NaN, which
                // leaves the viewbox on automatic sizing.
                viewBoxLeyendas.Width = this.Width * 0.25;
                viewBoxLeyendas.Height = this.Height * 0.25;
                   
            
            };
        }

        #region propiedades

        #region dependency properties


        /// <summary>
        /// These bool, brush and template properties are registered without metadata, so bools
        /// default to false and references to null, and no callback in this class reacts when they
        /// change.
        /// </summary>
        public bool ShowLineasX
        {
            set { SetValue(ShowLineasXProperty, value); }
            get { return (bool)GetValue(ShowLineasXProperty); }
        }
        public static readonly DependencyProperty ShowLineasXProperty =
            DependencyProperty.Register("ShowLineasX", typeof(bool), typeof(Grafica));

        public bool ShowLineasY
        {
            set { SetValue(ShowLineasYProperty, value); }
            get { return (bool)GetValue(ShowLineasYProperty); }
        }
        public static readonly DependencyProperty ShowLineasYProperty =
            DependencyProperty.Register("ShowLineasY", typeof(bool), typeof(Grafica));

        public Brush ColorLineas
        {
            set { SetValue(ColorLineasProperty, value); }
            get { return (Brush)GetValue(ColorLineasProperty); }
        }
        public static readonly DependencyProperty ColorLineasProperty =
            DependencyProperty.Register("ColorLineas", typeof(Brush), typeof(Grafica));

        public enumPosicionLeyenda PosicionLeyenda
        {
            set { SetValue(PosicionLeyendaProperty, value); }
            get { return (enumPosicionLeyenda)GetValue(PosicionLeyendaProperty); }
        }
        public static readonly DependencyProperty PosicionLeyendaProperty =
            DependencyProperty.Register("PosicionLeyenda", typeof(enumPosicionLeyenda), typeof(Grafica), new PropertyMetadata(PosicionLeyenda_CallBack));

        /// <summary>
        /// Runs only when a value is assigned that differs from the current one, so the default
        /// enum value never triggers it.
        /// </summary>
        static void PosicionLeyenda_CallBack(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var g = (o as Grafica);
                // The two values are compared through their enum names. Only Ninguna changes
                // anything, and nothing here sets lstLeyendas back to Visible for the other
                // positions.
                if (e.NewValue.ToString() == enumPosicionLeyenda.Ninguna.ToString())
                {
                    g.lstLeyendas.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool AlternarTitulosEjeX
        {
            set { SetValue(AlternarTitulosEjeXProperty, value); }
            get { return (bool)GetValue(AlternarTitulosEjeXProperty); }
        }
        public static readonly DependencyProperty AlternarTitulosEjeXProperty =
            DependencyProperty.Register("AlternarTitulosEjeX", typeof(bool), typeof(Grafica));

        public ControlTemplate TemplateLeyendasEjeX
        {
            set { SetValue(TemplateLeyendasEjeXProperty, value); }
            get { return (ControlTemplate)GetValue(TemplateLeyendasEjeXProperty); }
        }
        public static readonly DependencyProperty TemplateLeyendasEjeXProperty =
            DependencyProperty.Register("TemplateLeyendasEjeX", typeof(ControlTemplate), typeof(Grafica));

        public ControlTemplate TemplateLeyendasEjeY
        {
            set { SetValue(TemplateLeyendasEjeYProperty, value); }
            get { return (ControlTemplate)GetValue(TemplateLeyendasEjeYProperty); }
        }
        public static readonly DependencyProperty TemplateLeyendasEjeYProperty =
            DependencyProperty.Register("TemplateLeyendasEjeY", typeof(ControlTemplate), typeof(Grafica));

        public ControlTemplate TemplateLeyendasValores
        {
            set { SetValue(TemplateLeyendasValoresProperty, value); }
            get { return (ControlTemplate)GetValue(TemplateLeyendasValoresProperty); }
        }
        public static readonly DependencyProperty TemplateLeyendasValoresProperty =
            DependencyProperty.Register("TemplateLeyendasValores", typeof(ControlTemplate), typeof(Grafica));

        public bool IsLeyendasEjeXVisibles
        {
            set { SetValue(IsLeyendasEjeXVisiblesProperty, value); }
            get { return (bool)GetValue(IsLeyendasEjeXVisiblesProperty); }
        }
        public static readonly DependencyProperty IsLeyendasEjeXVisiblesProperty =
            DependencyProperty.Register("IsLeyendasEjeXVisibles", typeof(bool), typeof(Grafica));

        public ObservableCollection<Serie> Series
        {
            set { SetValue(SeriesProperty, value); }
            get { return (ObservableCollection<Serie>)GetValue(SeriesProperty); }
        }
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register("Series", typeof(ObservableCollection<Serie>), typeof(Grafica), new PropertyMetadata(new PropertyChangedCallback(Series_CallBack)));

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so a
        /// replaced collection no longer adds legends. When the new value is null, the handler is
        /// only removed.
        /// </summary>
        static void Series_CallBack(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                var g = (o as Grafica);
                // The old collection is passed in explicitly because the property already holds
                // the new one. Removing a freshly created delegate still works, since delegates
                // compare equal by target and method.
                g.DesuscribirToSeriesCollectionChanged(e.OldValue as ObservableCollection<Serie>);
            }

            if (e.NewValue != null)
            {
                var g = (o as Grafica);
                // By the time the callback runs, this.Series already returns the new value, so
                // subscribing through the property reaches the new collection.
                g.SuscribirToSeriesCollectionChanged();
            }
        }

        void SuscribirToSeriesCollectionChanged()
        {
            ((INotifyCollectionChanged)(this.Series)).CollectionChanged += new NotifyCollectionChangedEventHandler(Series_CollectionChanged);
        }
        void DesuscribirToSeriesCollectionChanged(ObservableCollection<Serie> series)
        {
            ((INotifyCollectionChanged)(series)).CollectionChanged -= new NotifyCollectionChangedEventHandler(Series_CollectionChanged);
        }

        /// <summary>
        /// Handles only Add. Remove, Replace, Move and Reset change nothing here, so Leyendas is
        /// not kept in step with removals or a cleared collection.
        /// </summary>
        void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // NewItems can hold several series in one event, and each one gets its own
                    // binding and its own legend.
                    foreach (Serie s in e.NewItems)
                    {
                        // Binding to this control's DataContext makes each series follow the
                        // chart's data context, including any later change of it.
                        var b = new Binding("DataContext");
                        b.Source = this;
                        s.SetBinding(DataContextProperty, b);
                        // The legend receives the series itself and the value its TituloLeyenda
                        // holds at the moment the series is added.
                        this.Leyendas.Add(new Leyenda(s, s.TituloLeyenda, "", 240, 40));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }
        }

        public List<Leyenda> Leyendas
        {
            set { SetValue(LeyendasProperty, value); }
            get { return (List<Leyenda>)GetValue(LeyendasProperty); }
        }
        public static readonly DependencyProperty LeyendasProperty =
            DependencyProperty.Register("Leyendas", typeof(List<Leyenda>), typeof(Grafica));

        public Style EstiloLeyenda
        {
            set { SetValue(EstiloLeyendaProperty, value); }
            get { return (Style)GetValue(EstiloLeyendaProperty); }
        }
        public static readonly DependencyProperty EstiloLeyendaProperty =
            DependencyProperty.Register("EstiloLeyenda", typeof(Style), typeof(Grafica));










        #endregion

        #endregion

        #region metodos
        /// <summary>
        /// Repeats the quarter-size viewbox calculation from the Loaded handler. It has a
        /// routed-event handler signature so the resize can be rerun from a routed event.
        /// </summary>
        private void br(object sender, RoutedEventArgs e)
        {
            viewBoxLeyendas.Width = this.Width * 0.25;
            viewBoxLeyendas.Height = this.Height * 0.25;
        }
        #endregion

    }


    /// <summary>
    /// Maps any non-null value to Visible and null to Collapsed; for example, a bound string ""
    /// still shows, because only null collapses.
    /// </summary>
    public class ObjectToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Returns null, so the converter only supports source-to-target conversion.
        /// </summary>
        public object ConvertBack(object value,
            Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The inverse of ObjectToVisibilityConverter: null shows the element and any non-null value
    /// collapses it.
    /// </summary>
    public class ObjectToNoVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value,
            Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// The value is unboxed as bool, so a bound value of any other non-null type throws
    /// InvalidCastException.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {


        public object Convert(object o, Type type,
      object parameter, CultureInfo culture)
        {
            // Null is treated like false and collapses the element.
            if (o == null)
            {
                return Visibility.Collapsed;
            }
            var b = (bool)o;
            if (b)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }

        }

        public object ConvertBack(object o, Type type,
          object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Inverts a bool: true collapses and false shows.
    /// </summary>
    public class BoolToNoVisibilityConverter : IValueConverter
    {


        public object Convert(object o, Type type,
      object parameter, CultureInfo culture)
        {
            // Null collapses here as well, the same as true, so only an explicit false yields
            // Visible.
            if (o == null)
            {
                return Visibility.Collapsed;
            }
            var b = (bool)o;
            if (b)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object o, Type type,
      object parameter, CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// Shows the element only for strictly positive counts; zero, negatives and null collapse it.
    /// </summary>
    public class IntToVisibilityConverter : IValueConverter
    {

        public object Convert(object o, Type type,
      object parameter, CultureInfo culture)
        {
            var i = 0;
            if (o == null)
            {
                return Visibility.Collapsed;
            }
            // The cast unboxes to int exactly, so a bound long or double throws
            // InvalidCastException. For example, 3 gives true and Visible, while 0 gives false and
            // Collapsed.
            var b = (int)o > i ? true : false; ;
            if (b)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns null, so the converter has no conversion back to an int.
        /// </summary>
        public object ConvertBack(object o, Type type,
          object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
