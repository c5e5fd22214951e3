/*
 * Shows a description text and one of two background rectangles, whose choice follows whether the
 * control sits in the top position. Setting Description hides the text block when the value is
 * empty and raises OnDescriptionChanged so listeners can react to the new text.
 */
using DRADEVO.Base;
using System;
using System.Linq;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    public partial class DescriptionDisplay : UserControl, IDescriptionDisplay
    {
        public DescriptionDisplay()
        {
            InitializeComponent();
            // Applies the initial top-position layout, showing the upper rectangle, because the
            // property setter only refreshes when the value changes.
            RefreshVisibilityRectangulosFondo();
        }

        /// <summary>
        /// Stays null until the first assignment, after which null values are stored as empty
        /// strings.
        /// </summary>
        private string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                try
                {
                    if (description != value)
                    {
                        // Values containing a question mark are ignored entirely: neither the text
                        // nor the event changes.
                        if (value == null || !value.Contains("?"))
                        {
                            // Because null is stored as empty, assigning null after an empty value
                            // still passes the inequality check and raises the event again.
                            description = value == null ? "" : value;
                            tbDescription.Text = value == null ? "" : value;
                            tbDescription.Visibility = string.IsNullOrEmpty(description) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                            SendOnDescriptionChanged();
                        }

                    }
                }
                catch { }
            }
        }

      
        private bool isInTopPosition = true;
        public bool IsInTopPosition
        {
            get { return isInTopPosition; }
            set 
            {
                if (isInTopPosition != value)
                {
                    isInTopPosition = value;
                    RefreshVisibilityRectangulosFondo();
                }                 
            }
        }

        /// <summary>
        /// Exactly one of the two rectangles is visible at a time: the upper one in top position,
        /// the lower one otherwise.
        /// </summary>
        private void RefreshVisibilityRectangulosFondo()
        {
            rectFondoArriba.Visibility = isInTopPosition ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            rectFondoAbajo.Visibility = isInTopPosition ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        public event EventHandler OnDescriptionChanged;
        private void SendOnDescriptionChanged()
        {
            if (OnDescriptionChanged != null)
            {
                OnDescriptionChanged(this, new EventArgs());
            }
        }
    }
}
