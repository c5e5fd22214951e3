/*
 * Lets the user pick, for each medio de pago in a list, which cobro electrónico device it uses,
 * through a balloon popup placed beside the selected row. Initialize must run first: it creates
 * the ModelMediosPagoCobroElectronico that becomes the DataContext, and the Model property casts
 * DataContext back to that type. A device choice is written straight onto the selected MedioPago,
 * either as a device name or as null. Closing from the title bar saves the model's changes, clears
 * the DataContext and raises OnClosed, so the next Initialize starts from a fresh model.
 */
namespace DRADEVO.Modules.Configuracion
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DRADEVO.Controls;
    using DRADEVO.Model;
    using Recursos;

    /// <summary>
    /// Region que permite asignar a cada medio de pago su dispositivo de cobro electrónico.
    /// </summary>
    public partial class RegionCobroElectronico : UserControl, IRegionCobroElectronico
    {
        /// <summary>
        /// Wires the title bar's close to the save-and-close path and fills the labels from the
        /// Strings resources.
        /// </summary>
        public RegionCobroElectronico()
        {
            InitializeComponent();
            this.BarraTitulo.Titulo = Strings.Get("sCobroElectronico");
            this.BarraTitulo.OnClose += this.BarraTitulo_OnClose;

            this.TbTipoTransacciones.Text = Strings.Get("sTipoTransaccion");
            this.TbMedioPago.Text = Strings.Get("sMedioPago");
            this.TbDispositivoPagoElectronico.Text = Strings.Get("sDispositivoCobroElectronico");

            this.TBTituloPopupDispositivos.Text = Strings.Get("sDispositivoCobroElectronico");
            this.OpcionDispositivoNone.Content = Strings.Get("sNinguna");
            this.TBTituloPopupTipoCobro.Text = Strings.Get("sTipoTransaccion");
        }

        public ModelMediosPagoCobroElectronico Model
        {
            // Null before Initialize and after closing, because both leave the DataContext unset
            // or null.
            get { return (ModelMediosPagoCobroElectronico)this.DataContext; }
        }

        public void Initialize()
        {
            // Builds a new model on every call, so state from an earlier opening is not reused.
            this.DataContext = new ModelMediosPagoCobroElectronico();
        }

        public void Dispose()
        {
        }

        private void CampoDispositivoPagoElectronico_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Places the popup from the currently selected row before showing it, so a row must be
            // selected.
            SituarBalloon(this.PopupSeleccionDispositivo);
            this.PopupSeleccionDispositivo.Visibility = Visibility.Visible;
        }

        private void ListBoxDispositivos_ItemSelected(object sender, DRADEVO.Base.ItemSelectedEventArgs e)
        {
            // Assumes a row is selected; with no selection the cast yields null and the assignment
            // below fails.
            var medio = (DRADEVO.Entities.MedioPago)this.ListBoxPagoElectronico.SelectedItem;
            // Only the device's Name is stored on the medio de pago, not the device object itself.
            medio.DispositivoCobroElectronico = (e.Value as DRADEVO.Base.ITef).Name;
            this.PopupSeleccionDispositivo.Visibility = Visibility.Hidden;
        }

        private void OpcionDispositivoNone_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var medio = (DRADEVO.Entities.MedioPago)this.ListBoxPagoElectronico.SelectedItem;
            // Null marks the medio de pago as having no device, which is what the Ninguna option
            // stands for.
            medio.DispositivoCobroElectronico = null;
            this.PopupSeleccionDispositivo.Visibility = Visibility.Hidden;
        }

        private void CampoTipoTransaccion_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnScrollArribaClick(object sender, RoutedEventArgs e)
        {
            this.ListBoxPagoElectronico.ScrollArriba();
        }

        private void OnScrollAbajoClick(object sender, RoutedEventArgs e)
        {
            this.ListBoxPagoElectronico.ScrollAbajo();
        }

        private void SituarBalloon(BalloonPanel balloon)
        { 
            // Vertical position of the selected row within the list, used as the anchor for the
            // balloon.
            double posicionListBoxItem = this.ListBoxPagoElectronico.GetItemPosition(this.ListBoxPagoElectronico.SelectedItem, true);
            double posicionBalloon = posicionListBoxItem + 100;

            // Example: a row at 300 gives 400, which is under 520, so the balloon sits at 400 with
            // a left-centre arrow; a row at 450 gives 550, so the balloon is pinned at 400 with
            // its arrow at the bottom.
            if (posicionBalloon < 520)
            {
                balloon.PosicionFlecha = PosicionFlecha.IzdaCentro;
                Canvas.SetTop(balloon, posicionBalloon);
            }
            else
            {
                balloon.PosicionFlecha = PosicionFlecha.Abajo;
                Canvas.SetTop(balloon, 400);
            }
        }

        private bool IsPosicionFlechaDecha(BalloonPanel balloon)
        {
            // True only for the three right-hand arrow positions; every other arrow position
            // returns false.
            switch (balloon.PosicionFlecha)
            {
                case PosicionFlecha.ArribaDcha:
                case PosicionFlecha.AbajoDcha:
                case PosicionFlecha.DchaCentro:
                    return true;
                default:
                    return false;
            }
        }

        #region Events

        public event EventHandler<EventArgs> OnClosed;

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Saved before SendOnClosed, because SendOnClosed nulls the DataContext and Model
            // would then be null.
            this.Model.GuardarCambios();
            this.SendOnClosed();
        }

        private void SendOnClosed()
        {
            // Releases the model so that a later Initialize binds a new one.
            this.DataContext = null;
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        #endregion
    }
}
