/*
 * Shows a client list in frameListadoCliente and lets the user filter it or preview it as a
 * report. The current FiltroListadoCliente is kept in filtro, and every change to it (Initialize,
 * the clear button, or an accepted filter dialog) is followed by loading the frame with it and
 * then refreshing the filter caption. The filter and report regions are created on demand and
 * added to RootCanvas, and the main list region is collapsed while either is shown. Their OnClosed
 * handlers unhook the region, remove it, null it and make the list visible again. Closing the
 * title bar is passed on as this control's own OnClosed.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Model.Estadistica;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionListadoCliente : UserControl, IRegionEstadistica, IRegionListadoCliente
    {
        /// <summary>
        /// Current client filter; null until Initialize or the clear button creates it, and
        /// replaced by the dialog's filter only when the two differ.
        /// </summary>
        private FiltroListadoCliente filtro;

        #region Instanciar Interface

        public RegionListadoCliente()
        {
            InitializeComponent();
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            this.BarraTitulo.Titulo = Recursos.Strings.Get("sListadoClientes");
            this.btVerInforme.Content = Recursos.Strings.Get("sPrevisualizarInforme");
            this.tbFiltroCliente.Text = Recursos.Strings.Get("sFiltro");
        }

        /// <summary>
        /// Resolved from DataContext on each read; null when the DataContext is not an
        /// IControllerEstadistica.
        /// </summary>
        public IControllerEstadistica Controller
        {
            get { return this.DataContext as IControllerEstadistica; }
        }

        public IFrameListadoCliente FrameListadoCliente
        {
            get { return frameListadoCliente; }
        }

        /// <summary>
        /// Non-null only while the report preview is on RootCanvas, and it doubles as the flag that
        /// stops a second preview from being built.
        /// </summary>
        public IRegionInformeEstadistica RegionInformeEstadistica
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Plays the same role as RegionInformeEstadistica, for the filter dialog.
        /// </summary>
        public IRegionFiltroListadoCliente RegionFiltroListadoCliente
        {
            get;
            private set;
        }

        /// <summary>
        /// Must run before a filter dialog closes, because that handler compares the dialog's
        /// result against filtro.
        /// </summary>
        public void Initialize()
        {
            this.filtro = new FiltroListadoCliente();
            this.frameListadoCliente.Load(this.filtro);
            RefreshLookUpFiltroCliente(this.filtro);
        }

        // Este método se dispara cuando se hace clic en el botón de cerrar la barra de título
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            this.SendOnClosed();
        }

        public event EventHandler OnClosed;

        /// <summary>
        /// Envia el evento OnClosed si alguien se ha registrado para recibirlo; si no nunca se dispara
        /// </summary>
        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        #endregion

        #region Barra Menús Informes
        // Este método se dispara cuando se pulsa el botón del Menú de 'Ver Informe'
        private void btVerInforme_Click(object sender, RoutedEventArgs e)
        {
            // Only the first click builds the preview; later clicks while it exists just collapse
            // the list again.
            if (this.RegionInformeEstadistica == null)
            {
                this.RegionInformeEstadistica = new RegionInformeEstadistica();
                this.RootCanvas.Children.Add(this.RegionInformeEstadistica as UIElement);
                this.RegionInformeEstadistica.OnClosed += new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);

                // The report is built from the frame's current Source, so it reflects whichever
                // filter was last loaded.
                InformeListadoCliente informe = new InformeListadoCliente(this.FrameListadoCliente.Source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);

                this.RegionInformeEstadistica.ShowPreview(informe, Recursos.Strings.Get("sListadoClientes"));
            }
            this.regionListadoCliente.Visibility = Visibility.Collapsed;
        }

        private void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            // Reverses btVerInforme_Click: it shows the list, unhooks the handler, removes the
            // region from RootCanvas and nulls the property so the next click builds a fresh
            // report.
            this.regionListadoCliente.Visibility = Visibility.Visible;
            this.RegionInformeEstadistica.OnClosed -= new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);
            this.RootCanvas.Children.Remove(this.RegionInformeEstadistica as UIElement);
            this.RegionInformeEstadistica = null;
        }

        private void lookUpFiltro_Click(object sender, EventArgs e)
        {
            this.ShowFiltroCliente();
        }

        private void btQuitarFiltro_Click(object sender, RoutedEventArgs e)
        {
            // Recreated when null so Clear always has an object; after clearing, the frame and
            // caption are refreshed in the same order as in Initialize.
            if (this.filtro == null)
                this.filtro = new FiltroListadoCliente();

            this.filtro.Clear();
            this.FrameListadoCliente.Load(this.filtro);
            RefreshLookUpFiltroCliente(this.filtro);
        }

        #endregion

        #region Filtros

        private void ShowFiltroCliente()
        {
            // At most one filter dialog exists; Inicializar runs after it is added to RootCanvas
            // and before OnClosed is hooked.
            if (this.RegionFiltroListadoCliente == null)
            {
                this.RegionFiltroListadoCliente = new RegionFiltroListadoCliente();
                this.RootCanvas.Children.Add(this.RegionFiltroListadoCliente as UIElement);

                this.RegionFiltroListadoCliente.Inicializar();
                this.RegionFiltroListadoCliente.OnClosed += new EventHandler<RegionFiltroListadoClienteClosed>(RegionFiltroListadoCliente_OnClosed);
            }
            this.regionListadoCliente.Visibility = Visibility.Collapsed;
        }

        void RegionFiltroListadoCliente_OnClosed(object sender, RegionFiltroListadoClienteClosed e)
        {
            // The dialog is torn down before its result is used, so it is gone whether or not a
            // reload follows.
            this.RegionFiltroListadoCliente.OnClosed -= new EventHandler<RegionFiltroListadoClienteClosed>(RegionFiltroListadoCliente_OnClosed);
            this.RootCanvas.Children.Remove(this.RegionFiltroListadoCliente as UIElement);
            this.RegionFiltroListadoCliente = null;
            // Reloads only for an accepted dialog whose filter differs from the current one;
            // reopening the dialog and accepting the same criteria leaves the frame untouched.
            if (!e.IsCancelled && !this.filtro.AreEquals(e.Filtro) )
            {
                this.filtro = e.Filtro;
                this.FrameListadoCliente.Load(this.filtro);
                RefreshLookUpFiltroCliente(this.filtro);
            }

            this.regionListadoCliente.Visibility = Visibility.Visible;
        }


        private void RefreshLookUpFiltroCliente(FiltroListadoCliente filtro)
        {
            // A null or empty filter resets the text to the generic filter label and blanks the
            // caption.
            if (filtro != null && !filtro.IsEmpty)
            {
                this.tbFiltroCliente.Text = filtro.CaptionFiltro;
                // The caption shows one criterion by priority: phone, then NIF, then postal code.
                // For example, a filter with no phone but with both NIF and postal code set shows
                // the NIF. If none of the three is set, the caption keeps its previous text.
                if (!string.IsNullOrEmpty(filtro.Telefono))
                {
                    lookUpFiltro.Caption = filtro.Telefono;
                }
                else if (!string.IsNullOrEmpty(filtro.NIF))
                {
                    lookUpFiltro.Caption = filtro.NIF;
                }
                else if(!string.IsNullOrEmpty(filtro.CodigoPostal))
                {
                    lookUpFiltro.Caption = filtro.CodigoPostal;
                }
            }
            else
            {
                this.tbFiltroCliente.Text = Recursos.Strings.Get("sFiltro"); ;
                lookUpFiltro.Caption = "";
            }
        }

        #endregion
    }
}
