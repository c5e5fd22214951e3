/*
 * Editor for a receipt template. It lists the template's elements in a draggable viewer, edits the
 * selected element in a side panel, and previews the result by rendering a fixed sample sale with
 * the current template. Ficha must be assigned before Initialize, because Initialize, the event
 * handlers and RefreshTiquet all read it. Adding, deleting, reordering or editing an element ends
 * in RefreshTiquet, which builds a new InformeTiquet from the sample document and the current
 * template. The sample document is built once, in the constructor, and is reused for every
 * preview.
 */
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Model.Informes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRADEVO.Modules.Configuracion
{
    public partial class TabConfiguracionPlantillaTiquet : UserControl
    {
        /// <summary>
        /// Source of the template being edited and of its element list; it is null until the Ficha
        /// setter runs.
        /// </summary>
        private FichaPlantillaTiquet ficha;
        private InformeTiquet informe;
        /// <summary>
        /// Sample sale rendered by every preview; it is never rebuilt after construction.
        /// </summary>
        private Documento documentoTest;

        public TabConfiguracionPlantillaTiquet()
        {
            this.InitializeComponent();
            
            this.btNuevo.Content = (object)Recursos.Strings.Get("sNuevoElemento");
            this.btNuevo.Click += new RoutedEventHandler(this.btNuevo_Click);
            this.PopupNuevoElemento.OnTipoElementoSelected += new ItemSelectedEventHandler(this.PopupNuevoElemento_OnTipoElementoSelected);

            this.viewerElementos.PanelDragDrop.OnItemsPositionChanged += new ItemsPositionChangedEventHandler(this.PanelDragDrop_OnItemsPositionChanged);
            this.viewerElementos.ItemSeleccionado += new ItemSelectedEventHandler(this.viewerElementos_ItemSeleccionado);
            this.PanelEditorElemento.ElementoTiquetChanged += new EventHandler(this.PanelEditorElemento_ElementoTiquetChanged);
            // Builds the sample in the constructor so it exists before the first RefreshTiquet;
            // this resolves IDataServiceSistema from the container at construction time.
            this.GenerarDocumentoTest();
        }

        public FichaPlantillaTiquet Ficha
        {
            get { return this.ficha; }
            set { this.ficha = value; }
        }

        /// <summary>
        /// Binds the viewer to the template's elements, hides the editor panels and draws the first
        /// preview; requires Ficha to be set.
        /// </summary>
        public void Initialize()
        {
            this.viewerElementos.ItemsSource = (IVirtualSource)this.ficha.SourceElementos;
            this.PanelEditorElemento.HidePanels();
            this.RefreshTiquet();
        }

        /// <summary>
        /// Each panel is 190 units shorter while the on-screen keyboard is visible; for example,
        /// the viewer goes from 570 to 380 and the preview from 600 to 410.
        /// </summary>
        public void ChangeView(bool isTecladoVisible)
        {
            if (isTecladoVisible)
            {
                ((FrameworkElement)this.viewerElementos).Height = 380.0;
                this.PanelVisualizadorTiquet.Height = 410.0;
                this.PanelEditorElemento.Height = 400.0;
            }
            else
            {
                ((FrameworkElement)this.viewerElementos).Height = 570.0;
                this.PanelVisualizadorTiquet.Height = 600.0;
                this.PanelEditorElemento.Height = 590.0;
            }
        }

        private void btNuevo_Click(object sender, RoutedEventArgs e)
        {
            this.PopupNuevoElemento.Show(this.ficha.CurrentPlantilla.Elementos);
        }

        private void PopupNuevoElemento_OnTipoElementoSelected(object sender, ItemSelectedEventArgs e)
        {
            // The chosen Comando's Id selects the element type. The new element opens directly in
            // the editor, and then the preview is redrawn.
            ElementoTiquet newElementoTiquet = this.ficha.AddElemento((e.Value as Comando).Id);
            this.PanelEditorElemento.Initialize(newElementoTiquet);
            this.RefreshTiquet();
        }

        private void PanelDragDrop_OnItemsPositionChanged(object sender, ItemsPositionChangedEventArgs e)
        {
            // Los elementos ya llevan su nueva Posicion: la plantilla queda modificada para guardarla.
            this.ficha.Current.IsModified = true;
            this.RefreshTiquet();
        }

        private void viewerElementos_ItemSeleccionado(object sender, ItemSelectedEventArgs e)
        {
            // A click on the delete panel removes the element; a click anywhere else only loads it
            // into the editor.
            if (e.NameSelectedPanel == "PanelBorrar")
            {
                // The position is read before removal, so the nearest remaining element can be
                // looked up around the same spot.
                int posicion = (e.Value as ElementoTiquet).Posicion;
                // Any drag in progress is cancelled before the element leaves the source.
                this.viewerElementos.PanelDragDrop.CancelarDragDrop();
                this.ficha.RemoveElemento(e.Value as ElementoTiquet);
                // When no element is left near that position (for example, the template is now
                // empty), the editor is not re-initialised.
                ElementoTiquet elementoTiquet = this.ficha.SourceElementos.GetElementoMasCercano(posicion);
                if (elementoTiquet != null)
                    this.PanelEditorElemento.Initialize(elementoTiquet);
                this.RefreshTiquet();
            }
            else
                this.PanelEditorElemento.Initialize(e.Value as ElementoTiquet);
        }

        private void PanelEditorElemento_ElementoTiquetChanged(object sender, EventArgs e)
        {
            this.RefreshTiquet();
        }

        /// <summary>
        /// Builds a new report object on each call instead of updating the old one; it is public so
        /// callers can force a redraw after changing the template.
        /// </summary>
        public void RefreshTiquet()
        {
            this.informe = new InformeTiquet(this.documentoTest, this.ficha.CurrentPlantilla);
            this.VisualizadorTiquet.Informe = (Informe)this.informe;
        }
        
        private void GenerarDocumentoTest()
        {
            IDataServiceSistema instance = Container.Instance.Get<IDataServiceSistema>();

            this.documentoTest = new Documento();
            // The sample follows the configured training mode, so the preview shows what a real
            // receipt in that mode would show.
            this.documentoTest.ModoTraining = HelperConfigManager.UseTrainingMode;
            this.documentoTest.ImpuestosIncluidos = instance.GetImpuestosIncluidos();
            this.documentoTest.Moneda = instance.GetMonedaSistema();
            // The exchange currency equals the document currency, so the sample involves no
            // conversion.
            this.documentoTest.MonedaCambio = this.documentoTest.Moneda;
            this.documentoTest.IdSeccion = instance.GetIdSeccionDefectoTerminal();
            this.documentoTest.Numero = 57;
            this.documentoTest.NumeroTerminal = 1;
            this.documentoTest.Fecha = DateTime.Today;
            this.documentoTest.Hora = HelperHora.TimeToIdHora(DateTime.Now);

            LineaDocumento lineaDocumento1 = new LineaDocumento();
            lineaDocumento1.Descripcion = Recursos.Strings.Get("sArticuloPorPeso");
            lineaDocumento1.IsVentaPorPeso = true;
            lineaDocumento1.Peso = 0.895M;
            lineaDocumento1.Precio = 2.30M;
            // When prices include taxes, the rounded amount goes to ImporteConImpuestos; otherwise
            // it goes to Importe. Rounding uses the currency's decimals, away from zero; for
            // example, 2.0585 at two decimals becomes 2.06.
            if (this.documentoTest.ImpuestosIncluidos)
                lineaDocumento1.ImporteConImpuestos = System.Math.Round(lineaDocumento1.UnidadesTotal * lineaDocumento1.Precio, (int)this.documentoTest.Moneda.Decimales, MidpointRounding.AwayFromZero);
            else
                lineaDocumento1.Importe = System.Math.Round(lineaDocumento1.UnidadesTotal * lineaDocumento1.Precio, (int)this.documentoTest.Moneda.Decimales, MidpointRounding.AwayFromZero);
            lineaDocumento1.Documento = this.documentoTest;
            this.documentoTest.Lineas.Add(lineaDocumento1);

            LineaDocumento lineaDocumento2 = new LineaDocumento();
            lineaDocumento2.Descripcion = Recursos.Strings.Get("sArticuloPorUnidades");
            lineaDocumento2.IsVentaPorPeso = false;
            lineaDocumento2.Unidades = 1M;
            lineaDocumento2.Precio = 2.50M;
            // Same split as the first line, for one unit at 2.50.
            if (this.documentoTest.ImpuestosIncluidos)
                lineaDocumento2.ImporteConImpuestos = Math.Round(lineaDocumento2.UnidadesTotal * lineaDocumento2.Precio, (int)this.documentoTest.Moneda.Decimales, MidpointRounding.AwayFromZero);
            else
                lineaDocumento2.Importe = Math.Round(lineaDocumento2.UnidadesTotal * lineaDocumento2.Precio, (int)this.documentoTest.Moneda.Decimales, MidpointRounding.AwayFromZero);
            lineaDocumento2.Documento = this.documentoTest;
            this.documentoTest.Lineas.Add(lineaDocumento2);

            // Totals are only filled when taxes are included: 10% of 4.56 is 0.456, shown as 0.46,
            // and 4.56 − 0.46 = 4.10.
            if (this.documentoTest.ImpuestosIncluidos)
            {
                this.documentoTest.TotalBruto = 4.56M;
                this.documentoTest.PorcentajeDescuento = 10;
                this.documentoTest.TotalDescuento = 0.46M;
                this.documentoTest.TotalNeto = 4.10M;
            }
            
            Usuario usuario = new Usuario();
            usuario.Nombre = Recursos.Strings.Get("sVendedor") + " 1";
            usuario.Codigo = 1;
            this.documentoTest.Vendedor = usuario;

            Seccion seccion = new Seccion();
            seccion.Codigo = 1;
            this.documentoTest.Mostrador = seccion;

            // The payment shows 5.00 tendered against 4.10 due; the 0.90 change is stored as a
            // negative ImporteCambio.
            MedioPago medioPago = new MedioPago()
            {
                Descripcion = Recursos.Strings.Get("sMetalico")
            };
            MedioPagoDocumento mediosPagoDocumento = new MedioPagoDocumento();
            mediosPagoDocumento.MedioPago = medioPago;
            mediosPagoDocumento.Documento = this.documentoTest;
            mediosPagoDocumento.Moneda = this.documentoTest.Moneda;
            mediosPagoDocumento.SobrePago = 5.00M;
            mediosPagoDocumento.Importe = 4.10M;
            mediosPagoDocumento.Documento = this.documentoTest;
            this.documentoTest.ImporteCambio = -0.90M;
            this.documentoTest.MediosPago.Add(mediosPagoDocumento);

            // The tax breakdown uses a base of 3.80 at 8% (0.304, shown as 0.30), and 3.80 + 0.30
            // = 4.10 matches the net total.
            TipoImpuesto tipoImpuesto = new TipoImpuesto();
            tipoImpuesto.Descripcion = Recursos.Strings.Get("sImpuesto") + " 8%";

            ImpuestoDocumento impuestoDocumento = new ImpuestoDocumento();
            impuestoDocumento.BaseImponible = 3.80M;
            impuestoDocumento.Porcentaje = 8.0M;
            impuestoDocumento.Importe = 0.30M;
            impuestoDocumento.Documento = this.documentoTest;
            impuestoDocumento.TipoImpuesto = tipoImpuesto;

            this.documentoTest.Impuestos.Add(impuestoDocumento);
        }
    }
}
