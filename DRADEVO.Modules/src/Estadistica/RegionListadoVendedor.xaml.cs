/*
 * Shows a list of sellers bound to a SourceListadoVendedor, lets the user re-sort it by code, name
 * or registration password, and opens a report preview built from that list. The source is created
 * and bound in the constructor but only filled when Initialize builds a new filter and loads it,
 * so Initialize must run before the list shows data. While a preview is open it replaces the list
 * in the same canvas; when the preview reports closing it is removed and the list reappears.
 * Closing the title bar raises OnClosed to the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Recursos;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionListadoVendedor : UserControl, IRegionEstadistica
    {
        /// <summary>
        /// Null until Initialize runs; each call to Initialize replaces it with a new default
        /// filter.
        /// </summary>
        private FiltroListadoVendedor filtro;
        private SourceListadoVendedor source;

        public IControllerEstadistica Controller
        {
            // Returns null when the DataContext is not an IControllerEstadistica.
            get { return this.DataContext as IControllerEstadistica; }
        }

        /// <summary>
        /// Non-null only while a preview is open; btVerInforme_Click uses it as a guard against
        /// opening a second one.
        /// </summary>
        public IRegionInformeEstadistica RegionInformeEstadistica { get; private set; }        

        public RegionListadoVendedor()
        {            
            InitializeComponent();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.source = new SourceListadoVendedor();
            // ItemsSource is set once here, and later Load and Sort calls act on this same object.
            this.ListBoxVendedores.ItemsSource = this.source;
            
            this.btCodigo.Click += new RoutedEventHandler(btCodigo_Click);
            this.btNombre.Click += new RoutedEventHandler(btNombre_Click);
            this.btPasswordRegistro.Click += new RoutedEventHandler(btPasswordRegistro_Click);

            this.BarraTitulo.Titulo = Strings.Get("sListadoVendedores");
            this.btVerInforme.Content = Strings.Get("sPrevisualizarInforme");
            this.btCodigo.Content = Strings.Get("sCodigo");
            this.btNombre.Content = Strings.Get("sNombre");
            this.btPasswordRegistro.Content = Strings.Get("sPasswordRegistro");
        }        

        public void Initialize()
        {
            this.filtro = new FiltroListadoVendedor();
            this.source.Load(this.filtro);
        }

        void BarraTitulo_OnClose(object sender, EventArgs e) {
            SendOnClosed();
        }
        
        void btNombre_Click(object sender, RoutedEventArgs e)
        {
            if (this.source != null)
            {
                this.source.Sort(SourceListadoVendedor.SortType.Nombre);
            }
        }

        void btCodigo_Click(object sender, RoutedEventArgs e)
        {
            if (this.source != null) {
                this.source.Sort(SourceListadoVendedor.SortType.Codigo);
            }
        }

        void btPasswordRegistro_Click(object sender, RoutedEventArgs e) {
            if (this.source != null) {
                this.source.Sort(SourceListadoVendedor.SortType.Password);
            }
        }

        private void btVerInforme_Click(object sender, RoutedEventArgs e)
        {
            // A second click while a preview is open does nothing.
            if (this.RegionInformeEstadistica == null)
            {
                // Collapsing the list leaves only the preview visible in the canvas.
                this.regionListadoVendedor.Visibility = Visibility.Collapsed;
                this.RegionInformeEstadistica = new RegionInformeEstadistica();
                if (!this.CanvasRoot.Children.Contains(this.RegionInformeEstadistica as UIElement))
                {
                    this.CanvasRoot.Children.Add(this.RegionInformeEstadistica as UIElement);
                }
                this.RegionInformeEstadistica.OnClosed += new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);

                InformeListadoVendedor inf = new InformeListadoVendedor(this.source, 1000, ExternalPrinterConfiguration.IsDefaultReportPrinter);
                
                this.RegionInformeEstadistica.ShowPreview(inf, Strings.Get("sListadoVendedores"));
            }
        }

        void RegionInformeEstadistica_OnClosed(object sender, EventArgs e)
        {
            this.regionListadoVendedor.Visibility = Visibility.Visible;
            if (this.RegionInformeEstadistica != null)
            {
                // Removing with a new delegate works because delegates with the same target and
                // method compare equal.
                this.RegionInformeEstadistica.OnClosed -= new EventHandler<EventArgs>(RegionInformeEstadistica_OnClosed);
                if (this.CanvasRoot.Children.Contains(this.RegionInformeEstadistica as UIElement))
                {
                    this.CanvasRoot.Children.Remove(this.RegionInformeEstadistica as UIElement);
                }
                // Clearing the reference lets the next click open a fresh preview.
                this.RegionInformeEstadistica = null;
            }
        }

        public event EventHandler OnClosed;
        /// <summary>
        /// With no subscribers the event is simply not raised.
        /// </summary>
        void SendOnClosed() { if (OnClosed != null) { OnClosed(this, new EventArgs()); } }
    }
}
