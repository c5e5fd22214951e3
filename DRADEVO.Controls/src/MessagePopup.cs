using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Aviso breve centrado en la pantalla que se oculta solo pasados los segundos indicados.
    /// </summary>
    public class MessagePopup : ContentControl, IMessagePopup
    {
        private readonly TextBlock tbMensaje;
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public MessagePopup()
        {
            tbMensaje = new TextBlock { Foreground = Brushes.White, FontSize = 20, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center };
            Content = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xE0, 0x40, 0x40, 0x40)),
                CornerRadius = new CornerRadius(6),
                Padding = new Thickness(20),
                Width = 500,
                Child = tbMensaje
            };
            Canvas.SetLeft(this, 262);
            Canvas.SetTop(this, 330);
            IsHitTestVisible = false;
            Visibility = Visibility.Collapsed;
            timer.Tick += (sender, e) => Hide();
        }

        public void Show(string text, int segundosEspera)
        {
            timer.Stop();
            tbMensaje.Text = text;
            Panel.SetZIndex(this, int.MaxValue);
            Visibility = Visibility.Visible;
            timer.Interval = TimeSpan.FromSeconds(Math.Max(segundosEspera, 1));
            timer.Start();
        }

        /// <summary>
        /// The popup shows only text, so the type keeps the usual 3 seconds.
        /// </summary>
        public void Show(string text, MessagePopupType tipo)
        {
            Show(text, 3);
        }

        public void Show(string text, TimeSpanMessagePopup tiempo)
        {
            Show(text, (int)tiempo);
        }

        public void Hide()
        {
            timer.Stop();
            Visibility = Visibility.Collapsed;
        }
    }
}
