/*
 * Subtotal screen of a sale. It hosts the ticket, a line menu and a numeric input region, and
 * routes their commands to the current document model through the sale controller taken from
 * DataContext. Toolbar and line-menu commands are dispatched by numeric id. Line ids 50, 52 and 53
 * and the total discount open the numeric input, whose value returns tagged with an id (-1 for the
 * total discount) and is applied to the selected lines or to the whole document. The Total buttons
 * set the document's training flag and raise OnTotal, while closing unlocks the sale and returns
 * to the main view.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
    public partial class FrameSubTotal : UserControl
    {
        public event EventHandler OnSeleccionTarifa;
        public event EventHandler OnSeleccionCliente;
        public event EventHandler OnTotal;

        /// <summary>
        /// Command collection bound to the toolbar. It is kept so that single commands, such as id
        /// 21, can be enabled or disabled later.
        /// </summary>
        private ComandosToolBarEdicionVenta comandos;

        public FrameSubTotal()
        {
            this.InitializeComponent();
            this.BarraTitulo.OnClose += this.BarraTitulo_OnClose;

            this.comandos = new ComandosToolBarEdicionVenta();
            this.ToolBarEdicionVenta.ItemsSource = this.comandos;
            this.ToolBarEdicionVenta.ComandoSelected += new Base.ComandoSelectedEventHandler(this.ToolBarEdicionVenta_ComandoSelected);

            this.btTotal.Click += new RoutedEventHandler(btTotal_Click);
            this.btTotalTraining.Click += new RoutedEventHandler(btTotalTraining_Click);

            this.RegionTiquet.OnSelectedChanged += RegionTiquet_OnSelectedChanged;
            this.RegionTiquet.OnPieDocumentoSelected += RegionTiquet_OnPieDocumentoSelected;
            this.RegionMenuLinea.Panel.OnPanelClosed += MenuLineas_OnPanelClosed;
            this.RegionMenuLinea.OnComandoSelected += RegionMenuLinea_OnComandoSelected;

            this.RegionEntradaNumerica.OnClosed += RegionEntradaNumerica_OnClosed;
            this.RegionEntradaNumerica.OnValorSeleccionado += RegionEntradaNumerica_OnValorSeleccionado;
            this.Loaded += FrameSubTotal_Loaded;

            this.BarraTitulo.Titulo = Recursos.Strings.Get("sSubTotal");
            this.tbOpciones.Text = Recursos.Strings.Get("sOpciones");
            this.btTotal.Content = Recursos.Strings.Get("sTotal");
            // This caption is a literal, unlike the resource strings used for the other texts.
            this.btTotalTraining.Content = "Total Training";
        }

        private void FrameSubTotal_Loaded(object sender, RoutedEventArgs e)
        {
            this.RefreshEstadoBotonQuitarCliente();

            // True only when the controller, sale model and sale type all exist and CobrarVenta is
            // set; any null link in that chain gives false.
            bool cobrarSiempre = Controller != null && Controller.ModelVenta != null && Controller.ModelVenta.TipoVenta != null && Controller.ModelVenta.TipoVenta.CobrarVenta;

            // The training total is shown only when training mode is configured and the sale type
            // does not force charging. For example, UseTrainingMode true with CobrarVenta true
            // hides the button.
            btTotalTraining.Visibility = ((Base.HelperConfigManager.UseTrainingMode && !cobrarSiempre) ? Visibility.Visible : Visibility.Collapsed);
        }

        public void InitializeComandos()
        {
            // One permissions object is loaded and shared by the toolbar commands and the line
            // menu.
            Model.ModelPermisosSubTotal permisosSubTotal = new Model.ModelPermisosSubTotal();
            permisosSubTotal.Load();

            this.comandos.Initialize(permisosSubTotal);
            this.RegionMenuLinea.InitializeComandos(permisosSubTotal);

            // Runs again after the commands are set up, so the remove-customer command matches the
            // current document.
            this.RefreshEstadoBotonQuitarCliente();
        }

        private void RefreshEstadoBotonQuitarCliente()
        {
            bool isQuitarClienteEnabled = false;
            if (this.Documento != null)
            {
                // An IdContacto of 0 means no customer. The remove command is enabled only for a
                // nonzero id, and stays disabled when there is no document.
                isQuitarClienteEnabled = (this.Documento.IdContacto != 0);
            }
            this.comandos.SetComandoEnabled(21, isQuitarClienteEnabled); // Quitar cliente
        }

        public IControllerVenta Controller
        {
            get { return this.DataContext as IControllerVenta; }
        }

        private Entities.Documento Documento
        {
            get
            {
                // Returns null instead of throwing when any link in the controller chain is
                // missing.
                Entities.Documento result = null;
                if (Controller != null && Controller.ModelVenta != null && Controller.ModelVenta.ModelDocumento != null)
                {
                    result = Controller.ModelVenta.ModelDocumento.Documento;
                }

                return result;
            }
        }

        #region Row 1 (barra titulo)
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            try
            {
                // Errors from unlocking the sale or clearing the scale total are swallowed, and
                // the finally block still returns to the main view. If the unlock throws,
                // RemoveInfoTotal is skipped.
                try
                {
                    this.Controller.ModelVenta.DesbloquearCurrentVenta();
                    this.Controller.ModelVenta.ModelScale.RemoveInfoTotal();
                }
                catch
                {
                }
            }
            finally
            {
                this.Controller.ShowViewPrincipal();
            }
        }
        #endregion

        private void ToolBarEdicionVenta_ComandoSelected(object sender, Base.ComandoSelectedEventArgs e)
        {
            switch (e.Comando.Id)
            {
                case 10: // Descuento Total
                    this.RegionEntradaNumerica.ShowDtoTotal();
                    break;
                case 30: // Seleccion Tarifa
                    if (this.OnSeleccionTarifa != null)
                    {
                        this.OnSeleccionTarifa(this, new EventArgs());
                    }
                    break;
                case 20: // Seleccion Cliente
                    if (this.OnSeleccionCliente != null)
                    {
                        this.OnSeleccionCliente(this, new EventArgs());
                    }
                    break;
                case 21: // Quitar cliente
                    // The customer is removed by clearing both the id and the contact reference,
                    // then saving. The command is then disabled directly rather than through
                    // RefreshEstadoBotonQuitarCliente.
                    if (this.Documento != null)
                    {
                        this.Documento.IdContacto = 0;
                        this.Documento.Contacto = null;
                        this.Controller.ModelVenta.ModelDocumento.GuardarDocumento();

                        this.comandos.SetComandoEnabled(21, false);
                    }
                    break;
            }
        }

        private void btTotal_Click(object sender, RoutedEventArgs e)
        {
            // The two total buttons differ only in the ModoTraining value written before OnTotal
            // is raised. Without a document the flag is not written, but OnTotal still fires.
            if (this.Documento != null)
                this.Documento.ModoTraining = false;

            if (this.OnTotal != null)
                this.OnTotal(this, new EventArgs());
        }

        private void btTotalTraining_Click(object sender, RoutedEventArgs e)
        {
            if (this.Documento != null)
                this.Documento.ModoTraining = true;

            if (this.OnTotal != null)
                this.OnTotal(this, new EventArgs());
        }

        private void MenuLineas_OnPanelClosed(object sender, EventArgs e)
        {
            // Closing the line menu clears the line selection on the ticket.
            this.RegionTiquet.UnSellectAll();            
        }

        private void RegionMenuLinea_OnComandoSelected(object sender, Base.ComandoSelectedEventArgs e)
        {
            switch (e.Comando.Id)
            {
                case 50: // Descuento linea
                case 52: // Precio linea
                case 53: // Unidades linea
                    // The command id is passed on and comes back as
                    // NumeroSeleccionadoEventArgs.Id, where it selects the action in
                    // RegionEntradaNumerica_OnValorSeleccionado.
                    this.RegionEntradaNumerica.Show(e.Comando.Id);
                    break;
                case 51: // Invitar linea
                    this.Controller.ModelVenta.ModelDocumento.InvitarLineasSeleccionadas();
                    this.RegionTiquet.UnSellectAll();
                    break;
                case 54: // Borrar linea
                    this.Controller.ModelVenta.ModelDocumento.BorrarLineasSeleccionadas();
                    // Deleting does not clear the ticket selection here, unlike the invite and
                    // refund commands.
                    break;
                case 55: // Abonar linea
                    // When AbonarLineasSeleccionadas returns false, a notification is shown. The
                    // selection is cleared either way.
                    if (!this.Controller.ModelVenta.ModelDocumento.AbonarLineasSeleccionadas())
                        this.Controller.ShowNotificacion(Model.TipoNotificacionVenta.AbonarSinDocumentoAbonable);
                    this.RegionTiquet.UnSellectAll();
                    break;
            }
        }

        private void RegionEntradaNumerica_OnClosed(object sender, EventArgs e)
        {
            this.RegionTiquet.UnSellectAll();
        }

        private void RegionEntradaNumerica_OnValorSeleccionado(object sender, Controls.NumeroSeleccionadoEventArgs e)
        {
            // The boxed value is unboxed as double and then converted to decimal, so a boxed value
            // of any other type throws InvalidCastException. For example, 12.5 becomes 12.5m.
            Decimal valor = (Decimal)(double)e.Value;

            switch (e.Id)
            {
                // The total discount applies to the whole document and leaves the ticket selection
                // untouched, unlike the line cases.
                case -1: // Descuento Total
                    this.Controller.ModelVenta.ModelDocumento.CambiarDescuentoTotal(valor);
                    break;
                case 50: // Descuento linea
                    this.Controller.ModelVenta.ModelDocumento.CambiarDescuentoLineasSeleccionadas(valor);
                    this.RegionTiquet.UnSellectAll();
                    break;
                case 52: // Precio linea
                    this.Controller.ModelVenta.ModelDocumento.CambiarPrecioLineasSeleccionadas(valor);
                    this.RegionTiquet.UnSellectAll();
                    break;
                case 53: // Unidades linea
                    this.Controller.ModelVenta.ModelDocumento.CambiarUnidadesLineasSeleccionadas(valor);
                    this.RegionTiquet.UnSellectAll();
                    break;
            }
        }

        private void RegionTiquet_OnSelectedChanged(object sender, Base.SelectedChangedEventArgs e)
        {
            // While the total-discount input is open, any selection change hides the numeric
            // region. The line menu is then shown only if a line is now selected.
            if (this.RegionEntradaNumerica.IsDtoTotalVisible)
            {
                this.RegionEntradaNumerica.IsRegionVisible = false;
                this.RegionMenuLinea.IsRegionVisible = e.IsSelected;
            }
            else
            {
                // While line input is open, a new selection keeps it open and only a deselection
                // hides it. When neither region is open, the line menu follows the selection.
                if (this.RegionEntradaNumerica.IsRegionVisible)
                {
                    if (!e.IsSelected)
                    {
                        this.RegionEntradaNumerica.IsRegionVisible = false;
                    }
                }
                else
                {
                    this.RegionMenuLinea.IsRegionVisible = e.IsSelected;
                }
            }
        }

        private void RegionTiquet_OnPieDocumentoSelected(object sender, EventArgs e)
        {
            // Tapping the document footer first closes any open line menu or numeric input and
            // clears the selection, then always opens the total-discount input.
            if (this.RegionMenuLinea.IsRegionVisible || this.RegionEntradaNumerica.IsRegionVisible)
            {
                this.RegionTiquet.UnSellectAll();
                this.RegionMenuLinea.IsRegionVisible = false;
            }

            RegionEntradaNumerica.ShowDtoTotal();
        }
    }
}
