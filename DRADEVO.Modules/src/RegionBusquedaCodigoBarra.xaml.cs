/*
 * Lists barcode configurations from a filtered source, narrowing it live as the user types and by
 * a type picked from a popup. Picking a list item raises OnCodigoBarrasSeleccionado at most once
 * per showing, because the yaSeleccionado flag blocks repeats until Show or Loaded clears it. The
 * new button raises OnNuevoCodigoBarras with the current type, and the title bar close raises
 * OnClosed. Each outcome is only reported through events, and the subscriber decides what follows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Model;
using DRADEVO.Utils;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Carries the barcode configuration picked in the list.
    /// </summary>
    public class CodigoBarrasSeleccionadoEventArgs : EventArgs
    {
        public CodigoBarrasSeleccionadoEventArgs(ConfigCodigoBarras codigoBarras)
        {
            CodigoBarras = codigoBarras;
        }

        public ConfigCodigoBarras CodigoBarras
        {
            get; private set;
        }
    }

    /// <summary>
    /// Carries the type a new barcode should be created with.
    /// </summary>
    public class NuevoCodigoBarrasEventArgs : EventArgs
    {
        public NuevoCodigoBarrasEventArgs(string tipo)
        {
            TipoCodigoBarras = tipo;
        }

        public string TipoCodigoBarras
        {
            get; private set;
        }
    }

    public partial class RegionBusquedaCodigoBarra: UserControl, IRegionBusquedaCodigoBarra
    {
        /// <summary>
        /// Set on the first delivered selection and cleared by Show and Loaded, so repeated item
        /// events within one showing deliver one selection.
        /// </summary>
        private bool yaSeleccionado;
        /// <summary>
        /// The localized "all" label doubles as the no-filter marker and is compared against
        /// Strings.Get("sTodos") wherever the type filter or new-barcode type is derived.
        /// </summary>
        private string tipoCodigoBarras = Strings.Get("sTodos");
        // *************** Model ***************
        private SourceCodigoBarras sourceCodigoBarras;

        public RegionBusquedaCodigoBarra()
        {
            InitializeComponent();
            this.Loaded += RegionBusquedaCodigoBarra_Loaded;
            BarraTitulo.Titulo = Strings.Get("sCodigosBarra");
            tbBusqueda.Text = Strings.Get("sEntreAquiSuBusqueda");
            btNuevo.Content = Strings.Get("sNuevoCodigoBarras");
            tbLabelTipo.Text = Strings.Get("sFiltrarPorTipo");

            BarraTitulo.OnClose += BarraTitulo_OnClose;
            tbEntrada.TextChanged += tbEntrada_TextChanged;
            sourceCodigoBarras = new SourceCodigoBarras();
            ListBoxCodigos.ItemsSource = sourceCodigoBarras;
            ListBoxCodigos.ItemSelelected += ListBoxCodigos_ItemSelelected;
            botTipoCodigoBarras.DataContext = tipoCodigoBarras;
            botTipoCodigoBarras.Click += botTipoCodigoBarras_Click;
            PopupTipoCodigoBarras.OnClosed += PopupTipoCodigoBarras_OnClosed;
            PopupTipoCodigoBarras.OnSelected += PopupTipoCodigoBarras_OnSelected;
            this.btNuevo.Click += btNuevo_Click;
        }

        private void RegionBusquedaCodigoBarra_Loaded(object sender, RoutedEventArgs e)
        {
            yaSeleccionado = false;
            HelperView.SetFocus(this.tbEntrada);
            // The source is only loaded when it holds no records; on later loads the earlier
            // results and filter are kept.
            if (sourceCodigoBarras.NumeroTotalRegistros == 0)
            {
                tbEntrada.UnMaskedText = "";
                sourceCodigoBarras.Clear();
                sourceCodigoBarras.Filtrar();
           }
        }

        private bool isNuevoEnabled = true;
        public bool IsNuevoEnabled
        {
            get { return isNuevoEnabled; }
            set
            {
                // Visibility changes only when the value really changes; the hidden state is
                // Collapsed, so the button takes no layout space.
                if (isNuevoEnabled != value)
                {
                    isNuevoEnabled = value;
                    this.btNuevo.Visibility = isNuevoEnabled ? Visibility.Visible :  Visibility.Collapsed;
                }
            }
        }

        public void Refresh()
        {
            sourceCodigoBarras.Filtrar();
        }

        void botTipoCodigoBarras_Click(object sender, RoutedEventArgs e)
        {
            // Popup items are regenerated on every open, before the popup is shown.
            PopupTipoCodigoBarras.GenerateItems(true);
            PopupTipoCodigoBarras.IsRegionVisible = true;
        }

        void PopupTipoCodigoBarras_OnSelected(object sender, ObjectSelectedEventArgs e)
        {
            tipoCodigoBarras = e.Value as string;
            botTipoCodigoBarras.DataContext = tipoCodigoBarras;
            // The "all" label clears the type filter by setting it to null; any other value
            // filters by that type. For example, choosing "all" after "EAN-13" sets Tipo back to
            // null and refilters.
            if (tipoCodigoBarras == Strings.Get("sTodos"))
            {
                sourceCodigoBarras.Filtro.Tipo = null;
            }
            else
            {
                sourceCodigoBarras.Filtro.Tipo = tipoCodigoBarras;
            }
            sourceCodigoBarras.Filtrar();
            HelperView.SetFocus(this.tbEntrada);
        }

        private void PopupTipoCodigoBarras_OnClosed(object sender, EventArgs e)
        {
            HelperView.SetFocus(this.tbEntrada);
        }

        private void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change refilters with the full entry text, so the list follows typing.
            sourceCodigoBarras.Filtro.Texto = this.tbEntrada.Text;
            sourceCodigoBarras.Filtrar();
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Close only raises OnClosed; it does not change Visibility.
        /// </summary>
        public void Close()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        public event EventHandler OnClosed;

        void ListBoxCodigos_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // Values that are not ConfigCodigoBarras become null through the cast and are then
            // dropped by SendCodigoBarrasSeleccionado.
            if (e.Value != null)
            {
                SendCodigoBarrasSeleccionado(e.Value as ConfigCodigoBarras);
            }
        }

        public void SendCodigoBarrasSeleccionado(ConfigCodigoBarras codigoBarras)
        {
            if (yaSeleccionado)
            {
                return;
            }
            // The flag is set only when there is both a subscriber and a barcode, so a selection
            // made with no listener does not block a later one.
            if (OnCodigoBarrasSeleccionado != null && codigoBarras != null)
            {
                yaSeleccionado = true;
                OnCodigoBarrasSeleccionado(this,
                new CodigoBarrasSeleccionadoEventArgs(codigoBarras));
            }
        }

        public event EventHandler<CodigoBarrasSeleccionadoEventArgs> OnCodigoBarrasSeleccionado;

        private void btNuevo_Click(object sender, RoutedEventArgs e)
        {
            if (OnNuevoCodigoBarras != null)
            {
                // When "all" is active the event carries "EAN-13"; otherwise it carries the type
                // chosen in the popup.
                string tipoCodigo = tipoCodigoBarras == Strings.Get("sTodos") ? "EAN-13" : tipoCodigoBarras;
                OnNuevoCodigoBarras(this, new NuevoCodigoBarrasEventArgs(tipoCodigo));
            }
        }

        public event EventHandler<NuevoCodigoBarrasEventArgs> OnNuevoCodigoBarras;

        public void Show()
        {
            // Reopening resets the single-selection guard so a new selection can be delivered.
            yaSeleccionado = false;
            this.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            // Hidden keeps the panel's layout space, unlike the Collapsed used for the new button.
            this.Visibility = Visibility.Hidden;
        }
    }
}
