/*
 * A report preview screen lets the user print the report or cancel printing. ShowPreview must run
 * before the print button is used, because the print handler reads the report it stores. On Loaded
 * the region picks the external printer or the ticket printer from configuration and subscribes to
 * its events, and Unloaded unsubscribes and drops that printer. The isPrinting flag is set when
 * printing starts and cleared by failure, cancel, error or the printer's own state change. While
 * it is set, the title bar refuses to close the region; otherwise closing raises OnClosed so the
 * owner can remove the view.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Base.Informes;
using DRADEVO.Controls;
using DRADEVO.Model.Estadistica;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Interaction logic for RegionInformeEstadistica.xaml
    /// </summary>
    public partial class RegionInformeEstadistica : UserControl, IRegionInformeEstadistica
    {
        /// <summary>
        /// Raised only when a title bar close is accepted, that is, while nothing is printing.
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;

        private IInformeEstadistica informe;
        private Impresora impresora;
        /// <summary>
        /// Set as soon as printing starts. It is reset on a failed or throwing print, on cancel, on
        /// a printer error event, or when the printer reports it has stopped.
        /// </summary>
        private bool isPrinting = false;

        public RegionInformeEstadistica()
        {
            InitializeComponent();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            Loaded += RegionInformeEstadistica_Loaded;
            Unloaded += RegionInformeEstadistica_Unloaded;

            BarraTitulo.Titulo = Recursos.Strings.Get("sInforme");
            btImprimir.Content = Recursos.Strings.Get("sImprimir");
            btCancelarImpresion.Content = Recursos.Strings.Get("sCancelar");
        }

        void RegionInformeEstadistica_Loaded(object sender, RoutedEventArgs e)
        {
            // The printer is chosen again on every load, so a configuration change takes effect
            // the next time the region is shown. Either printer may be null, and then the print
            // button does nothing.
            impresora = ExternalPrinterConfiguration.IsDefaultReportPrinter ?
                ServidorImpresion.ImpresoraExterna : ServidorImpresion.ImpresoraTiquets;

            if (impresora != null)
            {
                impresora.OnIsImpriendoChanged += impresora_OnIsImpriendoChanged;
                // Error events are hooked only for this printer type. Unloaded repeats the same
                // check so subscribing and unsubscribing stay paired.
                if (impresora.IsImpresoraEpelsa)
                {
                    impresora.OnError += impresora_OnError;
                }
            }
            // Sets the button states immediately instead of waiting for the first printing-state
            // event.
            RefreshBotonCancelarImpresion();
        }

        void RegionInformeEstadistica_Unloaded(object sender, RoutedEventArgs e)
        {
            if (impresora != null)
            {
                impresora.OnIsImpriendoChanged -= impresora_OnIsImpriendoChanged;
                if (impresora.IsImpresoraEpelsa)
                {
                    impresora.OnError -= impresora_OnError;
                }
            }
            impresora = null;
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (isPrinting)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                // While printing, the user gets a message popup and the region stays open.
                viewManager.ShowMessagePopup(Recursos.Strings.Get("sEspereAQueFinaliceImpresion"), 3);
            }
            else
            {
                SendOnClosed();
            }
        }

        public void ShowPreview(IInformeEstadistica informe, string titulo)
        {
            BarraTitulo.Titulo = titulo;
            ShowPreview(informe);
        }

        public void ShowPreview(IInformeEstadistica informe)
        {
            this.informe = informe;
            // A4 reports get a wide 820x640 viewer at x=10. Other reports get a narrow 360x640
            // viewer at x=320. Both viewers sit at y=100.
            if (this.informe.IsInformePapelA4)
            {
                Canvas.SetTop(RegionVisualizadorInforme, 100);
                Canvas.SetLeft(RegionVisualizadorInforme, 10);
                RegionVisualizadorInforme.Width = 820;
                RegionVisualizadorInforme.Height = 640;
            }
            else
            {
                Canvas.SetTop(RegionVisualizadorInforme, 100);
                Canvas.SetLeft(RegionVisualizadorInforme, 320);
                RegionVisualizadorInforme.Width = 360;
                RegionVisualizadorInforme.Height = 640;
            }
            VisualizadorTiquet.Visualizar(this.informe as Informe);
        }

        private void btImprimir_Click(object sender, RoutedEventArgs e)
        {
            if (impresora == null)
                return;

            isPrinting = true;
            try
            {
                // For this printer type the status is checked before sending. A bad status shows
                // an out-of-paper or off-line warning and prints nothing. The cast to ApmPrinter,
                // if it fails, ends up in the catch below, which clears the flag.
                if (impresora.IsImpresoraEpelsa && !impresora.ControlImpresion.IsStatusOk())
                {
                    isPrinting = false;
                    string mensaje = ((ApmPrinter)impresora.ControlImpresion).Status.IsEndOfPaper
                        ? Recursos.Strings.Get("sImpresoraOutOfPaper")
                        : Recursos.Strings.Get("sImpresoraOffLine");

                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(DRADEVO.Base.MessageType.Warning, mensaje);
                }
                else
                {
                    // The printer receives the report returned by GetInformeImpresion on the
                    // previewed report, not the preview object itself.
                    IInformeEstadistica informeImpresion = informe.GetInformeImpresion();
                    bool printerResult = impresora.Imprimir(informeImpresion as Informe, false);
                    // A false result clears the flag at once. On true the flag stays set until the
                    // printer's state-change or error event clears it.
                    if (!printerResult)
                        isPrinting = false;
                }
            }
            catch
            {
                // Any exception clears the flag so the region can still be closed.
                isPrinting = false;
            }
        }

        private void btCancelarImpresion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (impresora != null)
                {
                    // The button is disabled while the queue is purged. The finally block clears
                    // isPrinting even if the purge throws.
                    btCancelarImpresion.IsEnabled = false;
                    impresora.EliminarTrabajosColaImpresion();
                    btCancelarImpresion.IsEnabled = false;
                }
            }
            catch { }
            finally
            {
                isPrinting = false;
            }
        }

        void impresora_OnIsImpriendoChanged(object sender, EnabledChangedEventArgs e)
        {
            // Recomputed from the printer's own state rather than toggled, so the flag follows
            // what the printer reports.
            isPrinting = (impresora != null && impresora.IsPrinting);
            RefreshBotonCancelarImpresion();
        }

        private void RefreshBotonCancelarImpresion()
        {
            // With a printer present, cancel is enabled only while printing and print only while
            // idle. With no printer, print stays enabled (its click returns early) and cancel
            // stays disabled.
            btCancelarImpresion.IsEnabled = impresora != null && impresora.IsPrinting;
            btImprimir.IsEnabled = (impresora == null || !impresora.IsPrinting);
        }

        void impresora_OnError(object sender, DRADEVO.Base.Dispositivos.ErrorDispositivoEventArgs e)
        {
            try
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(DRADEVO.Base.MessageType.Warning, Recursos.Strings.Get("sErrorImpresora"), e.Message);
            }
            catch { }
            finally
            {
                // Any reported error ends the printing state, even if showing the message itself
                // fails.
                isPrinting = false;
            }
        }

        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }
    }
}
