/*
 * Drives a popup that shows the ticket and label printers configured in ServidorImpresion and lets
 * the user feed paper, reset and calibrate them. Each time the control becomes visible it builds a
 * fresh ImpresorasSistema holding its own ApmPrinter objects, opened by Windows printer name. It
 * reads the label printer's settings into text fields and sets that object as DataContext, so the
 * buttons bind to its enabled flags. A timer then polls the status of each printer whose name
 * matches a known model and updates those flags, pausing while a feed or label reset is running.
 * Closing stops the timer, drops the printers and clears DataContext before raising OnClosed.
 */
using EPELSA;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Model;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PrintStatusEventArgs = DRADEVO.Base.Dispositivos.PrintStatusEventArgs;

namespace DRADEVO.Modules.Venta
{
    public partial class RegionPopupImpresoras : UserControl, IRegionPopupImpresoras
    {
        /// <summary>
        /// Status-polling timer created on each show; SendClosed stops it, disposes it and sets it
        /// to null.
        /// </summary>
        Timer timerRefresco;
        /// <summary>
        /// Resolved once in the constructor from the container and used for every error and warning
        /// box.
        /// </summary>
        IViewManager viewManager;

        /// <summary>
        /// Backing field for IsRegionVisible; it tracks the last requested state, not the control's
        /// actual Visibility.
        /// </summary>
        bool isRegionVisible;
        /// <summary>
        /// Set only while the label printer's Reset call runs; the polling callback returns at once
        /// while this or isSendingFeed is true, so status requests don't interleave with the
        /// command.
        /// </summary>
        bool isReseteando;
        /// <summary>
        /// Set when a feed starts and cleared by the matching print-end handler or when the popup
        /// is shown again; while true, polling is skipped.
        /// </summary>
        bool isSendingFeed;

        public RegionPopupImpresoras()
        {
            InitializeComponent();
            btCerrar.Click += new RoutedEventHandler(btCerrar_Click);
            viewManager = Container.Instance.Get<IViewManager>();

            Configuration apmConfiguration = new Configuration();
            apmConfiguration.Load();

            // Refresh work happens on becoming visible, and the popup listens to its own OnClosed
            // so it can unhook print-end handlers after SendClosed.
            IsVisibleChanged += RegionPopupImpresoras_IsVisibleChanged;
            OnClosed += RegionPopupImpresoras_OnClosed;

            // Captions come from the localized string table by key; the same keys fill both
            // panels' feed and reset buttons.
            TituloTiquets.Text = Recursos.Strings.Get("sImpresoraTiquets");
            btFeedTiquets.Content = Recursos.Strings.Get("sAvancePapel");
            btResetTiquets.Content = Recursos.Strings.Get("sResetear");

            TituloEtiquetas.Text = Recursos.Strings.Get("sImpresoraEtiquetas");
            btFeedEtiquetas.Content = Recursos.Strings.Get("sAvancePapel");
            btResetEtiquetas.Content = Recursos.Strings.Get("sResetear");
            btCalibrarEtiquetas.Content = Recursos.Strings.Get("sCalibrar");

            btCerrar.Content = Recursos.Strings.Get("sCerrar");
        }

        /// <summary>
        /// Runs as the last step of SendClosed. Removes both print-end handlers from the shared
        /// printers so a feed that finishes after closing no longer reaches this popup.
        /// </summary>
        void RegionPopupImpresoras_OnClosed(object sender, EventArgs e)
        {
            if (ServidorImpresion.ImpresoraEtiquetas != null)
                ServidorImpresion.ImpresoraEtiquetas.ControlImpresion.OnPrintEnd -= ControlImpresionEtiquetas_OnPrintEnd;
            if (ServidorImpresion.ImpresoraTiquets != null)
                ServidorImpresion.ImpresoraTiquets.ControlImpresion.OnPrintEnd -= ControlImpresionTiquets_OnPrintEnd;
        }

