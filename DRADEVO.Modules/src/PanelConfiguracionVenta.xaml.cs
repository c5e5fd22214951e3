/*
 * Lets the user configure one sale type (TipoVenta). The constructor fills the localized texts.
 * Initialize binds the panel to a TipoVenta, subscribes to its PropertyChanged and starts both
 * diagram panels. It also uses IdTipoVenta to choose which sections show, and the object's print
 * flags to choose which design and printer lookups show. After binding, any property change on
 * that object refreshes the lookups and restarts the diagrams. The click handlers change no data
 * themselves: they turn the clicked control into a TipoSeleccionDocumento and raise a public
 * event, so the host performs the selection or deletion.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// User control para la configuración del tipo de venta
    /// </summary>
    public partial class PanelConfiguracionVenta : UserControl
    {
        #region Variables Privadas
        /// <summary>
        /// Sale type being edited. It is null until Initialize runs, and RefreshVisibilityLookUps
        /// reads it without a null check, so nothing may refresh the panel before Initialize.
        /// </summary>
        private TipoVenta currentTipoVenta = null;
        #endregion

        #region Eventos Públicos
        /// <summary>
        /// Raised with empty EventArgs when the default family selector is clicked; the host
        /// decides which family to apply.
        /// </summary>
        public event EventHandler OnSeleccionarFamilia;
        /// <summary>
        /// Raised when a design lookup is clicked. The args say which document is meant: line
        /// label, total label or ticket.
        /// </summary>
        public event EventHandler<SeleccionDocumentoEventArgs> OnSeleccionDocumento;
        /// <summary>
        /// Raised when one of the three design buttons is clicked, to clear the chosen design for
        /// the matching document.
        /// </summary>
        public event EventHandler<SeleccionDocumentoEventArgs> OnBorradoDocumento;
        /// <summary>
        /// Raised when a printer lookup is clicked. It uses the same args type, so the host knows
        /// which document the printer is for.
        /// </summary>
        public event EventHandler<SeleccionDocumentoEventArgs> OnSeleccionTipoImpresora;
        #endregion

        #region Constructores
        public PanelConfiguracionVenta()
        {
            // Must run before the text assignments below, because the named controls only exist
            // once the XAML is loaded.
            InitializeComponent();

            this.tbProcesoTotal.Text = Strings.Get("sProcesoTotal");
            this.tbProcesoVentaArticulo.Text = Strings.Get("sProcesoVentaArticulo");
            
            this.checkImprimirEtiqueta.Content = Strings.Get("sImprimirEtiquetaArticulo");
            // The line label, total label and ticket sections each reuse the same "sDiseno" and
            // "sImpresora" texts for their own label pair.
            this.labelDisenyEtiquetaLinea.Text = Strings.Get("sDiseno");
            this.labelPrinterEtiquetaLinea.Text = Strings.Get("sImpresora");

            this.labelFamiliaDefecto.Text = Strings.Get("sFamiliaMostrarPantalla");

            this.CheckCobrar.Content = Strings.Get("sCobrarVenta");
            this.CheckImprimirTiquet.Content = Strings.Get("sImprimirTiquet");
            this.labelPrinterTiquetTotal.Text = Strings.Get("sImpresora");

            this.checkEtiquetaTotal.Content = Strings.Get("sImprimirEtiquetaTotal");
            this.labelDisenyEtiquetaTotal.Text = Strings.Get("sDiseno");

            this.labelDisenyTiquetTotal.Text = Strings.Get("sDiseno");

            this.labelPrinterEtiquetaTotal.Text = Strings.Get("sImpresora");

            this.CheckAbrirCajon.Content = Strings.Get("sAbrirCajonAlCobrar");
        }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Actualiza la visibilidad de los lookups deppendiendo de los check
        /// </summary>
        private void RefreshVisibilityLookUps()
        {
            // Each of three flags on the sale type drives a group of five controls: the design
            // label and lookup, the printer label and lookup, and the design button. For example,
            // if Venta_ImprimirEtiqueta is false, all five line-label controls collapse.
            // Collapsed, rather than Hidden, frees their layout space.
            Visibility visibEtiquetaPrint = (this.currentTipoVenta.Venta_ImprimirEtiqueta ? Visibility.Visible : Visibility.Collapsed);
            this.labelDisenyEtiquetaLinea.Visibility = visibEtiquetaPrint;
            this.lookUpDisenyEtiquetaLinea.Visibility = visibEtiquetaPrint;
            this.labelPrinterEtiquetaLinea.Visibility = visibEtiquetaPrint;
            this.lookUpPrinterEtiquetaLinea.Visibility = visibEtiquetaPrint;
            this.btDisenyEtiquetaLinea.Visibility = visibEtiquetaPrint;

            Visibility visibTiquetPrint = (this.currentTipoVenta.Total_ImprimirTiquet ? Visibility.Visible : Visibility.Collapsed);
            this.labelDisenyTiquetTotal.Visibility = visibTiquetPrint;
            this.lookUpDisenyTiquetTotal.Visibility = visibTiquetPrint;
            this.labelPrinterTiquetTotal.Visibility = visibTiquetPrint;
            this.lookUpPrinterTiquetTotal.Visibility = visibTiquetPrint;
            this.btDisenyTiquetTotal.Visibility = visibTiquetPrint;

            Visibility visibEtiquetaTotal = (this.currentTipoVenta.Total_ImprimirEtiqueta ? Visibility.Visible : Visibility.Collapsed);
            this.labelDisenyEtiquetaTotal.Visibility = visibEtiquetaTotal;
            this.lookUpDisenyEtiquetaTotal.Visibility = visibEtiquetaTotal;
            this.labelPrinterEtiquetaTotal.Visibility = visibEtiquetaTotal;
            this.lookUpPrinterEtiquetaTotal.Visibility = visibEtiquetaTotal;
            this.btDisenyEtiquetaTotal.Visibility = visibEtiquetaTotal;
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Binds the panel to tipoVenta, which must not be null because the subscription below
        /// dereferences it. The method can be called again to switch to another sale type.
        /// </summary>
        public void Initialize(TipoVenta tipoVenta)
        {
            if (this.currentTipoVenta != null)
            {
                // Detaches from the previous object, so its later changes no longer refresh this
                // panel. Calling Initialize twice with the same object therefore still leaves
                // exactly one subscription.
                this.currentTipoVenta.PropertyChanged -= new PropertyChangedEventHandler(tipoVenta_PropertyChanged);
            }

            this.currentTipoVenta = tipoVenta;
            this.currentTipoVenta.PropertyChanged += new PropertyChangedEventHandler(tipoVenta_PropertyChanged);

            // Both diagram panels get the same sale type. They are restarted again on every
            // property change.
            this.PanelDiagramaVenta.Initialize(tipoVenta);
            this.PanelDiagramaTotal.Initialize(tipoVenta);

            // Chooses the visible sections by sale type id. An id not listed here, such as 6,
            // changes no section visibility, so the sections keep whatever they showed before.
            // Every listed case collapses PanelFamiliaDefecto.
            switch (tipoVenta.IdTipoVenta)
            {
                case 1://Venta de tienda
                    PanelEtiquetaArticulo.Visibility = Visibility.Collapsed;

                    tbProcesoTotal.Visibility = Visibility.Visible;
                    PanelDiagramaTotal.Visibility = Visibility.Visible;
                    CheckCobrar.Visibility = Visibility.Visible;
                    CheckAbrirCajon.Visibility = Visibility.Visible;
                    PanelTiquetTotal.Visibility = Visibility.Visible;
                    PanelEtiquetaTotal.Visibility = Visibility.Collapsed;

                    PanelFamiliaDefecto.Visibility = Visibility.Collapsed;
                    break;
                case 2://venta diferida
                    PanelEtiquetaArticulo.Visibility = Visibility.Visible;

                    tbProcesoTotal.Visibility = Visibility.Visible;
                    PanelDiagramaTotal.Visibility = Visibility.Visible;
                    CheckCobrar.Visibility = Visibility.Visible;
                    CheckAbrirCajon.Visibility = Visibility.Visible;
                    PanelTiquetTotal.Visibility = Visibility.Visible;
                    PanelEtiquetaTotal.Visibility = Visibility.Visible;

                    PanelFamiliaDefecto.Visibility = Visibility.Collapsed;
                    break;
                // Reservations hide the total process text, its diagram and the charge and drawer
                // checks, but keep the ticket and total label panels.
                case 3://reservas
                    PanelEtiquetaArticulo.Visibility = Visibility.Collapsed;

                    tbProcesoTotal.Visibility = Visibility.Collapsed;
                    PanelDiagramaTotal.Visibility = Visibility.Collapsed;
                    CheckCobrar.Visibility = Visibility.Collapsed;
                    CheckAbrirCajon.Visibility = Visibility.Collapsed;
                    PanelTiquetTotal.Visibility = Visibility.Visible;
                    PanelEtiquetaTotal.Visibility = Visibility.Visible;

                    PanelFamiliaDefecto.Visibility = Visibility.Collapsed;
                    break;
                case 4://precompte
                    PanelEtiquetaArticulo.Visibility = Visibility.Collapsed;

                    tbProcesoTotal.Visibility = Visibility.Visible;
                    PanelDiagramaTotal.Visibility = Visibility.Visible;
                    CheckCobrar.Visibility = Visibility.Visible;
                    CheckAbrirCajon.Visibility = Visibility.Visible;
                    PanelTiquetTotal.Visibility = Visibility.Visible;
                    PanelEtiquetaTotal.Visibility = Visibility.Collapsed;

                    PanelFamiliaDefecto.Visibility = Visibility.Collapsed;
                    break;
                case 5://Venta de Comandas
                    PanelEtiquetaArticulo.Visibility = Visibility.Visible;

                    tbProcesoTotal.Visibility = Visibility.Visible;
                    PanelDiagramaTotal.Visibility = Visibility.Visible;
                    CheckCobrar.Visibility = Visibility.Collapsed;
                    CheckAbrirCajon.Visibility = Visibility.Collapsed;
                    PanelTiquetTotal.Visibility = Visibility.Collapsed;
                    PanelEtiquetaTotal.Visibility = Visibility.Visible;

                    PanelFamiliaDefecto.Visibility = Visibility.Collapsed;
                    break;
                // New comanda keeps only the article label panel; every total-related section is
                // collapsed.
                case 7://Nueva comanda
                    PanelEtiquetaArticulo.Visibility = Visibility.Visible;

                    tbProcesoTotal.Visibility = Visibility.Collapsed;
                    PanelDiagramaTotal.Visibility = Visibility.Collapsed;
                    CheckCobrar.Visibility = Visibility.Collapsed;
                    CheckAbrirCajon.Visibility = Visibility.Collapsed;
                    PanelTiquetTotal.Visibility = Visibility.Collapsed;
                    PanelEtiquetaTotal.Visibility = Visibility.Collapsed;

                    PanelFamiliaDefecto.Visibility = Visibility.Collapsed;
                    break;
            }

            // Runs for every id, including unlisted ones, so the lookups always match the current
            // print flags.
            this.RefreshVisibilityLookUps();
        }
        #endregion

        #region Eventos Privados

        /// <summary>
        /// Reacts the same way to any property, whichever one changed, and reads currentTipoVenta
        /// rather than sender. The id switch is not repeated, so a changed IdTipoVenta only affects
        /// the sections on the next Initialize call.
        /// </summary>
        private void tipoVenta_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshVisibilityLookUps();
            this.PanelDiagramaVenta.Initialize(this.currentTipoVenta);
            this.PanelDiagramaTotal.Initialize(this.currentTipoVenta);
        }

        /// <summary>
        /// Click para borrar el lookup del documento seleccionado.
        /// </summary>
        private void BorrarDocumentoClick(object sender, EventArgs e)
        {
            // Defaults to Tiquet, so a sender that is not one of the three design buttons is
            // reported as a ticket.
            TipoSeleccionDocumento tipo = TipoSeleccionDocumento.Tiquet;

            if (sender == this.btDisenyEtiquetaLinea)
            {
                tipo = TipoSeleccionDocumento.EtiquetaLinea;
            }
            else if (sender == this.btDisenyEtiquetaTotal)
            {
                tipo = TipoSeleccionDocumento.EtiquetaTotal;
            }
            else if (sender == this.btDisenyTiquetTotal)
            {
                tipo = TipoSeleccionDocumento.Tiquet;
            }
            // With no subscriber the click has no effect.
            if (OnBorradoDocumento != null)
            {
                OnBorradoDocumento(this, new SeleccionDocumentoEventArgs(tipo));
            }
        }

        /// <summary>
        /// Click para seleccionar el documento que queremos mostrar.
        /// </summary>
        private void SeleccionarDocumentoClick(object sender, EventArgs e)
        {
            // Same mapping as the delete handler, but keyed on the design lookups instead of the
            // buttons; any other sender is reported as Tiquet.
            TipoSeleccionDocumento tipo = TipoSeleccionDocumento.Tiquet;

            if (sender == this.lookUpDisenyEtiquetaLinea)
            {
                tipo = TipoSeleccionDocumento.EtiquetaLinea;
            }
            else if (sender == this.lookUpDisenyEtiquetaTotal)
            {
                tipo = TipoSeleccionDocumento.EtiquetaTotal;
            }
            else if (sender == this.lookUpDisenyTiquetTotal)
            {
                tipo = TipoSeleccionDocumento.Tiquet;
            }
            if (OnSeleccionDocumento != null)
            {
                OnSeleccionDocumento(this, new SeleccionDocumentoEventArgs(tipo));
            }
        }

        /// <summary>
        /// Click para seleccionar la impresora que queremos usar.
        /// </summary>
        private void SeleccionarTipoImpresoraClick(object sender, EventArgs e)
        {
            // Keyed on the printer lookups. Each lookup maps to the document of its section, and
            // any other sender falls back to Tiquet.
            TipoSeleccionDocumento tipo = TipoSeleccionDocumento.Tiquet;

            if (sender == this.lookUpPrinterTiquetTotal)
            {
                tipo = TipoSeleccionDocumento.Tiquet;
            }
            else if (sender == this.lookUpPrinterEtiquetaLinea)
            {
                tipo = TipoSeleccionDocumento.EtiquetaLinea;
            }
            else if (sender == this.lookUpPrinterEtiquetaTotal)
            {
                tipo = TipoSeleccionDocumento.EtiquetaTotal;
            }
            if (OnSeleccionTipoImpresora != null)
            {
                OnSeleccionTipoImpresora(this, new SeleccionDocumentoEventArgs(tipo));
            }
        }

        /// <summary>
        /// Click para seleccionar una familia de Artículos.
        /// </summary>
        private void SeleccionarFamiliaClick(object sender, EventArgs e)
        {
            // Carries no document type, since only one family selector exists.
            if (OnSeleccionarFamilia != null)
            {
                OnSeleccionarFamilia(this, new EventArgs());
            }
        }
        #endregion
    }
}
