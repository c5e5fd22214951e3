/*
 * Shows a caption that acts as a button and reports presses through its Click event. The Caption
 * dependency property copies each new value into tbCaption. The IsReadOnly dependency property
 * restyles btLookUp and the cursors. A mouse-up on the control and a click on btLookUp both go
 * through SendClick, and only while IsReadOnly is false.
 */
namespace DRADEVO.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class LookUp : UserControl
    {
        private const double OPACITY_ENABLED = 1.0;
        private const double OPACITY_DISABLED = 0.17;

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(LookUp), new PropertyMetadata(string.Empty, new PropertyChangedCallback(Caption_changed)));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(LookUp), new PropertyMetadata(false, new PropertyChangedCallback(IsReadOnly_changed)));

        public LookUp()
        {
            InitializeComponent();
        }

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Texto que se mostrará dentro del control.
        /// </summary>
        public string Caption
        {
            get
            {
                return (string)GetValue(CaptionProperty);
            }
            set
            {
                SetValue(CaptionProperty, value);
            }
        }

        private static void Caption_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LookUp lookUp = (LookUp)d;

            string caption = e.NewValue as string;
            // A null value, such as after clearing the binding, is shown as an empty caption
            // rather than null text.
            lookUp.tbCaption.Text = caption == null ? "" : caption;
        }

        /// <summary>
        /// La propiedad que determina si el lookup es readonly, es decir, si al 
        /// pulsarlo no ocurre nada.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        private static void IsReadOnly_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LookUp lookUp = (LookUp)d;
            bool isReadOnly = (bool)e.NewValue;

            // Read-only dims the button to 0.17 opacity, disables it, and shows an arrow instead
            // of a hand over both the caption panel and the button.
            lookUp.btLookUp.Opacity = isReadOnly ? OPACITY_DISABLED : OPACITY_ENABLED;
            lookUp.btLookUp.IsEnabled = !isReadOnly;
            lookUp.PanelCaption.Cursor = isReadOnly ? Cursors.Arrow : Cursors.Hand;
            lookUp.btLookUp.Cursor = isReadOnly ? Cursors.Arrow : Cursors.Hand;
        }

        private void LookUp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // This check is needed because a mouse-up on the control still arrives when the button
            // is disabled.
            if (!IsReadOnly)
                SendClick();
        }

        private void btLookUp_Click(object sender, RoutedEventArgs e)
        {
            if (!IsReadOnly)
                SendClick();
        }

        #endregion

        #region PUBLIC EVENTS
        public event EventHandler<EventArgs> Click;

        /// <summary>
        /// Notifica al cliente de que se ha pulsado el lookup.
        /// </summary>
        private void SendClick()
        {
            // Click is null when nothing has subscribed, so the event is raised only when a
            // handler exists, with a new EventArgs each time.
            if (Click != null)
                Click(this, new EventArgs());
        }
        #endregion
    }
}
