/*
 * An overlay control shown while the terminal is under remote control. It sets its localized
 * texts, runs a spinner storyboard while loaded, can switch to an error view, and raises OnClose
 * when the OK button is pressed. Closing the overlay is left to whoever handles that event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Recursos;

namespace DRADEVO.Base
{
    /// <summary>
    /// Control de usuario con el que se debe cubrir la terminal cuando se está realizando
    /// en control remoto.
    /// </summary>
    public partial class ViewControlRemoto : UserControl
    {
        public event EventHandler OnClose;

        public ViewControlRemoto()
        {
            InitializeComponent();
            tbControlRemoto.Text = Strings.Get("sTerminalEnControlRemoto");
            tbEsperePorFavor.Text = Strings.Get("sEsperePorFavor");
            botOk.Content = Strings.Get("sAceptar");
            Loaded += new RoutedEventHandler(ViewControlRemoto_Loaded);
            Unloaded += new RoutedEventHandler(ViewControlRemoto_Unloaded);
            botOk.Click += new RoutedEventHandler(botOk_Click);
        }

        void ViewControlRemoto_Loaded(object sender, RoutedEventArgs e)
        {
            StartSpinner();
        }

        void ViewControlRemoto_Unloaded(object sender, RoutedEventArgs e)
        {
            StopSpinner();
        }

        private void StartSpinner()
        {
            // The storyboard is taken by key from the spinner's own resources, so the XAML must
            // define spinStoryboard there.
            Storyboard sb = (Storyboard)spinner.Resources["spinStoryboard"];
            sb.Begin();
            spinner.Visibility = Visibility.Visible;
        }

        private void StopSpinner()
        {
            Storyboard sb = (Storyboard)spinner.Resources["spinStoryboard"];
            sb.Stop();
            // Hidden, not Collapsed, so the spinner keeps its layout space.
            spinner.Visibility = Visibility.Hidden;
        }

        public void ShowErrorMessage(string message)
        {
            // Stops the spinner and replaces the waiting text with an error title before the panel
            // is shown. Nothing in this class hides the panel again.
            StopSpinner();
            tbEsperePorFavor.Text = Strings.Get("sError");
            tbError.Text = message;
            PanelError.Visibility = Visibility.Visible;
        }

        void botOk_Click(object sender, RoutedEventArgs e)
        {
            if (OnClose != null)
            {
                OnClose(this, new EventArgs());
            }
        }
    }
}
