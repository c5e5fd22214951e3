/*
 * Settings frame for the ticket, label and report printers, plus an electronic-payment terminal on
 * some terminals, laid out as tabs of a virtual tab control. Opening the ticket or label tab
 * releases the other printer's ApmPrinter and opens a new one for the configured device name. It
 * reads the device settings, loads the saved values, copies them into the tab's controls and
 * starts status polling. The printer popup and the contrast list write into the shared EPELSA
 * configuration or the panel controls and set modified flags. SyncDataImpresoras sends only
 * changed values to the open devices, and GuardarCambios or the apply button persist them;
 * tabSelected tells the contrast list which panel to update.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.ComponentModel;

using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    //--------------------------------------------------------------------------
    // Gestión de las impresoras tiquet/etiquetas  
    //--------------------------------------------------------------------------
    public partial class FrameImpresoras : UserControl
    {
        //--------------------------------------------------------------------------
        #region Constantes

        private const int PERIODO_REFRESCO = 1000;
        #endregion
        //--------------------------------------------------------------------------
        #region Variables

        private PanelImpresoraEtiquetas tabImpresoraEtiquetas;
        private PanelImpresoraTiquets tabImpresoraTiquets;
        private PanelImpresoraExterna tabImpresoraExterna;
        private PanelCobroElectronicoServired tabCobroElectronicoServired;
        /// <summary>
        /// Open connection to the configured ticket printer. It is null after deactivation, and a
        /// name-less ApmPrinter when no ticket printer is configured.
        /// </summary>
        private ApmPrinter apmPrinterTiquets;
        private ApmPrinter apmPrinterEtiquetas;
        /// <summary>
        /// Id of the tab on screen: 1 tickets, 2 labels, 3 external, 4 electronic payment. Only 1
        /// and 2 are acted on by the contrast list.
        /// </summary>
        private Int16 tabSelected = 1;
        /// <summary>
        /// Set by whichever lookup button opened the printer popup, so the shared PrinterSelected
        /// handler knows which printer the chosen name belongs to.
        /// </summary>
        private TipoImpresora tipoImpresora;
        /// <summary>
        /// Loaded once in the constructor and edited in place by the popup. It is written to disk
        /// only while isModified is set.
        /// </summary>
        private EPELSA.Configuration configuracion;
        /// <summary>
        /// Set by every pick in the printer popup. It gates saving, backing up and publishing the
        /// configuration.
        /// </summary>
        private Boolean isModified = false;
        private DRADEVO.Base.IViewManager viewManager;
        /// <summary>
        /// Decided once in the constructor. GuardarCambios saves the payment tab only when that tab
        /// was added.
        /// </summary>
        private Boolean isTabCobroElectronicoVisible = false;
        #endregion

        public FrameImpresoras()
        {
            InitializeComponent();

            // Kept for the error handlers, which show their message boxes through it from the
            // dispatcher.
            this.viewManager = DRADEVO.Base.Container.Instance.Get<IViewManager>();
            this.btnAplicarCambios.Content = Strings.Get("sAplicarCambios");

            // creamos los tabs
            VirtualTabControl.AddTab(1, Strings.Get("sImpresoraTiquets"));
            VirtualTabControl.AddTab(2, Strings.Get("sImpresoraEtiquetas"));
            VirtualTabControl.AddTab(3, Strings.Get("sImpresoraExterna"));
            
            // comprobar si es visible la pestaña de cobro electrónico
            isTabCobroElectronicoVisible = (DRADEVO.Base.Container.Instance.Get<IDataServiceSistema>().GetIdPaisTerminal() == 1);
            // Tab 4 is added only when the terminal's country id read just above equals 1.
            if (isTabCobroElectronicoVisible)
            {
                VirtualTabControl.AddTab(4, Strings.Get("sCobroElectronico"));    
            }

            // Contrast choices offered by the popup list, from -30 to 60 in steps of 10. The
            // chosen number becomes the contrast button caption, which SyncDataImpresoras later
            // parses back with Convert.ToInt32.
            List<Int32> menu = new List<int>() { -30, -20, -10, 0, 10, 20, 30, 40, 50, 60 };
            ListBoxValoresContraste.ItemsSource = menu;

            //obtenemos la configuración para el puerto de comunicación con la impresora tiquets y la impresora de etiquetas
            this.configuracion = new EPELSA.Configuration();
            // The configuration is loaded before any tab is selected, because the tab handlers
            // read ReceiptPrinter and PackingPrinter from it.
            this.configuracion.Load();
          
            this.tabSelected = 1;

            VirtualTabControl.SetCurrentTab(1);

            // Reading the properties here creates both panels, along with their contrast hooks.
            // Later code uses the fields tabImpresoraTiquets and tabImpresoraEtiquetas directly
            // and relies on them already existing.
            this.TabImpresoraEtiquetas.PropertyChanged += this.tabImpresoraEtiquetas_PropertyChanged;
            this.TabImpresoraTiquets.PropertyChanged += this.TabImpresoraTiquets_PropertyChanged;

            this.TabImpresoraTiquets.btReceiptPrinter.Click += new EventHandler<EventArgs>(btReceiptPrinter_Click);
            this.TabImpresoraEtiquetas.btPackingPrinter.Click += new EventHandler<EventArgs>(btPackingPrinter_Click);
            this.TabImpresoraExterna.lookUpReportPrinter.Click += new EventHandler<EventArgs>(btReportPrinter_Click);

            // One popup serves all three lookup buttons. tipoImpresora, set by each click handler,
            // decides which printer the chosen name updates.
            this.PopupImpresoras.PrinterSelected += this.PopupImpresoras_PrinterSelected;           
        }

        public PanelImpresoraEtiquetas TabImpresoraEtiquetas
        {
            get
            {
                // The panel is created on first access only, so the contrast click handler is
                // attached exactly once per panel.
                if (this.tabImpresoraEtiquetas == null)
                {
                    this.tabImpresoraEtiquetas = new PanelImpresoraEtiquetas();                    
                    this.tabImpresoraEtiquetas.btContraste.Click += new EventHandler<EventArgs>(btContraste_Click);                    
                }

                return this.tabImpresoraEtiquetas;
            }
        }

        public PanelImpresoraTiquets TabImpresoraTiquets
        {
            get
            {
                if (this.tabImpresoraTiquets == null)
                {
                    this.tabImpresoraTiquets = new PanelImpresoraTiquets();                    
                    this.tabImpresoraTiquets.btContraste.Click += new EventHandler<EventArgs>(btContraste_Click);                    
                }
                return this.tabImpresoraTiquets;
            }
        }

        public PanelImpresoraExterna TabImpresoraExterna
        {
            get
            {
                if (this.tabImpresoraExterna == null)
                {
                    this.tabImpresoraExterna = new PanelImpresoraExterna();
                }
                return this.tabImpresoraExterna;
            }
        }

        public PanelCobroElectronicoServired TabCobroElectronicoServired
        {
            get
            {
                if (this.tabCobroElectronicoServired == null)
                {
                    this.tabCobroElectronicoServired = new PanelCobroElectronicoServired();
                }
                return this.tabCobroElectronicoServired;
            }
        }

        //--------------------------------------------------------------------------
        // Botones de la botonera de control
        //--------------------------------------------------------------------------                

        #region Eventos de los tabs

        private void VirtualTabControl_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            // Each case puts its panel in the host and keeps at most one physical printer
            // connection open. The ticket and label tabs each release the other printer, and tabs
            // 3 and 4 release both.
            switch (e.TabId)
            {
                //---------------------------------------------
                // Pestaña impresora de tiquets
                //---------------------------------------------
                case 1:
                    this.tabSelected = 1;
                    e.Host.Content = this.TabImpresoraTiquets;

                    this.DesactivarImpresoraEtiquetas();                    
                    this.ActivarImpresoraTiquets();
                    // When no ticket printer is configured, ActivarImpresoraTiquets leaves a
                    // name-less ApmPrinter, so the panel is still bound to an object rather than
                    // null.
                    this.TabImpresoraTiquets.DataContext = this.apmPrinterTiquets;                    
                    break;

                //---------------------------------------------
                // Pestaña impresora de etiquetas
                //---------------------------------------------
                case 2:
                    this.tabSelected = 2;
                    e.Host.Content = this.TabImpresoraEtiquetas;

                    this.DesactivarImpresoraTiquets();                    
                    this.ActivarImpresoraEtiquetas();
                    this.TabImpresoraEtiquetas.DataContext = this.apmPrinterEtiquetas;

                    // Equal names, including two empty or two null names, mean one device handles
                    // tickets and labels.
                    if (configuracion.ReceiptPrinter == configuracion.PackingPrinter)
                    {
                        // si no deben ser diferentes tenemos que mostrar el botón de papel por defecto
                        tabImpresoraEtiquetas.panelPapelDefecto.Visibility = System.Windows.Visibility.Visible; 
                    } else {
                        tabImpresoraEtiquetas.panelPapelDefecto.Visibility = System.Windows.Visibility.Hidden; 
                    }

                    break;

                //---------------------------------------------
                // Pestaña impresora externa
                //---------------------------------------------
                case 3:
                    this.tabSelected = 3;
                    e.Host.Content = this.TabImpresoraExterna;

                    this.DesactivarImpresoraEtiquetas();
                    this.DesactivarImpresoraTiquets();

                    break;

                //---------------------------------------------
                // Pestaña cobro electrónico
                //---------------------------------------------
                case 4:
                    this.tabSelected = 4;
                    e.Host.Content = this.TabCobroElectronicoServired;
                    // The payment terminal object is stored in ExternalDevices and created only on
                    // the first visit, so it is reused when the tab is shown again.
                    if (ExternalDevices.Tef == null)
                    {
                        ExternalDevices.Tef = new TefServired();
                    }
                    this.TabCobroElectronicoServired.DataContext = ExternalDevices.Tef;
                    this.DesactivarImpresoraEtiquetas();
                    this.DesactivarImpresoraTiquets();

                    break;
            }
        }

        #endregion

        //--------------------------------------------------------------------------
        // Activar y desactivar impresoras
        //--------------------------------------------------------------------------                

        #region tiquets

        private void ActivarImpresoraTiquets()
        {            
            // A null or empty ReceiptPrinter opens no connection and leaves a name-less ApmPrinter
            // instead, so the field is never null right after activation.
            if (!String.IsNullOrEmpty(configuracion.ReceiptPrinter))
            {               
                //instanciamos el objeto impresora de tiquets
                apmPrinterTiquets = new ApmPrinter(configuracion.ReceiptPrinter);
                
                // obtenemos la configuración de la impresora
                SettingsApmPrinter settings = apmPrinterTiquets.SendSettingsRequest();
                // A null reply keeps the existing PrinterData, and the values saved for this
                // printer name are then loaded into whichever PrinterData is in place.
                if (settings != null )
                {                    
                    apmPrinterTiquets.PrinterData = settings.PrinterData;        
                }
                // cargamos la configuración guardada en el fichero de configuración
                apmPrinterTiquets.PrinterData.Load(configuracion.ReceiptPrinter);

                //asignamos el evento que controlará los errores de la impresora Tiquets
                apmPrinterTiquets.OnError += new EventHandler<ErrorDispositivoEventArgs>(apmPrinterTiquets_OnError);

                //activamos la notificación en caso de errores
                apmPrinterTiquets.IsNotificacionInstruccionFallidaEnabled = true;

                //cargamos la data de la impresora en tiquets (los controles de la vista están conectados a apmPrinterTiquets)
                CargarDataImpresoraTiquets();

                // The panel field is used directly here, because the constructor already created
                // it through TabImpresoraTiquets.
                this.tabImpresoraTiquets.DataContext = apmPrinterTiquets;
                this.tabImpresoraTiquets.StatusPanel.DataContext = apmPrinterTiquets;

                //iniciamos el envío de peticiones de estado a Tiquets
                this.apmPrinterTiquets.EnableRefresh(PERIODO_REFRESCO);
            }
            else {
                this.apmPrinterTiquets = new ApmPrinter();
            }
        }

        /// <summary>
        /// Returns at once when no printer is open, so tab switches can call this whether or not
        /// the ticket tab was active.
        /// </summary>
        private void DesactivarImpresoraTiquets()
        {
            if (apmPrinterTiquets == null)
            {
                return;
            }
            
            //impedimos que se reciban nuevas peticiones
            this.apmPrinterTiquets.IsNotificacionInstruccionFallidaEnabled = false;

            //cancelamos el evento de control de errores
            this.apmPrinterTiquets.OnError -= new EventHandler<ErrorDispositivoEventArgs>(apmPrinterTiquets_OnError);

            //detenemos el envío de peticiones de estado
            this.apmPrinterTiquets.DisableRefresh();

            //liberamos la impresora
            this.apmPrinterTiquets.Dispose();
            // Clearing the field makes PopupImpresoras_PrinterSelected reopen the printer directly
            // and GuardarCambios skip stopping its polling.
            this.apmPrinterTiquets = null;

            //reseteamos el statusPanel
            this.tabImpresoraTiquets.StatusPanel.DataContext = new ApmPrinter();
        }

        #endregion

        #region etiquetas 

        /// <summary>
        /// Same steps as ActivarImpresoraTiquets for the label printer, with two differences: the
        /// panel is bound before its data is copied in, and polling uses 2000 ms instead of
        /// PERIODO_REFRESCO.
        /// </summary>
        private void ActivarImpresoraEtiquetas()
        {
            if (!String.IsNullOrEmpty(configuracion.PackingPrinter))
            {                
                //instanciamos el objeto impresora de etiquetas
                apmPrinterEtiquetas = new ApmPrinter(configuracion.PackingPrinter);

                // obtenemos la configuración de la impresora
                SettingsApmPrinter settings = apmPrinterEtiquetas.SendSettingsRequest();
                if (settings != null)
                {    
                    apmPrinterEtiquetas.PrinterData = settings.PrinterData;
                }
                // cargamos la configuración guardada en el fichero de configuración
                apmPrinterEtiquetas.PrinterData.Load(configuracion.PackingPrinter);

                //asignamos el evento que controlará los errores de la impresora de etiquetas
                apmPrinterEtiquetas.OnError += new EventHandler<ErrorDispositivoEventArgs>(apmPrinterEtiquetas_OnError);

                //activamos la notificación en caso de errores
                apmPrinterEtiquetas.IsNotificacionInstruccionFallidaEnabled = true;
                
                this.tabImpresoraEtiquetas.DataContext = apmPrinterEtiquetas;
                this.tabImpresoraEtiquetas.StatusPanel.DataContext = apmPrinterEtiquetas;

                //cargamos la data de la impresora de etiquetas (los controles de la vista están conectados a apmPrinterEtiquetas)
                CargarDataImpresorasEtiquetas();

                //iniciamos el envío de peticiones de estado cada 2 seg
                this.apmPrinterEtiquetas.EnableRefresh(2000);
            }
            else
            {
                this.apmPrinterEtiquetas = new ApmPrinter();
            }
        }

        /// <summary>
        /// Same teardown order as DesactivarImpresoraTiquets. The field is null afterwards and the
        /// status panel shows an empty printer.
        /// </summary>
        private void DesactivarImpresoraEtiquetas()
        {
            if (this.apmPrinterEtiquetas == null)
            {
                return;
            }

            //impedimos que se reciban nuevas peticiones
            this.apmPrinterEtiquetas.IsNotificacionInstruccionFallidaEnabled = false;

            //cancelamos el evento de control de errores
            this.apmPrinterEtiquetas.OnError -= new EventHandler<ErrorDispositivoEventArgs>(apmPrinterEtiquetas_OnError);

            //detenemos el envío de peticiones de estado
            this.apmPrinterEtiquetas.DisableRefresh();

            //liberamos la impresora
            this.apmPrinterEtiquetas.Dispose();
            this.apmPrinterEtiquetas = null;

            //reseteamos el statusPanel
            this.tabImpresoraEtiquetas.StatusPanel.DataContext = new ApmPrinter();
        }

        #endregion

        //--------------------------------------------------------------------------

        private void apmPrinterEtiquetas_OnError(object sender, ErrorDispositivoEventArgs e)
        {            
            //detenemos el envio de peticiones de estado
            this.apmPrinterEtiquetas.DisableRefresh();

            // BeginInvoke queues the warning on this control's UI thread, whatever thread raised
            // OnError. Polling stays off until the printer is activated again.
            this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                this.viewManager.ShowMessageBox(MessageType.Warning, Strings.Get("sImpresoraEtiquetas"), e.NombreFuncion, e.Message)));
        }

        private void apmPrinterTiquets_OnError(object sender, ErrorDispositivoEventArgs e)
        {            
            //detenemos el envio de peticiones de estado
            this.apmPrinterTiquets.DisableRefresh();

            // Same handling for the ticket printer, titled with the ticket-printer caption.
            this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                this.viewManager.ShowMessageBox(MessageType.Warning, Strings.Get("sImpresoraTiquets"), e.NombreFuncion, e.Message)));
        }

        //--------------------------------------------------------------------------
        // Impresora
        //  - selección de impresora
        //  - copiar data a impresora
        //  - copiar data de impresora              
        //--------------------------------------------------------------------------        

        #region Seleccion de impresora

        void btReceiptPrinter_Click(object sender, EventArgs e)
        {            
            // Each lookup button places the popup 15 units from the canvas top and records which
            // printer is being chosen before showing it.
            Canvas.SetTop(this.PopupImpresoras, 15);
            tipoImpresora = TipoImpresora.tiquet;
            this.PopupImpresoras.Show();

        }

        void btPackingPrinter_Click(object sender, EventArgs e)
        {
            Canvas.SetTop(this.PopupImpresoras, 15);
            tipoImpresora = TipoImpresora.etiqueta;
            this.PopupImpresoras.Show();
        }
        
        void btReportPrinter_Click(object sender, EventArgs e)
        {
            Canvas.SetTop(this.PopupImpresoras, 15);
            tipoImpresora = TipoImpresora.informe;
            this.PopupImpresoras.Show();
        }        

        private void PopupImpresoras_PrinterSelected(object sender, ItemSelectedEventArgs e)
        {
            // Set on every pick, even when the same name is chosen again, so the configuration is
            // saved by the next GuardarCambios or apply.
            isModified = true;

            switch (tipoImpresora)
            {
                //--------------------------------------------------------------
                // impresora tiquets
                //--------------------------------------------------------------
                case FrameImpresoras.TipoImpresora.tiquet:
                    // A value that is not a string becomes null here, which
                    // ActivarImpresoraTiquets treats as no printer configured.
                    configuracion.ReceiptPrinter = e.Value as string;
                    if (apmPrinterTiquets != null)
                    {
                        // The connection is rebuilt and the panel flagged modified only when the
                        // chosen name differs from the open device's name.
                        if (apmPrinterTiquets.PrinterData.PrinterName != configuracion.ReceiptPrinter)
                        {
                            this.TabImpresoraTiquets.IsModified = true;
                            this.DesactivarImpresoraTiquets();
                            this.ActivarImpresoraTiquets();
                        }                        
                    }
                    else
                    {
                        // With no open connection, the printer is opened directly and the panel is
                        // not flagged modified.
                        ActivarImpresoraTiquets();
                    }                    
                    break;

                //--------------------------------------------------------------
                // impresora etiquetas
                //--------------------------------------------------------------
                case FrameImpresoras.TipoImpresora.etiqueta:
                    configuracion.PackingPrinter = e.Value as string;
                    if (this.apmPrinterEtiquetas != null)
                    {
                        if (this.apmPrinterEtiquetas.PrinterData.PrinterName != configuracion.PackingPrinter)
                        {
                            this.TabImpresoraEtiquetas.IsModified = true;    
                            this.DesactivarImpresoraEtiquetas();
                            this.ActivarImpresoraEtiquetas();
                        }
                    }
                    else
                    {
                        ActivarImpresoraEtiquetas();
                    }
                    break;

                //--------------------------------------------------------------
                // impresora externa
                //--------------------------------------------------------------
                case FrameImpresoras.TipoImpresora.informe:
                    // The external printer only takes the name on its panel. It is stored later by
                    // SaveChanges in GuardarCambios.
                    this.TabImpresoraExterna.SetPrinterName(e.Value as string);
                    break;
            }

            // para mostrar y ocultar el botón de papel por defecto
            if (configuracion.ReceiptPrinter == configuracion.PackingPrinter)
            {
                // si no deben ser diferentes tenemos que mostrar el botón de papel por defecto
                tabImpresoraEtiquetas.panelPapelDefecto.Visibility = System.Windows.Visibility.Visible; 
            }
            else
            {
                // The names now differ, so the default-paper choice is hidden. This check runs
                // after every pick, because changing either name can make the two names equal or
                // different.
                tabImpresoraEtiquetas.panelPapelDefecto.Visibility = System.Windows.Visibility.Hidden; 
            }
            
        }
        #endregion

        //--------------------------------------------------------------------------
        // Contraste
        //--------------------------------------------------------------------------
        
        void btContraste_Click(object sender, EventArgs e)
        {
            // Both printer panels share this handler. Which panel receives the chosen value is
            // decided later from tabSelected.
            this.PanelContraste.Show();
        }
        
        private void ListBoxValoresContraste_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Tabs 3 and 4 have no contrast control, so a selection there only closes the list.
            switch (tabSelected)
            {
                //--------------------------------------------------------------
                // impresora tiquets
                //--------------------------------------------------------------
                case 1:
                    // The value is kept only as the button caption. SyncDataImpresoras parses it
                    // back and sends it if it differs from the device.
                    this.TabImpresoraTiquets.btContraste.Caption = e.Value.ToString();
                    this.TabImpresoraTiquets.IsModified = true;
                    break;

                //--------------------------------------------------------------
                // impresora etiquetas
                //--------------------------------------------------------------
                case 2:
                    this.TabImpresoraEtiquetas.btContraste.Caption = e.Value.ToString();
                    this.TabImpresoraEtiquetas.IsModified = true;
                    break;
            }

            this.PanelContraste.Hide();
        }
        
        //--------------------------------------------------------------------------
        // para sincronizar vistas con los datos
        //--------------------------------------------------------------------------
        
        #region copiar data modelo a vistas
        
        private void CargarDataImpresoraTiquets()
        {
            // Speeds -1, 0 and 1 check the slow, normal and fast boxes. Any other value leaves all
            // three as they were.
            Int32 valor = apmPrinterTiquets.PrinterData.Velocidad;
            switch (valor)
            {
                case (-1):                    
                    this.TabImpresoraTiquets.chkSlow.IsChecked = true;
                    break;

                case (0):
                    this.TabImpresoraTiquets.chkNormal.IsChecked = true;
                    break;

                case (1):
                    this.TabImpresoraTiquets.chkFast.IsChecked = true;
                    break;
            }

            //contraste
            this.TabImpresoraTiquets.btContraste.Caption = apmPrinterTiquets.PrinterData.Contraste.ToString();
      
        }        

        /// <summary>
        /// Copies the label printer's current data into its panel, the reverse of the label half of
        /// SyncDataImpresoras. Paper type and default paper each drive a pair of opposite
        /// checkboxes.
        /// </summary>
        private void CargarDataImpresorasEtiquetas()
        {
            //tipo papel
            this.TabImpresoraEtiquetas.chkContinuous.IsChecked = apmPrinterEtiquetas.PrinterData.IsContinuosPaper;
            this.TabImpresoraEtiquetas.chkLabel.IsChecked = !apmPrinterEtiquetas.PrinterData.IsContinuosPaper;

            //distancia
            tabImpresoraEtiquetas.lookUpDistanciaCabezal.Caption = apmPrinterEtiquetas.PrinterData.DistanciaCabezal.ToString();

            //rebobinador
            this.TabImpresoraEtiquetas.chkRewinder.IsChecked = apmPrinterEtiquetas.PrinterData.IsRewinderEnabled;

            //velocidad
            Int32 valor = apmPrinterEtiquetas.PrinterData.Velocidad;

            switch (valor)
            {
                case (-1):
                    this.TabImpresoraEtiquetas.chkSlow.IsChecked = true;
                    break;

                case (0):                    
                    this.TabImpresoraEtiquetas.chkNormal.IsChecked = true;
                    break;

                case (1):
                    this.TabImpresoraEtiquetas.chkFast.IsChecked = true;
                    break;
            }

            //contraste
            this.TabImpresoraEtiquetas.btContraste.Caption = apmPrinterEtiquetas.PrinterData.Contraste.ToString();            

            // papel por defecto
            this.TabImpresoraEtiquetas.chkContinuousDefecto.IsChecked = apmPrinterEtiquetas.PrinterData.IsContinuousPaperDefecto;
            this.TabImpresoraEtiquetas.chkLabelDefecto.IsChecked = ! apmPrinterEtiquetas.PrinterData.IsContinuousPaperDefecto;
        }
        #endregion

        #region copiar data de vistas a modelo
        /// <summary>
        /// Pushes edited panel values to the open printers. It works only on panels whose
        /// IsModified flag is set and only when that panel's printer is open, and it sends each
        /// setting only when it differs from PrinterData.
        /// </summary>
        private void SyncDataImpresoras()
        {
            IViewManager viewManager = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IViewManager>();

            //sincronizar datos impresora de tiquets
            if (tabImpresoraTiquets.IsModified)
            {
                Int32 velocidad;
                Int32 intensidad;

                if (apmPrinterTiquets != null)
                {

                    // Starts from the device value so that, with no speed box checked, nothing is
                    // sent. Example: device speed 0 with fast checked gives 1, which differs, so
                    // SendSpeed(1) runs.
                    velocidad = apmPrinterTiquets.PrinterData.Velocidad;

                    if (TabImpresoraTiquets.chkSlow.IsChecked.Value)
                    {
                        velocidad = -1;
                    }
                    else
                    {
                        if (TabImpresoraTiquets.chkNormal.IsChecked.Value)
                        {
                            velocidad = 0;
                        }
                        else
                        {
                            if (TabImpresoraTiquets.chkFast.IsChecked.Value)
                            {
                                velocidad = 1;
                            }
                        }
                    }

                    if (apmPrinterTiquets.PrinterData.Velocidad != velocidad)
                    {
                        apmPrinterTiquets.SendSpeed(velocidad);
                    }

                    // Parses the caption set by the contrast list or CargarDataImpresoraTiquets;
                    // for example "20" gives 20. SendContrast runs only if the device holds
                    // another value.
                    intensidad = Convert.ToInt32(TabImpresoraTiquets.btContraste.Caption);
                    if (apmPrinterTiquets.PrinterData.Contraste != intensidad)
                    {
                        apmPrinterTiquets.SendContrast(intensidad);
                    }
                }
            }

            //sincronizar datos impresora de etiquetas
            if (tabImpresoraEtiquetas.IsModified)
            {
                if (apmPrinterEtiquetas != null)
                {
                    int distanciaCabezal = 0;
                    bool isRewinder = false;
                    Int32 velocidad;
                    Boolean isContinuousPaper;
                    Boolean isContinuousPaperDefecto;
                    Int32 intensidad = 0;

                    //distancia cabezal
                    distanciaCabezal = Convert.ToInt32(TabImpresoraEtiquetas.lookUpDistanciaCabezal.Caption);
                    // Head distance and rewinder update PrinterData right after sending, so a
                    // second sync does not send them again. Speed, paper and contrast are sent
                    // without updating PrinterData here.
                    if (apmPrinterEtiquetas.PrinterData.DistanciaCabezal != distanciaCabezal)
                    {
                        apmPrinterEtiquetas.SendHeadDistance(distanciaCabezal);
                        apmPrinterEtiquetas.PrinterData.DistanciaCabezal = distanciaCabezal;
                    }

                    //rebobinador
                    isRewinder = TabImpresoraEtiquetas.chkRewinder.IsChecked.Value;
                    if (apmPrinterEtiquetas.PrinterData.IsRewinderEnabled != isRewinder)
                    {
                        apmPrinterEtiquetas.SendRewinder(isRewinder);
                        apmPrinterEtiquetas.PrinterData.IsRewinderEnabled = isRewinder;
                    }

                    //velocidad
                    velocidad = apmPrinterEtiquetas.PrinterData.Velocidad;
                    // Same speed mapping as for tickets. If no box is checked, the device value is
                    // kept and nothing is sent.
                    if (TabImpresoraEtiquetas.chkSlow.IsChecked.Value)
                    {
                        velocidad = -1;
                    }
                    else
                    {
                        if (TabImpresoraEtiquetas.chkNormal.IsChecked.Value)
                        {
                            velocidad = 0;
                        }
                        else
                        {
                            if (TabImpresoraEtiquetas.chkFast.IsChecked.Value)
                            {
                                velocidad = 1;
                            }
                        }
                    }

                    if (apmPrinterEtiquetas.PrinterData.Velocidad != velocidad)
                    {
                        apmPrinterEtiquetas.SendSpeed(velocidad);
                    }

                    //tipo de papel
                    isContinuousPaper = TabImpresoraEtiquetas.chkContinuous.IsChecked.Value;
                    if (isContinuousPaper != apmPrinterEtiquetas.PrinterData.IsContinuosPaper)
                    {
                        // Continuous paper is sent as 0 and label paper as 1.
                        apmPrinterEtiquetas.SendPaper(isContinuousPaper ? 0 : 1);
                    }
                    // tipo papel por defecto
                    isContinuousPaperDefecto = TabImpresoraEtiquetas.chkContinuousDefecto.IsChecked.Value;
                    // The default paper is not sent to the device. It is only stored in
                    // PrinterData, which reaches the settings serializer in GuardarCambios.
                    apmPrinterEtiquetas.PrinterData.IsContinuousPaperDefecto = isContinuousPaperDefecto;

                    //contraste
                    intensidad = Convert.ToInt32(TabImpresoraEtiquetas.btContraste.Caption);
                    if (apmPrinterEtiquetas.PrinterData.Contraste != intensidad)
                    {
                        apmPrinterEtiquetas.SendContrast(intensidad);
                    }
                }
            }
        }
        #endregion

        //--------------------------------------------------------------------------

        #region guardar cambios de las impresoras

        public void GuardarCambios()
        {
            //copiar data de los parámetros de las impresoras en la vista a las impresoras
            this.SyncDataImpresoras();

            //guardamos la configuración de las impresoras en el fichero             
            if (tabImpresoraEtiquetas.IsModified)
            {
                // The printer settings file is written only when the label panel is marked
                // modified. It receives both ApmPrinter fields as they stand, and either may be
                // null when its tab is not open.
                ApmPrinterSettingsSerializer settings = new ApmPrinterSettingsSerializer();
                settings.ReceiptPrinter = this.apmPrinterTiquets;
                settings.LabelPrinter = this.apmPrinterEtiquetas;
                ApmPrinterSettingsSerializer.Save(settings);
            }

            // Saving, backing up and publishing both names to ServidorImpresion happen only after
            // a name was picked in the popup.
            if (isModified)
            {
                configuracion.Save();

                new BackupConfiguration().Backup(this.configuracion);

                ServidorImpresion.PackingPrinter = configuracion.PackingPrinter;
                ServidorImpresion.ReceiptPrinter = configuracion.ReceiptPrinter;
            }

            // impresora externa           
            this.TabImpresoraExterna.SaveChanges();

            // terminal de cobro electrónico
            if (isTabCobroElectronicoVisible)
            {
                // The payment panel is saved only when its tab was added in the constructor.
                this.TabCobroElectronicoServired.SaveChanges();
            }

            //detenemos el envio de peticiones de estado
            if (apmPrinterTiquets != null)
            {
                // Polling is stopped, but the printers stay open and subscribed. They are disposed
                // only when the tab changes.
                this.apmPrinterTiquets.DisableRefresh();
            }

            if (apmPrinterEtiquetas != null)
            {
                this.apmPrinterEtiquetas.DisableRefresh();
            }            
        }

        #endregion

        #region botonera de control

        /// <summary>
        /// Unlike GuardarCambios, this saves and backs up the configuration before syncing. It
        /// writes no printer settings file, does not update ServidorImpresion and leaves polling
        /// running.
        /// </summary>
        private void btnAplicarCambios_Click(object sender, RoutedEventArgs e)
        {
            if (isModified)
            {
                configuracion.Save();

                new BackupConfiguration().Backup(this.configuracion);
            }            
            SyncDataImpresoras();

            // The button stays hidden until a panel raises another IsModified change.
            this.btnAplicarCambios.Visibility = Visibility.Hidden;            
        }

        private void tabImpresoraEtiquetas_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any IsModified notification shows the button, whatever the flag's new value is.
            if (e.PropertyName == "IsModified")
            {
                this.btnAplicarCambios.Visibility = Visibility.Visible;                
            }
        }

        private void TabImpresoraTiquets_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsModified")
            {
                this.btnAplicarCambios.Visibility = Visibility.Visible;                
            }
        }

        #endregion

        /// <summary>
        /// Kind of printer the popup is choosing for. These values are separate from the tab ids.
        /// </summary>
        private enum TipoImpresora
        {
            tiquet = 0,
            etiqueta = 1,
            informe = 2
        }
    }
}
