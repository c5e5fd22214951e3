/*
 * Describes one chart series as a WPF element whose settings are dependency properties: data
 * source, template, legend titles, chart type, line brush and a point-label flag. Each instance
 * takes a creation number from a static counter, and CompareTo orders series by that number, so
 * sorted collections keep them in creation order. Only Source has a change callback, which turns
 * the change into a PropertyChanged event named "Source". Changes to the other properties raise no
 * PropertyChanged.
 */
namespace DRADEVO.Controls {
  /* Clase: Serie
   * Proposito: información de la serie gráfica
   */
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  public class Serie : FrameworkElement, INotifyPropertyChanged, System.IComparable<Serie> {
    // GraficoSeries guarda las series en una lista ordenada: van en el orden en que se crean
    private static int contador;
    /// <summary>
    /// The initializer runs once per instance before any constructor body, so the first Serie gets
    /// 0, the next 1, and so on.
    /// </summary>
    private readonly int orden = contador++;

    /// <summary>
    /// Null sorts before any series because the result is then 1. For example, the third series
    /// created (orden 2) compared with the first (orden 0) gives a positive result, so it sorts
    /// after it.
    /// </summary>
    public int CompareTo(Serie other) {
      return other == null ? 1 : orden.CompareTo(other.orden);
    }

    /// <summary>
    /// Registered only on SourceProperty of Serie, so o is a Serie. It runs when the effective
    /// Source value changes, including through bindings.
    /// </summary>
    static void Source_Callback(DependencyObject o, DependencyPropertyChangedEventArgs e) {
      (o as Serie).SendPropertyChanged("Source");
    }

    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(DRADEVO.Base.ISerieSource), typeof(Serie), new PropertyMetadata(new PropertyChangedCallback(Source_Callback)));
    public DRADEVO.Base.ISerieSource Source {
      get { return (DRADEVO.Base.ISerieSource)GetValue(SourceProperty); }
      set { SetValue(SourceProperty, value); }
    }

    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Serie));
    public ControlTemplate Template {
      get { return (ControlTemplate)GetValue(TemplateProperty); }
      set { SetValue(TemplateProperty, value); }
    }

    public static readonly DependencyProperty TituloLeyendaProperty = DependencyProperty.Register("TituloLeyenda", typeof(string), typeof(Serie));
    public string TituloLeyenda {
      get { return (string)GetValue(TituloLeyendaProperty); }
      set { SetValue(TituloLeyendaProperty, value); }
    }

    public static readonly DependencyProperty SubTituloLeyendaProperty = DependencyProperty.Register("SubTituloLeyenda", typeof(string), typeof(Serie));
    public string SubTituloLeyenda {
      get { return (string)GetValue(SubTituloLeyendaProperty); }
      set { SetValue(SubTituloLeyendaProperty, value); }
    }

    /// <summary>
    /// Registered without metadata, so until it is set it holds the enum's default value and has no
    /// change callback.
    /// </summary>
    public static readonly DependencyProperty TipoGraficoProperty = DependencyProperty.Register("TipoGrafico", typeof(DRADEVO.Base.enumTipoGrafico), typeof(Serie));
    public DRADEVO.Base.enumTipoGrafico TipoGrafico {
      get { return (DRADEVO.Base.enumTipoGrafico)GetValue(TipoGraficoProperty); }
      set { SetValue(TipoGraficoProperty, value); }
    }

    public static readonly DependencyProperty ColorLineaProperty = DependencyProperty.Register("ColorLinea", typeof(Brush), typeof(Serie));
    public Brush ColorLinea {
      get { return (Brush)GetValue(ColorLineaProperty); }
      set { SetValue(ColorLineaProperty, value); }
    }

    public static readonly DependencyProperty IsValorPuntoVisibleProperty = DependencyProperty.Register("IsValorPuntoVisible", typeof(bool), typeof(Serie));
    public bool IsValorPuntoVisible {
      get { return (bool)GetValue(IsValorPuntoVisibleProperty); }
      set { SetValue(IsValorPuntoVisibleProperty, value); }
    }

    /// <summary>
    /// Derived from TipoGrafico on every read, with no change event of its own.
    /// </summary>
    public bool IsTipoLinea { get { return TipoGrafico == DRADEVO.Base.enumTipoGrafico.Linea; } }
    #region INotifyPropertyChanged implementation

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Lets code in the same assembly check for subscribers without exposing the delegate.
    /// </summary>
    internal bool IsPropertyChangedNull { get { return this.PropertyChanged == null; } }
    void OnPropertyChanged(string property) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(property));
      }
    }

    /// <summary>
    /// Private, so within this class only the Source callback raises the event.
    /// </summary>
    private void SendPropertyChanged(string property) {
      OnPropertyChanged(property);
    }

    #endregion
  }
}
