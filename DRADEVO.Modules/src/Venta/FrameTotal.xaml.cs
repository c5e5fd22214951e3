/*
 * Total and payment screen of a sale, driven by the IControllerVenta taken from the DataContext.
 * Choosing a payment method changes the current collection's method and may start an electronic
 * payment. Choosing pieces sets the collection amount and also calls ImporteChanged once the
 * selection is finished. Both finish buttons write the training flag on the document before
 * finalizing and return to the main view only on success. Subtotal and close both delete virtual
 * payment methods before leaving.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Lógica de interacción para FrameTotal.xaml
    /// </summary>
    public partial class FrameTotal : UserControl
    {
        public FrameTotal()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(this.BarraTitulo_OnClose);
            
            this.RegionSeleccionMedioPago.OnMedioPagoSeleccionado += new ItemSelectedEventHandler(RegionSeleccionMedioPago_OnMedioPagoSeleccionado);

            ListBoxMediosPagoDocumento.Teclado = Teclado;
           
            btSubTotal.Click +=new RoutedEventHandler(btSubTotal_Click);
            BotFinalizar.Click +=new RoutedEventHandler(BotFinalizar_Click);
            BotFinalizarTraining.Click += new RoutedEventHandler(BotFinalizarTraining_Click);
            RegionSeleccionPiezas.OnPiezaSeleccionada += new EventHandler<PiezaSeleccionadaEventArgs>(RegionSeleccionPiezas_OnPiezaSeleccionada);

            Loaded += new RoutedEventHandler(FrameTotal_Loaded);

            BarraTitulo.Titulo = Strings.Get("sTotal");
            btSubTotal.Content = Strings.Get("sSubTotal");
            BotFinalizar.Content = Strings.Get("sFinalizar").ToUpper();
            tbTotales.Text = Strings.Get("sTotales");

            BotFinalizarTraining.Content = "Total Training";
        }

        void FrameTotal_Loaded(object sender, RoutedEventArgs e)
        {
            // Visibility is decided on Loaded rather than in the constructor, so UseTrainingMode
            // is re-read each time the control loads.
            BotFinalizarTraining.Visibility = HelperConfigManager.UseTrainingMode
                       ? Visibility.Visible : Visibility.Collapsed; ;
        }

        public IControllerVenta Controller
        {
            // This is null when the DataContext is missing or is not an IControllerVenta; handlers
            // other than SetModoTrainingDocumento require it to be set.
            get { return DataContext as IControllerVenta; }
        }

        void RegionSeleccionMedioPago_OnMedioPagoSeleccionado(object sender, ItemSelectedEventArgs e)
        {
            MedioPago mp = e.Value as MedioPago;

            // Other payloads are ignored; an electronic payment starts only when CambiarMedioPago
            // returns true and the sale reports the method as electronic.
            if (mp != null)
            {
                // Cambia el medio de pago del cobro actual
                if (Controller.ModelVenta.ModelDocumento.ModelCobro.CambiarMedioPago(mp))
                {
                    // Si el medio de pago requiere un cobro electrónico lo iniciamos.
                    if (Controller.ModelVenta.IsMedioPagoCobroElectronico)
                    {
                        Controller.IniciarCobroElectronico();
                    }
                }
            }
        }

        void RegionSeleccionPiezas_OnPiezaSeleccionada(object sender, PiezaSeleccionadaEventArgs e)
        {
            // Establece el importe del cobro; o lo confirma.
            if (!e.IsFinished)
            {
                Controller.ModelVenta.ModelDocumento.ModelCobro.SetImporteSinConfirmar(e.Importe);
            }
            else
            {
                // Both branches set the amount; only a finished selection also calls
                // ImporteChanged.
                Controller.ModelVenta.ModelDocumento.ModelCobro.SetImporteSinConfirmar(e.Importe);
                Controller.ModelVenta.ModelDocumento.ModelCobro.ImporteChanged();
            }
        }

        void BotFinalizar_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before FinalizarVenta runs; if FinalizarVenta returns false the view
            // stays on this frame.
            SetModoTrainingDocumento(false);

            if (Controller.ModelVenta.Proceso.FinalizarVenta())
            {
                Controller.ShowViewPrincipal();
            }                  
        }

        void BotFinalizarTraining_Click(object sender, RoutedEventArgs e)
        {
            SetModoTrainingDocumento(true);

            if (Controller.ModelVenta.Proceso.FinalizarVenta())
            {
                Controller.ShowViewPrincipal();
            }
        }

        private void SetModoTrainingDocumento(Boolean modoTraining)
        {
            // Each link of the chain is checked, so with no controller, model or document the flag
            // is left unset.
            if (Controller != null && Controller.ModelVenta != null && Controller.ModelVenta.ModelDocumento != null
                && ((IModelDocumento)Controller.ModelVenta.ModelDocumento).Documento != null)
            {
                ((IModelDocumento)Controller.ModelVenta.ModelDocumento).Documento.ModoTraining = modoTraining;       
            }
        }

        void btSubTotal_Click(object sender, RoutedEventArgs e)
        {
            // Elimina los medios de pago virtuales artificiales que se hayan generado para poder lanzar LiquidacionCaja a tiempo.
            Controller.ModelVenta.ModelDocumento.ModelCobro.DeleteMediosPagoVirtuales();

            Controller.ViewEdicionVenta.ShowFrameSubTotal();
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Any exception from the cleanup steps is swallowed, and finally still shows the main
            // view, so closing leaves this frame even when cleanup fails partway.
            try
            {
                 Controller.ModelVenta.ModelDocumento.ModelCobro.DeleteMediosPagoVirtuales();
                 Controller.ModelVenta.DesbloquearCurrentVenta();
                 Controller.ModelVenta.ModelScale.RemoveInfoTotal();
            }
            catch { }
            finally
            {
                Controller.ShowViewPrincipal();
            }
        }

    }
}
