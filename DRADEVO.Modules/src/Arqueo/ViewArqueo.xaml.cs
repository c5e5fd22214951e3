/*
 * Runs the Z cash-count screen: it closes the count through the controller's arqueo model, shows
 * the resulting report, switches to a system sales report with a selectable period, and prints the
 * report on display to the ticket printer. The controller is never stored; every access reads it
 * from DataContext, so each handler checks it for null. Closing works in two steps: the click
 * subscribes to the model's completion event and calls CerrarArqueo, then the handler unsubscribes
 * itself and fills the shared VisualizadorInforme. Both print buttons share ImprimirInforme, which
 * prints whatever report the viewer currently holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Base.Informes;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Base;

namespace DRADEVO.Modules.Arqueo
{
    public partial class ViewArqueo : UserControl, IViewArqueo
    {
        #region Constructora
        public ViewArqueo()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            // Reprint stays visible but disabled until a count has closed successfully, and the
            // sales print button appears only once the sales report mode is chosen.
            this.btReimprimirArqueoZ.Visibility = System.Windows.Visibility.Visible;
            this.btReimprimirArqueoZ.IsEnabled = false;
            this.btImprimirVentasSistema.Visibility = System.Windows.Visibility.Collapsed;

            //se asignan los textos
            this.btArqueo.Content = Recursos.Strings.Get("sArqueoZ");
            this.btReimprimirArqueoZ.Content = Recursos.Strings.Get("sReimprimir");
            this.btImprimirVentasSistema.Content = Recursos.Strings.Get("sImprimir");
            this.tbAuroServicio.Text = Recursos.Strings.Get("sAutoServicio");
            this.tbBalanza.Text = Recursos.Strings.Get("sBalanza");
            this.tbEnvasado.Text = Recursos.Strings.Get("sEnvasado");
            this.tbFacturas.Text = Recursos.Strings.Get("sFacturas");
            this.tbNumeroArqueo.Text = Recursos.Strings.Get("sNumeroArqueo");
            this.tbTiquets.Text = Recursos.Strings.Get("sTiquets");
            this.tbVentasAbiertas.Text = Recursos.Strings.Get("sVentasAbiertas");
            this.btInformeSistema.Content = Recursos.Strings.Get("sInformeVentas");
            this.tbPeriodoInformeVentas.Text = Recursos.Strings.Get("sPeriodo");
            this.BarraTitulo.Titulo = Recursos.Strings.Get("sArqueoZ");

        }
        #endregion

        #region Eventos WPF
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Controller != null)
                this.Controller.Close(null);
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Read on every access as a cast of DataContext, so it follows any rebinding and is null
        /// until a DataContext is set.
        /// </summary>
        private IControllerArqueo Controller
        {
            get
            {
                return (IControllerArqueo)this.DataContext;
            }
        }

        /// <summary>
        /// Exposes the root panel's children, the same collection the period selector is added to
        /// and removed from.
        /// </summary>
        public UIElementCollection Children
        {
            get
            {
                return this.root.Children;
            }
        }
        #endregion

        private void btArqueo_Click(object sender, RoutedEventArgs e)
        {
            // Disabling at once stops a second close while the first is pending; the completion
            // handler enables it again only on failure.
            this.btArqueo.IsEnabled = false;
            this.btReimprimirArqueoZ.Visibility = System.Windows.Visibility.Visible;
            this.btImprimirVentasSistema.Visibility = System.Windows.Visibility.Collapsed;
            this.PanelPeriodoInformeVentas.Visibility = System.Windows.Visibility.Collapsed;

            if (this.Controller != null && this.Controller.ModelArqueo != null)
            {
                // The subscription is made before CerrarArqueo so that a completion raised during
                // that call is still handled.
                this.Controller.ModelArqueo.OnArqueoFinalizado += new EventHandler<ArqueoFinalizadoEventArgs>(ModelArqueo_OnArqueoFinalizado);
                this.Controller.ModelArqueo.CerrarArqueo();
            }
        }

        private void ModelArqueo_OnArqueoFinalizado(object sender, ArqueoFinalizadoEventArgs e)
        {
            if (this.Controller == null)
                return;

            // Unsubscribing here limits each click's subscription to one notification, so repeated
            // closes don't run this handler several times.
            if (this.Controller.ModelArqueo != null)
                this.Controller.ModelArqueo.OnArqueoFinalizado -= ModelArqueo_OnArqueoFinalizado;

            if (e.IsOk)
            {
                // The report is built from the just-closed arqueo and its scale number; a null
                // report model leaves the viewer's previous report in place.
                if (this.Controller.ModelInformeArqueo != null)
                    this.VisualizadorInforme.Informe = (Informe)this.Controller.ModelInformeArqueo.GetInforme(this.Controller.ModelArqueo.CurrentArqueo, this.Controller.ModelArqueo.InfoArqueo.NumeroBalanza);

                this.btReimprimirArqueoZ.IsEnabled = true;
                this.btArqueo.IsEnabled = false;
            }
            else
            {
                // On failure the close button comes back for another try and the viewer is
                // cleared, which leaves reprint with nothing to print.
                this.btArqueo.IsEnabled = true;
                this.VisualizadorInforme.Informe = null;
            }            
        }

        private void btInformeSistema_Click(object sender, EventArgs e)
        {
            // Sales mode swaps reprint for the sales print button and reveals the period panel;
            // the report is generated with whatever period the model already holds.
            this.btReimprimirArqueoZ.Visibility = System.Windows.Visibility.Collapsed;
            this.btImprimirVentasSistema.Visibility = System.Windows.Visibility.Visible;
            this.PanelPeriodoInformeVentas.Visibility = System.Windows.Visibility.Visible;

            if (this.Controller == null || this.Controller.ModelInformeVentasSistema == null)
                return;

            this.VisualizadorInforme.Informe = (Informe)this.Controller.ModelInformeVentasSistema.GenerarInforme();
        }

        #region Informe de periodo
        /// <summary>
        /// Non-null only while the selector is on screen; it is reset to null once a period is
        /// picked, so the next lookup click creates a fresh selector.
        /// </summary>
        private IRegionSelectorPeriodo RegionSelectorPeriodo
        {
            get;
            set;
        }

        private void lookUpPeriodoInformeVentas_Click(object sender, EventArgs e)
        {
            // 6.1.2 Si el selector no está cargado...
            if (this.RegionSelectorPeriodo == null)
            {
                // The count region is hidden while the selector occupies the root panel.
                this.RegionArqueo.Visibility = System.Windows.Visibility.Collapsed;
                // 6.1.3 Instanciamos el selector
                this.RegionSelectorPeriodo = new RegionSelectorPeriodo();

                // 6.1.4 Lo añadimos a las regiones
                if (!this.root.Children.Contains(this.RegionSelectorPeriodo as UIElement))
                    this.root.Children.Add(this.RegionSelectorPeriodo as UIElement);

                // 6.1.5 Nos subscribimos al evento
                this.RegionSelectorPeriodo.OnPeriodoSelected += new System.EventHandler<PeriodoSelectedEventArgs>(RegionSelectorPeriodo_OnPeriodoSelected);

                // 6.1.6 Mostramos el selector en modo consultas
                this.RegionSelectorPeriodo.Show(false);
            }           
        }

        /// <summary>
        /// Tears down the selector first and restores the arqueo region, then, unless the choice
        /// was cancelled, passes the chosen start and end dates to the sales model and regenerates
        /// the report.
        /// </summary>
        void RegionSelectorPeriodo_OnPeriodoSelected(object sender, PeriodoSelectedEventArgs e)
        {
            if (this.RegionSelectorPeriodo != null)
            {
                this.RegionArqueo.Visibility = System.Windows.Visibility.Visible;
                this.RegionSelectorPeriodo.OnPeriodoSelected -= new System.EventHandler<PeriodoSelectedEventArgs>(RegionSelectorPeriodo_OnPeriodoSelected);

                if (this.root.Children.Contains(this.RegionSelectorPeriodo as UIElement))
                    this.root.Children.Remove(this.RegionSelectorPeriodo as UIElement);

                this.RegionSelectorPeriodo.OnPeriodoSelected += new System.EventHandler<PeriodoSelectedEventArgs>(RegionSelectorPeriodo_OnPeriodoSelected);
                this.RegionSelectorPeriodo.Hide();
                this.RegionSelectorPeriodo = null;
            }

            if (!e.Cancelled && this.Controller != null && this.Controller.ModelInformeVentasSistema != null)
            {
                this.Controller.ModelInformeVentasSistema.SetPeriodo(e.FechaInicio, e.FechaFin);
                this.VisualizadorInforme.Informe = (Informe)this.Controller.ModelInformeVentasSistema.GenerarInforme();
            }
        }
        #endregion

        private void btReimprimirArqueoZ_Click(object sender, RoutedEventArgs e)
        {
            this.ImprimirInforme();
        }

        private void btImprimirVentasSistema_Click(object sender, RoutedEventArgs e)
        {
            this.ImprimirInforme();
        }

        private void ImprimirInforme()
        {
            // Both a printer and a displayed report are required; if either is missing, nothing is
            // printed.
            Impresora impresora = ServidorImpresion.ImpresoraTiquets;

            if (impresora == null || this.VisualizadorInforme.Informe == null)
                return;

            impresora.Imprimir(this.VisualizadorInforme.Informe);
        }
    }
}
