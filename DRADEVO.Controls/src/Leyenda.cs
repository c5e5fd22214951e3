/*
 * Holds a chart legend's title, subtitle, size and the Serie it describes, and raises
 * PropertyChanged with the property's name whenever a setter runs, so bound views refresh. Setters
 * notify even when the new value equals the old one. The constructor writes the backing fields
 * directly, so building a Leyenda raises no events.
 */
namespace DRADEVO.Controls {
  /* Clase: Leyenda
   * Proposito: información de la leyenda gráfica
   */
  using System.ComponentModel;
  using System.Runtime.CompilerServices;

  public class Leyenda : INotifyPropertyChanged {
    string FTitulo;
    string FSubTitulo;
    Serie FSerie;
    double FWidth;
    double FHeight;

    public double Width { get { return FWidth; } set { FWidth = value; SendPropertyChanged("Width"); } }
    public double Height { get { return FHeight; } set { FHeight = value; SendPropertyChanged("Height"); } }

    public Leyenda(Serie serie, string titulo, string subtitulo, double width, double height) {
      FSerie = serie;
      FTitulo = titulo;
      FSubTitulo = subtitulo;
      FWidth = width;
      FHeight = height;
    }

    public string Titulo { get { return FTitulo; } set { FTitulo = value; SendPropertyChanged("Titulo"); } }
    public string SubTitulo { get { return FSubTitulo; } set { FSubTitulo = value; SendPropertyChanged("SubTitulo"); } }
    public Serie Serie { get { return FSerie; } set { FSerie = value; SendPropertyChanged("Serie"); } }

    #region INotifyPropertyChanged implementation

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The event is raised only when there are subscribers; with none, the call does nothing.
    /// </summary>
    void OnPropertyChanged(string property) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(property));
      }
    }

    /// <summary>
    /// Public, so outside code can raise a change notification for any property name without
    /// assigning a value.
    /// </summary>
    public void SendPropertyChanged(string property) {
      OnPropertyChanged(property);
    }

    #endregion
  }
}
