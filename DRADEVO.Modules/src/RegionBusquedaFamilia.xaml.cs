using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using System;
using System.Collections.Generic;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Búsqueda de familias por descripción; se devuelve la familia elegida.
    /// </summary>
    public partial class RegionBusquedaFamilia : System.Windows.Controls.UserControl, IRegionBusquedaFamilia
    {
        private BusquedaFamiliaPorDescripcion busqueda;
        private GenericVirtualSource<DRADEVO.Entities.Familia> virtualSourceFamilias;

        public RegionBusquedaFamilia()
        {
            InitializeComponent();

            BarraTitulo.OnClose += BarraTitulo_OnClose;
            BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sFamilias");
            tbTitulo.Text = DRADEVO.Recursos.Strings.Get("sEntreAquiSuBusqueda");

            busqueda = new BusquedaFamiliaPorDescripcion();
            busqueda.OnBusquedaFinalizada += busqueda_OnBusquedaFinalizada;

            virtualSourceFamilias = new GenericVirtualSource<DRADEVO.Entities.Familia>();
            ListBoxFamilias.ItemsSource = virtualSourceFamilias;
            ListBoxFamilias.ItemSelelected += ListBoxFamilias_ItemSelelected;

            btNueva.Content = DRADEVO.Recursos.Strings.Get("sNueva");
            btNueva.Click += (sender, e) => SendFamiliaSeleccionada(new DRADEVO.Entities.Familia { IsNew = true });

            tbEntrada.TextChanged += tbEntrada_TextChanged;
            tbEntrada.OnExitPorTeclado += tbEntrada_OnExitPorTeclado;

            this.Loaded += (sender, e) => Inicializar();
        }

        /// <summary>
        /// Empieza una búsqueda nueva: entrada vacía, todas las familias y el foco en la entrada.
        /// </summary>
        public void Inicializar()
        {
            tbEntrada.Text = "";
            HelperView.SetFocus(tbEntrada);
            busqueda.Buscar("");
        }

        /// <summary>
        /// Con creación permitida se ofrece una familia nueva, que la ficha de familias crea.
        /// </summary>
        public bool CanCreateFamilia
        {
            get { return btNueva.Visibility == System.Windows.Visibility.Visible; }
            set { btNueva.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
        }

        public event EventHandler OnClosed;
        public event EventHandler<FamiliaSeleccionadaEventArgs> OnFamiliaSeleccionada;

        private void tbEntrada_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            busqueda.Buscar(tbEntrada.Text);
        }

        /// <summary>
        /// Al salir por teclado se elige la primera familia encontrada.
        /// </summary>
        private void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (virtualSourceFamilias.NumeroTotalRegistros > 0)
                SendFamiliaSeleccionada(virtualSourceFamilias.GetFirst());
        }

        private void ListBoxFamilias_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            SendFamiliaSeleccionada(e.Value as DRADEVO.Entities.Familia);
        }

        private void busqueda_OnBusquedaFinalizada(object sender, BusquedaFamiliaFinalizadaEventArgs e)
        {
            virtualSourceFamilias.SetValues(e.Result);
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        private void SendFamiliaSeleccionada(DRADEVO.Entities.Familia familia)
        {
            if (OnFamiliaSeleccionada != null && familia != null)
                OnFamiliaSeleccionada(this, new FamiliaSeleccionadaEventArgs(familia));
        }
    }
}
