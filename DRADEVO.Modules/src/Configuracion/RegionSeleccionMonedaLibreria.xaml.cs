/*
 * Lets the user pick currencies from a library list filtered by a search box. Inicializar creates
 * and initializes the model, sets it as DataContext and binds the list to SourceMonedas. Typing
 * filters the list through Model.Filtrar. Clicking an item toggles its IsSelectedInLibrary flag
 * and updates the two buttons. The outcome is reported through OnMonedasLibreriaSeleccionadas in
 * one of three forms: cancelled (title bar close), create a new currency (enabled only with
 * nothing selected), or the selected currencies (enabled with at least one). Dispose releases the
 * model, and the handlers that check for a null model then fall back to empty behaviour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Event data for the region's result. MonedasSeleccionadas is null when the region is
    /// cancelled or a new currency is requested. Otherwise it holds the selection, which is an
    /// empty list when no model exists.
    /// </summary>
    public class MonedasLibreriaSelectedEventArgs : EventArgs
    {
        #region Constructors
        public MonedasLibreriaSelectedEventArgs(bool isCancelled, bool crearNuevaMoneda, List<Moneda> monedasSeleccionadas)
        {
            MonedasSeleccionadas = monedasSeleccionadas;
            IsCancelled = isCancelled;
            CrearNuevaMoneda = crearNuevaMoneda;
        }
        #endregion

        #region Properties
        public List<Moneda> MonedasSeleccionadas { get; private set; }

        public bool IsCancelled { get; set; }

        public bool CrearNuevaMoneda { get; set; }
        #endregion
    }

    /// <summary>
    /// Lógica de interacción para RegionSeleccionMonedaLibreria.xaml
    /// </summary>
    public partial class RegionSeleccionMonedaLibreria : UserControl, IRegionSeleccionMonedaLibreria
    {
        #region Events
        public event EventHandler<MonedasLibreriaSelectedEventArgs> OnMonedasLibreriaSeleccionadas;
        #endregion

        #region Constructors
        public RegionSeleccionMonedaLibreria()
        {
            InitializeComponent();
            
            BarraTitulo.OnClose += BarraTitulo_OnClose;
            tbEntrada.TextChanged += tbEntrada_TextChanged;
            // Keeps DataContext fixed to Model. Before Inicializar, and after Dispose, Model is
            // null, so any value set from outside is forced back to null.
            DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                if (Model != e.NewValue)
                    DataContext = Model;
            };
            // Inicializar repeats these two steps, so focus and button state are set whether the
            // control loads before or after it runs.
            Loaded += delegate(object sender, RoutedEventArgs e)
            {
                HelperView.SetFocus(tbEntrada);
                RefreshEstadoBotones();
            };
            
            BarraTitulo.Titulo = Strings.Get("sMonedasLibreria");
            tbTitulo.Text = Strings.Get("sEntreAquiSuBusqueda");
            btSeleccionarMonedas.Content = Strings.Get("sSeleccionarMonedas");
            btSeleccionarOtraMoneda.Content = Strings.Get("sAñadirMoneda");
        }
        #endregion

        #region Properties
        public IModelSeleccionMonedaLibreria Model { get; private set; }
        #endregion

        #region Methods
        public void Inicializar()
        {
            Model = new ModelSeleccionMonedaLibreria();
            Model.Inicializar();
            DataContext = Model;

            ListBoxMonedasLibreria.ItemsSource = Model.SourceMonedas;
            RefreshEstadoBotones();
            HelperView.SetFocus(tbEntrada);
        }
        #endregion

        #region Event Handlers
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnMonedasLibreriaSeleccionadas(true, false, null);
        }

        public void Dispose()
        {
            if(Model != null)
            {
                Model.Dispose();
                Model = null;
            }
        }
        #endregion

        #region Private Methods
        void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Model != null)
            {
                // Filtering happens on every keystroke and is skipped once the model has been
                // disposed.
                Model.Filtrar(tbEntrada.Text);
            }
        }

        private void MonedaLibreria_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only elements whose DataContext is a Moneda react to the click. The selection is
            // stored on the entity itself and is read back through GetMonedasSeleccionadas.
            Moneda moneda = (sender as FrameworkElement).DataContext as Moneda;

            if (moneda != null)
            {
                moneda.IsSelectedInLibrary = !moneda.IsSelectedInLibrary;
                RefreshEstadoBotones();
            }
        }

        private void btSeleccionarOtraMoneda_Click(object sender, RoutedEventArgs e)
        {
            SendOnMonedasLibreriaSeleccionadas(false, true, null);
        }

        private void btSeleccionarMonedas_Click(object sender, RoutedEventArgs e)
        {
            if(Model != null)
            {
                // Without a model, an empty list is sent instead of null, so handlers can always
                // iterate the selection for this outcome.
                SendOnMonedasLibreriaSeleccionadas(false, false, Model.GetMonedasSeleccionadas());
            }
            else
            {
                SendOnMonedasLibreriaSeleccionadas(false, false, new List<Moneda>());
            }
        }

        /// <summary>
        /// The two buttons exclude each other. For example, with 0 selected "add currency" is
        /// enabled and "select" is disabled; with 2 selected it is the other way round. A missing
        /// model counts as 0.
        /// </summary>
        private void RefreshEstadoBotones()
        {
            int numSeleccionadas = 0;
            if (Model != null)
            {
                numSeleccionadas = Model.GetMonedasSeleccionadas().Count;
            }

            btSeleccionarOtraMoneda.IsEnabled = (numSeleccionadas == 0);
            btSeleccionarMonedas.IsEnabled = (numSeleccionadas > 0);
        }

        private void SendOnMonedasLibreriaSeleccionadas(bool isCancelled, bool crearNuevaMoneda, List<Moneda> monedasSeleccionadas)
        {
            if (OnMonedasLibreriaSeleccionadas != null)
            {
                OnMonedasLibreriaSeleccionadas(this, new MonedasLibreriaSelectedEventArgs(isCancelled, crearNuevaMoneda, monedasSeleccionadas));
            }
        }
        #endregion
    }
}
