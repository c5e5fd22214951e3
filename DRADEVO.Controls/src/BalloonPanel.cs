using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Globo emergente que muestra su contenido sobre la pantalla, con la flecha en PosicionFlecha
    /// apuntando al control que lo abrió. Show lo muestra; Hide lo oculta y avisa con OnPanelClosed.
    /// </summary>
    public class BalloonPanel : ContentControl
    {
        public static readonly DependencyProperty PosicionFlechaProperty =
            DependencyProperty.Register("PosicionFlecha", typeof(PosicionFlecha), typeof(BalloonPanel),
            new PropertyMetadata(PosicionFlecha.IzdaCentro));

        public PosicionFlecha PosicionFlecha
        {
            get { return (PosicionFlecha)GetValue(PosicionFlechaProperty); }
            set { SetValue(PosicionFlechaProperty, value); }
        }

        public event EventHandler OnPanelClosed;

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Solo avisa del cierre si estaba visible, así un manejador que vuelva a llamar a Hide no
        /// recibe el aviso dos veces.
        /// </summary>
        public void Hide()
        {
            bool wasVisible = Visibility == Visibility.Visible;
            Visibility = Visibility.Collapsed;
            if (wasVisible && OnPanelClosed != null)
                OnPanelClosed(this, EventArgs.Empty);
        }
    }
}
