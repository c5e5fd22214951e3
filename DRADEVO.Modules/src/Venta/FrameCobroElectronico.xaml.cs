using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
	/// <summary>
	/// Interaction logic for FrameCobroElectronico.xaml
	/// </summary>
	public partial class FrameCobroElectronico : UserControl
	{
		public FrameCobroElectronico()
		{
			InitializeComponent();

			BarraTitulo.Titulo = Strings.Get("sCobroElectronico");
			tbNumeroTarjeta.Text = Strings.Get("sNumeroTarjeta");

			tbFechaCaducidad.Text = Strings.Get("sFechaCaducidad_MesAnyo");
	
			// Eventos
			BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

			PreviewTextInput += new TextCompositionEventHandler(FrameCobroElectronico_PreviewTextInput);
			IsVisibleChanged += new DependencyPropertyChangedEventHandler(FrameCobroElectronico_IsVisibleChanged);
		}        
        
        /// <summary>
        /// While the frame is visible, the global keyboard control is switched off so that
        /// keystrokes reach the card fields. It is switched back on when the frame hides.
        /// </summary>
        private void FrameCobroElectronico_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((Boolean)e.NewValue)
			{
				SetFocus(ENumeroTarjeta);

				// Desactivar el control de teclado
				Container.Instance.Get<IControlTeclado>().IsActive = false;
				// Each time the frame opens, the card data is replaced with a new CreditCardInfo
				// so no earlier card carries over.
				Controller.ModelVenta.ModelEntradaNumeroTarjeta.CardInfo = new CreditCardInfo();
			}
			else
			{
				// Reactivar el control de teclado. De esta manera dejará de recibir las teclas pulsadas.
				Container.Instance.Get<IControlTeclado>().IsActive = true;
			}			
		}

		public IControllerVenta Controller
		{
			get { return DataContext as IControllerVenta; }
		}

        /// <summary>
        /// Evento de escritura en las entradas de texto del frame.
        /// </summary>
        private void FrameCobroElectronico_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The cast gives null when the input did not come from a LabeledTextBox; the
            // text box content is then passed as null.
            LabeledTextBox etext = e.OriginalSource as LabeledTextBox;            
            Controller.ModelVenta.ModelEntradaNumeroTarjeta.ControlLecturaTarjetaCredito(e.OriginalSource, e.Text, etext != null ? etext.Text : null);
            // All typed text is routed through the card reader model, which decides what reaches
            // the fields.
            e.Handled = true; //Evitar que el LabeledTextBox siga procesando el evento
        }        

		private void BotonEjecutarTransaccionClick(object sender, RoutedEventArgs e)
		{
			Controller.SendTransaction();
		}		

		private void SetFocus(IInputElement inputElement)
		{
			// Focus is deferred to SystemIdle so it is set after layout makes the field visible
			// and focusable.
			Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
				new ThreadStart(
					delegate
					{
						Keyboard.Focus(inputElement);
					}
				)
			);
		}
		
		private void BarraTitulo_OnClose(object sender, EventArgs e)
		{			
			Controller.ShowFrameTotal();
		}

	}
}
