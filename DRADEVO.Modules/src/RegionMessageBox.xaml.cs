/*
 * Shows a message and a secondary line with an accept button, and tells its owner when the button
 * is pressed. The owner fills the texts through Initialize, shows or hides the control by setting
 * IsRegionVisible, and listens to OnClosed. The control never hides itself on click, so closing it
 * is left to the handler.
 */
using System.Windows.Controls;
using System;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    public partial class RegionMessageBox : UserControl, DRADEVO.Base.IRegionMessageBox
    {
        public RegionMessageBox()
        {
            InitializeComponent();
            btAceptar.Content = Strings.Get("sAceptar");
            btAceptar.Click += btAceptar_Click;
        }

        public void Initialize(string message, string subMessage)
        {
            tbMessage.Text = message;
            tbSubMessage.Text = subMessage;
        }

        bool isRegionVisible;
        public bool IsRegionVisible
        {
            get
            {
                return isRegionVisible;
            }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                    {
                        this.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // Hidden, unlike Collapsed, keeps the control's layout space reserved
                        // while it is not shown.
                        this.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }

        private void btAceptar_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SendClosed();
        }

        #region Eventos

        public event EventHandler OnClosed;
        private void SendClosed()
        {
            // Raised only when a handler is attached; with none, pressing the button has no
            // visible effect.
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #endregion

    }
}
