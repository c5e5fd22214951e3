using System.Windows;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Dirección del texto de los controles (de derecha a izquierda para árabe y persa). Se fija en la
    /// ventana principal, y de ella la heredan las vistas que se muestran en ella.
    /// </summary>
    public static class ControlsCulture
    {
        public static FlowDirection FlowDirection
        {
            get
            {
                Window window = Application.Current != null ? Application.Current.MainWindow : null;
                return window != null ? window.FlowDirection : FlowDirection.LeftToRight;
            }
            set
            {
                Window window = Application.Current != null ? Application.Current.MainWindow : null;
                if (window != null)
                    window.FlowDirection = value;
            }
        }
    }
}