        /// <summary>
        /// Only the transition to visible does work; cleanup lives in SendClosed. Any exception
        /// from opening the printers, reading settings or creating the timer is shown as an error
        /// box, and the DataContext assignment at the end is then skipped.
        /// </summary>
        void RegionPopupImpresoras_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue == true)
                {
                    // Clears a feed flag that stays set if the popup was closed, and its print-end
                    // handler removed, before the feed finished.
                    isSendingFeed = false;
                    // These ApmPrinter instances belong to this showing of the popup; they are new
                    // objects, separate from those held by ServidorImpresion, which the feed
                    // buttons use.
                    var impresoras = new ImpresorasSistema();

                    if (ServidorImpresion.ImpresoraTiquets != null)
                    {
                        impresoras.ImpresoraTiquets = new ApmPrinter(ServidorImpresion.ImpresoraTiquets.NombreEnWindows);
                        impresoras.ImpresoraTiquets.PrinterData.Load(ServidorImpresion.ImpresoraTiquets.NombreEnWindows);
                        // When one device is configured as both ticket and label printer and its
                        // name matches the ticket model, the label panel is hidden so the device
                        // appears once. ToUpper makes the model check case-insensitive, but the
                        // comparison of the two names is case-sensitive.
                        if (ServidorImpresion.ImpresoraTiquets.NombreEnWindows.ToUpper() == "CP 290 HRS" && 
                            ServidorImpresion.ImpresoraEtiquetas != null &&
                            ServidorImpresion.ImpresoraTiquets.NombreEnWindows == ServidorImpresion.ImpresoraEtiquetas.NombreEnWindows)
                            PanelImpresoraEtiquetas.Visibility = System.Windows.Visibility.Collapsed;
                        else
                            PanelImpresoraEtiquetas.Visibility = System.Windows.Visibility.Visible;
                    }

                    if (ServidorImpresion.ImpresoraEtiquetas != null)
                    {
                        impresoras.ImpresoraEtiquetas = new ApmPrinter(ServidorImpresion.ImpresoraEtiquetas.NombreEnWindows);
                        impresoras.ImpresoraEtiquetas.PrinterData.Load(ServidorImpresion.ImpresoraEtiquetas.NombreEnWindows);
                        // Mirror of the check above: a shared device whose name matches the label
                        // model hides the ticket panel instead. If both printers are null, neither
                        // panel's Visibility is touched.
                        if (ServidorImpresion.ImpresoraEtiquetas.NombreEnWindows.ToUpper() == "EPELSA LPM BOARD"
                           && ServidorImpresion.ImpresoraTiquets != null
                           && ServidorImpresion.ImpresoraEtiquetas.NombreEnWindows == ServidorImpresion.ImpresoraTiquets.NombreEnWindows)
                            PanelImpresoraTiquets.Visibility = System.Windows.Visibility.Collapsed;
                        else
                            PanelImpresoraTiquets.Visibility = System.Windows.Visibility.Visible;
                    }
                    

                    // The callback runs on a thread-pool thread, first after 1000 ms and then
                    // every 2000 ms. It captures the local impresoras, so once SendClosed nulls
                    // that object's printer properties the null checks make it skip them.
                    timerRefresco = new Timer(new TimerCallback((obj) =>
                    {
                        // Returns without polling while a label reset or any feed is running.
                        if (isReseteando || isSendingFeed) return;
                        var tiquets = impresoras.ImpresoraTiquets;
                        // Only a ticket printer whose PrinterData name matches this model is
                        // polled; for any other ticket printer the feed flag keeps its initial
                        // false.
                        if (tiquets != null && tiquets.PrinterData.PrinterName.ToUpper() == "CP 290 HRS")
                        {
                            tiquets.SendStatusRequest();
                            // Example: online with paper gives true; end of paper or offline gives
                            // false.
                            impresoras.IsBotonFeedTiquetsEnabled = tiquets.Status.IsOnline && !tiquets.Status.IsEndOfPaper;
                        }
                       
                        // Pause between the two status requests, which delays the label poll
                        // within the same callback.
                        System.Threading.Thread.Sleep(500);

                        var etiquetas = impresoras.ImpresoraEtiquetas;
                        if (etiquetas != null && etiquetas.PrinterData.PrinterName.ToUpper() == "EPELSA LPM BOARD")
                        {
                            etiquetas.SendStatusRequest();
                            // Feed and calibrate share one condition, so both are enabled only
                            // when the label printer is online and has paper.
                            var enabled = etiquetas.Status.IsOnline && !etiquetas.Status.IsEndOfPaper;
                            impresoras.IsBotonFeedEtiquetasEnabled = enabled;
                            impresoras.IsBotonCalibrarEtiquetasEnabled = enabled;
                        }
                    }), null, 1000, 2000);


                    // Settings are read only from the label printer; with no label printer
                    // Configuracion is null and the three text fields keep whatever they showed
                    // before.
                    impresoras.Configuracion = impresoras.ImpresoraEtiquetas != null ? impresoras.ImpresoraEtiquetas.SendSettingsRequest() : null;
                    if (impresoras.Configuracion != null)
                    {
                        txtPaperType.Text = impresoras.Configuracion.PrinterData.IsContinuosPaper ? Recursos.Strings.Get("sContinuo") : Recursos.Strings.Get("sEtiqueta");
                        txtForwardFeed.Text = impresoras.Configuracion.PrinterData.ForwardFeed.ToString();
                        txtPrintingMode.Text = impresoras.Configuracion.PrinterData.IsFullGraphicModeEnabled ? "Full graphic" : "Line by line";
                    }

                    // Assigned last so the bindings and the Impresoras property see a fully filled
                    // object; the button handlers reach the popup's printers through Impresoras.
                    this.DataContext = impresoras;
                }

            }
            catch (Exception ex)
            {
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                return;
            }
            
        }

        /// <summary>
        /// Error callback for the popup's label ApmPrinter. The work is queued on the Dispatcher so
        /// the printer access and message box run on the UI thread; it stops the printer's refresh
        /// and shows the label-printer caption with the failing function name and message.
        /// </summary>
        void ImpresoraEtiquetas_OnError(object sender, ErrorDispositivoEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (Impresoras != null && Impresoras.ImpresoraEtiquetas != null)
                {
                    Impresoras.ImpresoraEtiquetas.DisableRefresh();
                }
                viewManager.ShowMessageBox(MessageType.Error, Recursos.Strings.Get("sImpresoraEtiquetas"), e.NombreFuncion, e.Message);
            }));
        }

        /// <summary>
        /// Same as the label error handler, for the ticket printer.
        /// </summary>
        void ImpresoraTiquets_OnError(object sender, ErrorDispositivoEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (Impresoras != null && Impresoras.ImpresoraTiquets != null)
                {
                    Impresoras.ImpresoraTiquets.DisableRefresh();
                }
                viewManager.ShowMessageBox(MessageType.Error, Recursos.Strings.Get("sImpresoraTiquets"), e.NombreFuncion, e.Message);
            }));
        }

        #region IRegionPopupImpresoras implementation

        /// <summary>
        /// Setting the current value does nothing; otherwise Visibility follows it, using Collapsed
        /// so the popup takes no layout space. Becoming visible can raise IsVisibleChanged and so
        /// rebuild the printer objects.
        /// </summary>
        public bool IsRegionVisible
        {
            get
            {
                return isRegionVisible;
            }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                    {
                        Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        Visibility = System.Windows.Visibility.Collapsed;
                    }
                }

            }
        }

        /// <summary>
        /// Null whenever DataContext is unset or not an ImpresorasSistema, as after SendClosed;
        /// handlers check it to detect a closed popup.
        /// </summary>
        public ImpresorasSistema Impresoras
        {
            get
            {
                return DataContext as ImpresorasSistema;
            }
        }

        /// <summary>
        /// Tear-down in a fixed order: stop the timer, release the popup's printers, clear
        /// DataContext, then raise OnClosed. Printers are released before DataContext is cleared
        /// because Impresoras reads DataContext and would return null afterwards.
        /// </summary>
        private void SendClosed()
        {
            IsRegionVisible = false;
            if (timerRefresco != null)
            {
                // Change(-1, -1) disables both due time and period so no new callback is scheduled
                // before Dispose; a callback already running can still finish.
                timerRefresco.Change(-1, -1);
                timerRefresco.Dispose();
                timerRefresco = null;
            }

            if (Impresoras != null && Impresoras.ImpresoraTiquets != null)
            {
                Impresoras.ImpresoraTiquets.DisableRefresh();
                Impresoras.ImpresoraTiquets.OnError -= ImpresoraTiquets_OnError;
                // Nulling the property also keeps the timer closure, which holds the same object,
                // from using this printer.
                Impresoras.ImpresoraTiquets = null;
            }

            if (Impresoras != null && Impresoras.ImpresoraEtiquetas != null)
            {
                Impresoras.ImpresoraEtiquetas.DisableRefresh();
                Impresoras.ImpresoraEtiquetas.OnError -= ImpresoraEtiquetas_OnError;
                Impresoras.ImpresoraEtiquetas = null;
            }
            DataContext = null;
            // Raised last, so subscribers, including this control's own OnClosed handler, see the
            // popup already torn down.
            if (ob != null)
            {
                ob(this, new EventArgs());
            }
        }

        /// <summary>
        /// Backing delegate for OnClosed; null until the first subscriber, and the constructor adds
        /// one.
        /// </summary>
        EventHandler ob = null;

        /// <summary>
        /// Explicit accessors combine and remove delegates on ob, which SendClosed invokes
        /// directly.
        /// </summary>
        public event EventHandler OnClosed
        {
            add
            {
                ob = ob + value;
            }
            remove
            {
                ob = ob - value;
            }
        }

        #endregion

        #region Eventos

        /// <summary>
        /// SendClosed sets IsRegionVisible to false as well; that second set is a no-op because the
        /// value already matches.
        /// </summary>
        private void btCerrar_Click(object sender, RoutedEventArgs e)
        {
            IsRegionVisible = false;
            SendClosed();
        }

        #endregion

        /// <summary>
        /// Moves the Balloon element vertically; Canvas.Top takes effect only when Balloon sits in
        /// a Canvas.
        /// </summary>
        public void SetPositionYPopup(int value)
        {
            Canvas.SetTop(Balloon, value);
        }

        /// <summary>
        /// Returns silently when no label printer is configured or the polled feed flag is false.
        /// The feed goes through the shared ServidorImpresion printer: polling is paused, the
        /// button disabled, and a one-shot print-end handler attached before Start and Feed so the
        /// end of the job isn't missed.
        /// </summary>
        private void btFeedEtiquetas_Click(object sender, RoutedEventArgs e)
        {
            if (ServidorImpresion.ImpresoraEtiquetas == null || !Impresoras.IsBotonFeedEtiquetasEnabled) return;
            try
            {
                isSendingFeed = true;
                Impresoras.IsBotonFeedEtiquetasEnabled = false;
                ServidorImpresion.ImpresoraEtiquetas.ControlImpresion.OnPrintEnd += ControlImpresionEtiquetas_OnPrintEnd;
                ServidorImpresion.ImpresoraEtiquetas.ControlImpresion.Start("ScalePos_Document");
                ServidorImpresion.ImpresoraEtiquetas.Feed();
            }
            catch (Exception ex)
            {
                // Detaches the handler attached above when Start or Feed throws.
                if (ServidorImpresion.ImpresoraEtiquetas != null && ServidorImpresion.ImpresoraEtiquetas.ControlImpresion != null)
                {
                    ServidorImpresion.ImpresoraEtiquetas.ControlImpresion.OnPrintEnd -= ControlImpresionEtiquetas_OnPrintEnd;
                }
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// One-shot: it detaches itself first. If the popup was closed nothing else is touched;
        /// otherwise polling resumes and the feed button reflects the last polled status of the
        /// popup's label printer, not a new request.
        /// </summary>
        private void ControlImpresionEtiquetas_OnPrintEnd(object sender, PrintStatusEventArgs e)
        {
            ServidorImpresion.ImpresoraEtiquetas.ControlImpresion.OnPrintEnd -= ControlImpresionEtiquetas_OnPrintEnd;
            if (Impresoras == null) return;

            isSendingFeed = false;
            Impresoras.IsBotonFeedEtiquetasEnabled = Impresoras.ImpresoraEtiquetas.Status.IsOnline && !Impresoras.ImpresoraEtiquetas.Status.IsEndOfPaper;
        }

        /// <summary>
        /// Polling is suspended for the length of the synchronous Reset call, and the flag is
        /// cleared in finally even if Reset throws.
        /// </summary>
        private void btResetEtiquetas_Click(object sender, RoutedEventArgs e)
        {
            isReseteando = true;
            try
            {
                Impresoras.ImpresoraEtiquetas.Reset();
                
            }
            catch (Exception ex)
            {
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                isReseteando = false;
            }
        }

        /// <summary>
        /// Calibration needs a configured label printer and the system's default label template,
        /// looked up by IdEtiquetaDefecto with the current online state; a missing one gives a
        /// warning and nothing is sent.
        /// </summary>
        private void btCalibrarEtiquetas_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ServidorImpresion.ImpresoraEtiquetas == null)
                {
                    viewManager.ShowMessageBox(MessageType.Warning, Recursos.Strings.Get("sImpresoraNoConfigurada"));
                    return;
                }
                var serviceSistema = Container.Instance.Get<IDataServiceSistema>();
                var s = serviceSistema.GetSistema();

                var serviceEtiqueta = Container.Instance.Get<IDataServiceEtiqueta>();
                var e1 = serviceEtiqueta.GetPlantilla(s.IdEtiquetaDefecto,ControlConexion.Instance.IsOnLine);
                if (e1 == null)
                {
                    viewManager.ShowMessageBox(MessageType.Warning, Recursos.Strings.Get("sEtiquetaNotConfigured"));
                    return;
                }

                // After the calibrate request, a blank white canvas the size of the template is
                // printed, with the template's forward feed first sent through the shared
                // printer's ApmPrinter.
                Impresoras.ImpresoraEtiquetas.SendCalibrateRequest();
                var cImpresion = new Canvas();
                cImpresion.Width = e1.Width;
                cImpresion.Height = e1.Height;
                cImpresion.Background = Brushes.White;
                HelperImagen.CreateImageFromVisual(cImpresion, e1.Width, e1.Height);

                ((ApmPrinter)ServidorImpresion.ImpresoraEtiquetas.ControlImpresion).SendForwardFeed(e1.ForwardFeed);
                ServidorImpresion.ImpresoraEtiquetas.Imprimir(cImpresion);
            }catch(Exception ex)
            {
                // A connection failure while online switches ControlConexion to offline and
                // returns without a message box; any other error is shown.
                if(ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    return;
                }
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Unlike the label feed, a missing ticket printer shows a warning and the feed flag is not
        /// checked. The rest mirrors it: pause polling, disable the button, attach the one-shot
        /// print-end handler, then Start and Feed.
        /// </summary>
        private void btFeedTiquets_Click(object sender, RoutedEventArgs e)
        {
            if (ServidorImpresion.ImpresoraTiquets == null)
            {
                viewManager.ShowMessageBox(MessageType.Warning, Recursos.Strings.Get("sImpresoraNoConfigurada"));
                return;
            }
            try
            {
                isSendingFeed = true;
                Impresoras.IsBotonFeedTiquetsEnabled = false;
                ServidorImpresion.ImpresoraTiquets.ControlImpresion.OnPrintEnd += ControlImpresionTiquets_OnPrintEnd;
                ServidorImpresion.ImpresoraTiquets.ControlImpresion.Start("ScalePos_Document");
                ServidorImpresion.ImpresoraTiquets.Feed();
            }
            catch (Exception ex)
            {
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// One-shot like the label version, with errors shown in a message box instead of escaping
        /// the event.
        /// </summary>
        private void ControlImpresionTiquets_OnPrintEnd(object sender, PrintStatusEventArgs e)
        {
            try
            {
                ServidorImpresion.ImpresoraTiquets.ControlImpresion.OnPrintEnd -= ControlImpresionTiquets_OnPrintEnd;
                if (Impresoras == null) return;

                isSendingFeed = false;
                Impresoras.IsBotonFeedTiquetsEnabled = Impresoras.ImpresoraTiquets.Status.IsOnline && !Impresoras.ImpresoraTiquets.Status.IsEndOfPaper;
            }
            catch (Exception ex)
            {
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Needs the popup's ticket printer, so once the popup is closed it shows a message
        /// instead. The reset goes through SendResetRequest on that ApmPrinter without pausing
        /// polling.
        /// </summary>
        private void btResetTiquets_Click(object sender, RoutedEventArgs e)
        {
            if ((Impresoras == null) || (Impresoras.ImpresoraTiquets == null))
            {
                viewManager.ShowMessageBox(MessageType.Error, Recursos.Strings.Get("sImpresoraNoConfigurada"));
                return;
            }
            try
            {
                Impresoras.ImpresoraTiquets.SendResetRequest();
            }
            catch (Exception ex)
            {
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Sends a fresh status request to the shared ticket printer, then picks one label: end of
        /// paper wins over offline, so a printer that is both shows the no-paper text. The
        /// ApmPrinter is disposed after the read; with no printer configured it shows disconnected.
        /// </summary>
        private void RefreshStatusImpresoraTiquets()
        {
            if (ServidorImpresion.ImpresoraTiquets != null)
            {
                ((ApmPrinter)ServidorImpresion.ImpresoraTiquets.ControlImpresion).SendStatusRequest();
                if (((ApmPrinter)ServidorImpresion.ImpresoraTiquets.ControlImpresion).Status.IsEndOfPaper)
                {
                    SetEstadoTiquet(false, Recursos.Strings.Get("sSinPapel"));
                }
                else if (!((ApmPrinter)ServidorImpresion.ImpresoraTiquets.ControlImpresion).Status.IsOnline)
                {
                    SetEstadoTiquet(false, Recursos.Strings.Get("sDesconectada"));
                }
                else
                    SetEstadoTiquet(true, Recursos.Strings.Get("sConectada"));

                ((ApmPrinter)ServidorImpresion.ImpresoraTiquets.ControlImpresion).Dispose();
            }
            else
            {
                SetEstadoTiquet(false, Recursos.Strings.Get("sDesconectada"));
            }
        }

        /// <summary>
        /// Same choice as the ticket version but without a status request: it reads whatever Status
        /// the shared label printer already holds.
        /// </summary>
        private void RefreshStatusImpresoraEtiquetas()
        {
            if (ServidorImpresion.ImpresoraEtiquetas != null)
            {
                if (((ApmPrinter)ServidorImpresion.ImpresoraEtiquetas.ControlImpresion).Status.IsEndOfPaper)
                    SetEstadoEtiquetas(false, Recursos.Strings.Get("sSinPapel"));
                else if (!((ApmPrinter)ServidorImpresion.ImpresoraEtiquetas.ControlImpresion).Status.IsOnline)
                    SetEstadoEtiquetas(false, Recursos.Strings.Get("sDesconectada"));
                else
                    SetEstadoEtiquetas(true, Recursos.Strings.Get("sConectada"));
            }
            else
            {
                SetEstadoEtiquetas(false, Recursos.Strings.Get("sDesconectada"));
            }
        }

        /// <summary>
        /// Exactly one of the two text blocks is visible; the text goes only into the visible one,
        /// so the hidden one keeps its old text.
        /// </summary>
        private void SetEstadoTiquet(bool isEnabled, string texto)
        {
            if (isEnabled)
            {
                EstadoTiquetsOnline.Visibility = System.Windows.Visibility.Visible;
                EstadoTiquetsOffline.Visibility = System.Windows.Visibility.Collapsed;
                EstadoTiquetsOnline.Text = texto;
            }
            else
            {
                EstadoTiquetsOnline.Visibility = System.Windows.Visibility.Collapsed;
                EstadoTiquetsOffline.Visibility = System.Windows.Visibility.Visible;
                EstadoTiquetsOffline.Text = texto;
            }
        }

        /// <summary>
        /// Label-printer counterpart of SetEstadoTiquet.
        /// </summary>
        private void SetEstadoEtiquetas(bool isEnabled, string texto)
        {
            if (isEnabled)
            {
                EstadoEtiquetasOnline.Visibility = System.Windows.Visibility.Visible;
                EstadoEtiquetasOffline.Visibility = System.Windows.Visibility.Collapsed;
                EstadoEtiquetasOnline.Text = texto;
            }
            else
            {
                EstadoEtiquetasOnline.Visibility = System.Windows.Visibility.Collapsed;
                EstadoEtiquetasOffline.Visibility = System.Windows.Visibility.Visible;
                EstadoEtiquetasOffline.Text = texto;
            }
        }
    }

    /// <summary>
    /// Binding source for one showing of the popup: the two ApmPrinter instances, the button flags
    /// written by the polling timer and feed handlers, and the label printer settings.
    /// </summary>
    public class ImpresorasSistema : NotifyPropertyClass
    {
        public ApmPrinter ImpresoraTiquets { get; set; }
        public ApmPrinter ImpresoraEtiquetas { get; set; }
        bool isBotonFeedEtiquetasEnabled;
        /// <summary>
        /// Every setter raises PropertyChanged even when the value is unchanged, so each poll
        /// notifies the bindings.
        /// </summary>
        public bool IsBotonFeedEtiquetasEnabled
        {
            get
            {
                return isBotonFeedEtiquetasEnabled;
            }
            set
            {
                isBotonFeedEtiquetasEnabled = value;
                SendPropertyChanged("IsBotonFeedEtiquetasEnabled");
            }
        }

        bool isBotonCalibrarEtiquetasEnabled;
        public bool IsBotonCalibrarEtiquetasEnabled
        {
            get
            {
                return isBotonCalibrarEtiquetasEnabled;
            }
            set
            {
                isBotonCalibrarEtiquetasEnabled = value;
                SendPropertyChanged("IsBotonCalibrarEtiquetasEnabled");
            }
        }

        

        bool isbotonFeedTiquetsEnabled;
        /// <summary>
        /// Starts false on each new instance, so the ticket feed flag stays off until a poll sets
        /// it.
        /// </summary>
        public bool IsBotonFeedTiquetsEnabled
        {
            get
            {
                return isbotonFeedTiquetsEnabled;
            }
            set
            {
                isbotonFeedTiquetsEnabled = value;
                SendPropertyChanged("IsBotonFeedTiquetsEnabled");
            }
        }

        SettingsApmPrinter configuracion;
        /// <summary>
        /// Filled once per showing from SendSettingsRequest on the label printer; null when there
        /// is none.
        /// </summary>
        public SettingsApmPrinter Configuracion
        {
            get
            {
                return configuracion;
            }
            set
            {
                configuracion = value;
                SendPropertyChanged("Configuracion");
            }
        }
        string texto;

        /// <summary>
        /// Raises its change notification on every set, like the other properties.
        /// </summary>
        public string Texto
        {
            get { return texto; }
            set { texto = value; SendPropertyChanged("Texto"); }
        }
    }
}
