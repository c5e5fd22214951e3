/*
 * Shows and hides a wait overlay with a caption, a message and a spinner. Show brings the overlay
 * to the front, makes it visible, sets both texts and starts the spinner. Hide collapses it and
 * stops the spinner. On load the control passes itself to HelperView.SetFocus, and on unload it
 * stops any spinner still running.
 */
namespace DRADEVO.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using DRADEVO.Base;

    public partial class CursorEspera : UserControl, ICursorEspera
    {
        public CursorEspera()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CursorEspera_Loaded);
            this.Unloaded += new RoutedEventHandler(CursorEspera_Unloaded);
        }

        private void CursorEspera_Loaded(object sender, RoutedEventArgs e)
        {
            HelperView.SetFocus(this);
        }

        private void CursorEspera_Unloaded(object sender, RoutedEventArgs e)
        {
            if (spinProgress != null && spinProgress.IsActive)
                spinProgress.IsActive = false;
        }

        public void Show(string caption, string textoCursor)
        {
            // int.MaxValue puts the overlay above every sibling in the same parent panel, so it
            // covers them while visible.
            Panel.SetZIndex(this, int.MaxValue);

            this.Visibility = Visibility.Visible;

            tbCaption.Text = caption;
            tbTextoCursor.Text = textoCursor;
            spinProgress.IsActive = true;
        }

        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
            spinProgress.IsActive = false;
        }
    }
}
