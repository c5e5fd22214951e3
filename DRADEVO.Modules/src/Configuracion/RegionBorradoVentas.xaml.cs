/*
 * Sales-deletion region that needs Inicializar called after construction, which defaults the date
 * picker to today, creates the model, subscribes to its completion event and binds the
 * accumulated-sales list to the model's source. The chosen date is picked through a balloon, shown
 * as the lookup control's caption, and passed to the model's BorrarVentas when the button is
 * clicked. When the model reports that deletion has finished, the list is shown from its first
 * page. Closing from the title bar unhooks both handlers, drops the model and raises OnClosed.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionBorradoVentas : UserControl, IRegionBorradoVentas
    {
        public event EventHandler<EventArgs> OnClosed;
        /// <summary>
        /// Null until Inicializar runs and again after the region is closed.
        /// </summary>
        public IModelBorradoVentas Model { get; private set; }

        public RegionBorradoVentas()
        {
            InitializeComponent();
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            
            this.BarraTitulo.Titulo = Strings.Get("sBorradoVentas");
            this.btBorrarVentas.Content = Strings.Get("sIniciarBorrado");
            this.tituloFecha.Content = Strings.Get("sFecha");
            this.tituloImporte.Content = Strings.Get("sImporte");
            this.tituloOperaciones.Content = Strings.Get("sOperaciones");
            this.tituloUnidades.Content = Strings.Get("sUnidades");
            this.tituloPeso.Content = Strings.Get("sPeso");
            this.tbFechaLimiteBorrado.Text = Strings.Get("sFechaLimiteBorrado");
            this.tbUltimosBorrados.Text = Strings.Get("sUltimosBorrados");
        }

        public void Inicializar()
        {
            // The date is set before the handler is attached, so this initial value does not
            // trigger a refresh; the explicit call at the end fills the caption instead.
            this.selectorFecha.SelectedDate = DateTime.Today;
            this.selectorFecha.DateSelectionChanged += new DateSelectionChangedEventHandler(selectorFecha_DateSelectionChanged);

            this.Model = new ModelBorradoVentas();
            this.Model.OnBorradoVentasFinalizado += new EventHandler<EventArgs>(Model_OnBorradoVentasFinalizado);
            this.Model.Inicializar();

            this.ListBoxAcumulados.ItemsSource = this.Model.SourceAcumuladoVentas;
            RefreshLookUpFechaBorradoVentas();
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Removing with a newly built delegate works because delegate equality compares target
            // and method.
            this.selectorFecha.DateSelectionChanged -= new DateSelectionChangedEventHandler(selectorFecha_DateSelectionChanged);

            if (this.Model != null)
            {
                this.Model.OnBorradoVentasFinalizado -= new EventHandler<EventArgs>(Model_OnBorradoVentasFinalizado);
                this.Model = null;
            }

            SendOnClosed();
        }

        private void SendOnClosed()
        {
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        private void selectorFecha_DateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
        {
            RefreshLookUpFechaBorradoVentas();
            this.BalloonSeleccionFecha.Hide();
        }

        private void btBorrarVentas_Click(object sender, RoutedEventArgs e)
        {
            this.BalloonSeleccionFecha.Hide();

            // Nothing is sent to the model when no date is selected.
            if (this.selectorFecha.SelectedDate != null)
            {
                this.Model.BorrarVentas(this.selectorFecha.SelectedDate.Value);
            }
        }

        private void lookUpFechaBorrado_Click(object sender, EventArgs e)
        {
            this.BalloonSeleccionFecha.Show();
        }

        private void RefreshLookUpFechaBorradoVentas()
        {
            string fecha = "";
            // The caption is left empty for no date or DateTime.MinValue; otherwise it shows day,
            // abbreviated month and four-digit year using the culture from Strings.Cultura.
            if (this.selectorFecha.SelectedDate != null && this.selectorFecha.SelectedDate != DateTime.MinValue)
            {
                fecha = this.selectorFecha.SelectedDate.Value.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
            }

            this.lookUpFechaBorrado.Caption = fecha;
        }

        private void Model_OnBorradoVentasFinalizado(object sender, EventArgs e)
        {
            this.ListBoxAcumulados.ShowPagina(0);
        }
    }
}
