using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Componente visual que representa la posición un de digito de un codigo de barras.
    /// </summary>
    public class BarCodeItem : ContentControl
    {

        /// <summary>
        /// Dependence Propierty
        /// </summary>
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.Register("LabelPosition",typeof(string),typeof(BarCodeItem));

        /// <summary>
        /// Dependence Propierty
        /// </summary>
        public static readonly DependencyProperty LabelValueProperty =
         DependencyProperty.Register("LabelValue", typeof(string), typeof(BarCodeItem));

        /// <summary>
        /// Dependence Propierty
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(BarCodeItem));

        /// <summary>
        /// Inicializa instancia de la clase
        /// </summary>
        static BarCodeItem()
        {
            
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
               typeof(BarCodeItem), new FrameworkPropertyMetadata(typeof(BarCodeItem)));

        }

        /// <summary>
        /// Inicializa instancia de la clase
        /// </summary>
        public BarCodeItem()
        {
            // Preview mouse-up tunnels, so it runs before any element inside the template can
            // handle the bubbling MouseUp and stop it.
            this.PreviewMouseUp += new MouseButtonEventHandler(BarCodeItem_PreviewMouseUp);
        }

        /// <summary>
        /// Cuando se suelta el mouse sobre este control, envia evento <see cref="Click"/>
        /// </summary>
        private void BarCodeItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
             // Click fires for any mouse button. Only the release is observed, so a press that
             // began outside the item also counts.
             if(Click != null)
                Click(this,new EventArgs());
        }

        /// <summary>
        /// Posicion del codigo de barras que asume este item.
        /// </summary>
        public short Position { get; set; }

        /// <summary>
        /// Posicion que se muestra en la etiqueta.
        /// </summary>
        public string LabelPosition
        {
            // The wrappers only call GetValue and SetValue. Bindings and styles set the value
            // without passing through them.
            get { return (string)GetValue(LabelPositionProperty); }
            set { SetValue(LabelPositionProperty, value); }
        }

        /// <summary>
        /// Caracter que se muestra en la etiqueta
        /// </summary>
        public string LabelValue
        {
            get { return (string)GetValue(LabelValueProperty); }
            set { SetValue(LabelValueProperty, value); }
        }

        /// <summary>
        /// Indica si el campo esta seleccionado.
        /// </summary>
        public bool IsSelected
        {
            // IsSelected is registered without metadata, so it defaults to false. It is set only
            // by the owning designer.
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Evento de cliente.
        /// </summary>
        public event EventHandler Click;
    }
}
