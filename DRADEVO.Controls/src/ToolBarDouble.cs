using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Componente visual que representa una barra de herramientas.
    /// </summary>
    public class ToolBarDouble : UserControl, IToolBarDouble, INotifyPropertyChanged
    {

        /// <summary>
        /// Dependency Propierty
        /// </summary>
         public static readonly DependencyProperty ComandosProperty =
             DependencyProperty.Register("Comandos", typeof(ListaComandos), typeof(ToolBarDouble),
                                         new PropertyMetadata(Comandos_changed));
         /// <summary>
         /// Comandos visibles alineados al lateral derecho
         /// </summary>
         public ListaComandos ComandosDerecha { get; private set; }

         /// <summary>
         /// Comandos visibles alineados al lateral izquierdo
         /// </summary>
         public ListaComandos ComandosIzquierda { get; private set; }

         /// <summary>
         /// Comandos
         /// </summary>
         public ListaComandos Comandos
         {
             get { return (ListaComandos)GetValue(ComandosProperty); }
             set { SetValue(ComandosProperty, value); }
         }

         /// <summary>
         /// Cuando se cambia la propiedad de los comandos.
         /// </summary>
         private static void Comandos_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
         {
             // Both lists are replaced with new instances on every change, so bound views see the
             // new split only through the notifications below.
             ToolBarDouble control = (ToolBarDouble)d;
             control.ComandosDerecha = new ListaComandos();
             control.ComandosIzquierda = new ListaComandos();
             // Only assigning a new Comandos value re-splits. Editing the assigned collection in
             // place does not reach this callback.
             ListaComandos comandos = e.NewValue as ListaComandos;
             if (comandos != null)
             {
                 foreach (Comando item in comandos)
                 {
                     // Each command goes to exactly one side according to AlineacionDerecha,
                     // keeping the source order. A null value leaves both sides empty.
                     if (item.AlineacionDerecha)
                         control.ComandosDerecha.Add(item);
                     else
                         control.ComandosIzquierda.Add(item);
                 }
             }
             // Both notifications are sent only after both lists are filled, and OnComandosChanged
             // follows them.
             control.SendPropertyChanged("ComandosDerecha");
             control.SendPropertyChanged("ComandosIzquierda");
             control.SendOnComandosChanged();
         }

        /// <summary>
        /// Evento de cliente
        /// </summary>
        public event ComandoSelectedEventHandler ComandoSelected;

        /// <summary>
        /// Envia evento cuando se selecciona un comando.
        /// </summary>
        /// <param name="comando">Comandoq ue se ha seleccionado.</param>
        protected void SendComandoSelected(IComando comando)
        {
            // Only derived classes can raise this, since the method is protected.
            if (ComandoSelected != null)
                ComandoSelected(this, new ComandoSelectedEventArgs(comando));
        }

        /// <summary>
        /// Evento de cliente.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Envia evento de cambio de property.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Evento de cliente
        /// </summary>
        protected event EventHandler<EventArgs> OnComandosChanged;

        /// <summary>
        /// Envia evento de cambio de comandos
        /// </summary>
        private void SendOnComandosChanged()
        {
            // OnComandosChanged is protected, so only derived classes can subscribe. It fires
            // after the PropertyChanged notifications for both sides.
            if (OnComandosChanged != null)
                OnComandosChanged(this, new EventArgs());
        }
    }
}
