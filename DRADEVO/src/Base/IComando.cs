/*
 * Command item shown with a title, an image and a colour. It raises property change notifications.
 * Selection, selection group, colour, margin and position can be set, and the other members are
 * read-only.
 */
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRADEVO.Base
{
    public interface IComando : INotifyPropertyChanged
    {
        int Id { get; }
        string Titulo { get; }
        BitmapImage Imagen { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsSelected { get; set; }
        bool AlineacionDerecha { get; }
        int SelectionGroup { get; set; }
        bool CanSelectItem { get; set; }
        Brush Color { get; set; }
        double Margin { get; set; }
        int Position { get; set; }
    }
}
