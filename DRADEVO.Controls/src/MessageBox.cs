using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Cuadro de mensajes a pantalla completa que pone ViewManager sobre el resto de controles: un
    /// título, la lista de mensajes y los botones Aceptar y (opcional) Cancelar. Al pulsar uno se
    /// avisa con OnClosed, con el identificador que devolvió Show.
    /// </summary>
    public class MessageBox : UserControl, IMessageBox
    {
        private readonly TextBlock tbTitulo = new TextBlock { FontSize = 24, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0, 0, 0, 15) };
        private readonly StackPanel panelMensajes = new StackPanel();
        private readonly Button btAceptar = new Button { MinWidth = 150, Height = 60, Margin = new Thickness(10, 0, 0, 0) };
        private readonly Button btCancelar = new Button { MinWidth = 150, Height = 60, Margin = new Thickness(10, 0, 0, 0) };
        private readonly Border borde = new Border { CornerRadius = new CornerRadius(8), Padding = new Thickness(25), Width = 600, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private Guid idMessageBox;

        public MessageBox()
        {
            Width = 1024;
            Height = 768;

            StackPanel botones = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 20, 0, 0) };
            botones.Children.Add(btAceptar);
            botones.Children.Add(btCancelar);

            StackPanel contenido = new StackPanel();
            contenido.Children.Add(tbTitulo);
            contenido.Children.Add(panelMensajes);
            contenido.Children.Add(botones);
            borde.Child = contenido;

            Content = new Grid { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)), Children = { borde } };

            btAceptar.Click += (sender, e) => SendOnClosed(false);
            btCancelar.Click += (sender, e) => SendOnClosed(true);
        }

        public event EventHandler<MessageBoxClosedEventArgs> OnClosed;

        public Guid Show(MessageType messageType, string titulo, List<String> mensajes, string captionAceptar, MessageBoxColorButton colorAceptar, string captionCancelar, MessageBoxColorButton colorCancelar, bool isBotonCancelarVisible)
        {
            idMessageBox = Guid.NewGuid();

            switch (messageType)
            {
                case MessageType.Alerta:
                    borde.Background = new SolidColorBrush(Color.FromRgb(0x8B, 0x1A, 0x1A));
                    break;
                case MessageType.Aviso:
                    borde.Background = new SolidColorBrush(Color.FromRgb(0x9A, 0x6A, 0x00));
                    break;
                default:
                    borde.Background = new SolidColorBrush(Color.FromRgb(0x30, 0x30, 0x30));
                    break;
            }

            tbTitulo.Text = titulo;
            panelMensajes.Children.Clear();
            if (mensajes != null)
            {
                foreach (string mensaje in mensajes)
                {
                    panelMensajes.Children.Add(new TextBlock { Text = mensaje, FontSize = 18, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 6) });
                }
            }

            btAceptar.Content = captionAceptar;
            btAceptar.Background = GetBrush(colorAceptar);
            btCancelar.Content = captionCancelar;
            btCancelar.Background = GetBrush(colorCancelar);
            btCancelar.Visibility = isBotonCancelarVisible ? Visibility.Visible : Visibility.Collapsed;

            Visibility = Visibility.Visible;
            return idMessageBox;
        }

        private static Brush GetBrush(MessageBoxColorButton color)
        {
            switch (color)
            {
                case MessageBoxColorButton.Green:
                    return Brushes.ForestGreen;
                case MessageBoxColorButton.Red:
                    return Brushes.Firebrick;
                case MessageBoxColorButton.Blue:
                    return Brushes.RoyalBlue;
                case MessageBoxColorButton.Yellow:
                    return Brushes.Goldenrod;
                case MessageBoxColorButton.Grey:
                    return Brushes.Gray;
                default:
                    return Brushes.Transparent;
            }
        }

        private void SendOnClosed(bool isCancelled)
        {
            Visibility = Visibility.Collapsed;
            if (OnClosed != null)
                OnClosed(this, new MessageBoxClosedEventArgs(idMessageBox, isCancelled));
        }
    }
}
