/*
 * Search panel for label templates: each change in tbEntrada starts a
 * BusquedaEtiquetaPorDescripcion search, and its finished event refills the virtual source bound
 * to the list box. A template is handed out through OnEtiquetaSeleccionada when the user picks a
 * list item or leaves the text box by keyboard. The yaSeleccionada flag lets only one selection
 * through until Inicializar or Show resets it. The import button swaps in a file selector, and a
 * chosen lbl file is loaded, stored through IDataServiceEtiqueta and followed by a fresh search.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Model;
using System.IO;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Interaction logic for RegionBusquedaEtiqueta.xaml
    /// </summary>
    public partial class RegionBusquedaEtiqueta : UserControl
    {
        /// <summary>
        /// Results do not come back from Buscar here; they arrive through OnBusquedaFinalizada,
        /// which is subscribed in the constructor.
        /// </summary>
        BusquedaEtiquetaPorDescripcion busqueda;
        GenericVirtualSource<PlantillaEtiqueta> virtualSourceEtiquetas;

        public RegionBusquedaEtiqueta()
        {
            InitializeComponent();
            tbTitulo.Text = Strings.Get("sEntreAquiSuBusqueda");
            btNuevo.Content = Strings.Get("sNuevaEtiqueta");
            btnImportarEtiqueta.Content = Strings.Get("sImportarEtiqueta");
            busqueda = new BusquedaEtiquetaPorDescripcion();
            busqueda.OnBusquedaFinalizada += new EventHandler<BusquedaEtiquetaFinalizadaEventArgs>(busqueda_OnBusquedaFinalizada);
            virtualSourceEtiquetas = new GenericVirtualSource<PlantillaEtiqueta>();
            ListBoxEtiquetas.ItemsSource = virtualSourceEtiquetas;
            ListBoxEtiquetas.ItemSelelected += new ItemSelectedEventHandler(ListBoxEtiquetas_ItemSelelected);
            BarraTitulo.Titulo = Strings.Get("sDisenoEtiquetas");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            tbEntrada.OnExitPorTeclado += new EventHandler<Controls.TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);
            // Loaded runs Inicializar, so each load clears the text and list, releases the
            // selection lock and starts an empty search.
            this.Loaded += new RoutedEventHandler(RegionBusquedaEtiqueta_Loaded);
        }

        void RegionBusquedaEtiqueta_Loaded(object sender, RoutedEventArgs e)
        {
            Inicializar();
        }

        public void Inicializar()
        {
            Clear();

            yaSeleccionada = false;
			
			HelperView.SetFocus(tbEntrada);

            // Starts a search with empty text so the list gets results before anything is typed;
            // Show and the import handler repeat this call.
            busqueda.Buscar("");
        }

        bool isNuevoEnabled = true;
        public bool IsNuevoEnabled
        {
            get
            {
                return isNuevoEnabled;
            }
            set
            {
                // The field starts true, so the button's visibility only changes once the value
                // first becomes false; repeated sets of the same value are skipped.
                if (isNuevoEnabled != value)
                {
                    isNuevoEnabled = value;
                    btNuevo.Visibility = isNuevoEnabled ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        bool isImportacionEnabled = true;
        public bool IsImportacionEnabled
        {
            get
            {
                return isImportacionEnabled;
            }
            set
            {
                // Unlike IsNuevoEnabled there is no change check, so every set rewrites the
                // button's visibility.
                isImportacionEnabled = value;
                btnImportarEtiqueta.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change starts a new search; the list is only updated later, when
            // OnBusquedaFinalizada fires.
            busqueda.Buscar(tbEntrada.Text);
        }

        void busqueda_OnBusquedaFinalizada(object sender, BusquedaEtiquetaFinalizadaEventArgs e)
        {
            virtualSourceEtiquetas.SetValues(e.Result);
        }

        void tbEntrada_OnExitPorTeclado(object sender, Controls.TeclaPulsadaEventArgs e)
        {
            // A keyboard exit picks the first result; with no results nothing is sent and the
            // selection lock stays open.
            if (virtualSourceEtiquetas.NumeroTotalRegistros > 0)
            {
                PlantillaEtiqueta obj = virtualSourceEtiquetas.GetFirst();
                SendEtiquetaSeleccionada(obj);
            }
        }

        void ListBoxEtiquetas_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // The as cast gives null for a value that is not a PlantillaEtiqueta, and
            // SendEtiquetaSeleccionada ignores null.
            SendEtiquetaSeleccionada(e.Value as PlantillaEtiqueta);
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        public void Close()
        {
            // With no OnClosed subscriber, Close does nothing at all, not even Clear.
            if (OnClosed != null)
            {
                Clear();                
                OnClosed(this, new EventArgs());
            }
        }
        public event EventHandler OnClosed;

        /// <summary>
        /// Blocks a second send, for example a list click followed by a keyboard exit; only
        /// Inicializar and Show reset it.
        /// </summary>
        private bool yaSeleccionada;

        public void SendEtiquetaSeleccionada(PlantillaEtiqueta plantilla)
        {
            if (yaSeleccionada)
            {
                return;
            }

            // The lock is set only when the event is actually raised, so a null template or a
            // missing subscriber leaves later selections possible.
            if (OnEtiquetaSeleccionada != null && plantilla != null)
            {
                yaSeleccionada = true;

                OnEtiquetaSeleccionada(this, new EtiquetaSeleccionadaEventArgs(plantilla));
            }
        }
        public event EventHandler<EtiquetaSeleccionadaEventArgs> OnEtiquetaSeleccionada;

        /// <summary>
        /// Unlike Inicializar, Show does not clear the text box, so earlier text stays visible
        /// while the empty search refills the list.
        /// </summary>
        public void Show()
        {
            yaSeleccionada = false;
            busqueda.Buscar("");
            this.Visibility = System.Windows.Visibility.Visible;
        }

        public void Hide()
        {
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void Clear()
        {
            tbEntrada.UnMaskedText = "";

            virtualSourceEtiquetas.Clear();            
        }

        void regionSelectorFichero_OnFicheroSeleccionado(object sender, FicheroSeleccionadoEventArgs e)
        {
            // The selector is disposed and hidden before any check, so the search view comes back
            // even when no file or a missing path was chosen.
            regionSelectorFichero.Dispose();
            regionSelectorFichero.Visibility = Visibility.Collapsed;
            regionBusquedaEtiqueta.Visibility = Visibility.Visible;

            if ( e.FicheroSeleccionado == null)
                return;

            string path = e.FicheroSeleccionado.FullName;

            if (!File.Exists(path))
                return;

            PlantillaEtiqueta etiqueta = (new EtiquetaXmlSerializer()).Load(path);

            if (etiqueta != null)
            {
                // The template Id and every element's IdElemento are zeroed before Guardar, so no
                // identifiers read from the file are passed on.
                etiqueta.Id = 0;

                foreach (ElementoEtiqueta elemento in etiqueta.Elementos)
                {
                    elemento.IdElemento = 0;
                }

                Container.Instance.Get<IDataServiceEtiqueta>().Guardar(etiqueta, ControlConexion.Instance.IsOnLine);
            }

            // Reached after a load, whether or not the serializer returned a template; only the
            // two early returns above skip this refresh.
            busqueda.Buscar("");
        }

        private void btnImportarEtiqueta_Click(object sender, RoutedEventArgs e)
        {
            regionBusquedaEtiqueta.Visibility = Visibility.Collapsed;
            regionSelectorFichero.Visibility = Visibility.Visible;
            // Only lbl files are offered; the chosen file is later parsed by EtiquetaXmlSerializer
            // in the selection handler.
            regionSelectorFichero.Inicializar(new string[] { "lbl" });
        }
    }

    public class EtiquetaSeleccionadaEventArgs : EventArgs
    {
        public EtiquetaSeleccionadaEventArgs(PlantillaEtiqueta plantilla)
        {
            Plantilla = plantilla;
        }
        public PlantillaEtiqueta Plantilla { get; private set; }
    }
}
