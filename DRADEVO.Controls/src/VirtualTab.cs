/*
 * Button that carries a bindable Caption and IsSelected plus a plain Id. It has no behavior of its
 * own, so a style or template must display these values.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    public class VirtualTab : Button
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(VirtualTab));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(VirtualTab));

        /// <summary>
        /// Plain CLR property, so it cannot be a binding target.
        /// </summary>
        public short Id { get; set; }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }
}
