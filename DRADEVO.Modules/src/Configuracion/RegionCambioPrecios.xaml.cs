/*
 * Runs a price-change dialog. Initialize creates a new ModelCambioPrecios, builds the rounding
 * labels from the default currency and picks the default options. The apply button passes the
 * chosen scope, increment and rounding to the model's asynchronous price change. A successful
 * completion clears the model and raises OnClosed with true, while closing from the title bar
 * raises it with false. A rate lookup panel is created on demand on top of the main region, which
 * stays hidden until the lookup either picks a rate or closes. A picked rate becomes the model's
 * base rate, and both paths remove the panel and unhook its handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Controls;
using DRADEVO.Entities;
using System.Globalization;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionCambioPrecios : UserControl, IRegionCambioPrecios
    {
        public event ClosedEventHandler OnClosed;

        private IModelCambioPrecios model;
        /// <summary>
        /// Assigning the model also replaces the DataContext, so the XAML bindings follow it;
        /// setting it to null in Finalizar clears them.
        /// </summary>
        public IModelCambioPrecios Model
        {
            get
            {
                return model;
            }
            private set
            {
                if (model != value)
                {
                    model = value;
                    this.DataContext = value;
                }
            }
        }
        
        /// <summary>
        /// Holds a panel only while the lookup is open: lookUpTarifa_Click creates it and
        /// RemoveRegionBusquedaTarifa resets it to null.
        /// </summary>
        private IRegionBusquedaTarifa regionBusquedaTarifa;
        

        public RegionCambioPrecios()
        {
            InitializeComponent();

            // Closing from the title bar ends the dialog with no price change reported.
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            regionTeclado.ShowTecladoAlfabetico(true);


            
            BarraTitulo.Titulo = Strings.Get("sTarifa");
            btAplicarCambioPrecios.Content = Strings.Get("sAplicar");
            rbIncrementoPorPorcentaje.Content = Strings.Get("sIncrementoPorPorcentaje");
            rbIncrementoPorValor.Content = Strings.Get("sIncrementoPorValor");
            tbTarifaBase.Text = Strings.Get("sTarifaBase");
            tbRedondeo.Text = Strings.Get("sRedondeo");
            tbIncremento.Text = Strings.Get("sIncremento");
            tbCambiarPrecio.Text = Strings.Get("sCambiarPrecio");
            tbTitle.Text = Strings.Get("sAsistenteCambioPrecios");
        }

        /// <summary>
        /// Must run before the apply button can do anything, because it creates the model;
        /// articulos must not be null, since its Count is read below.
        /// </summary>
        public void Initialize(Tarifa tarifa, Familia familia, IList<int> articulos)
        {
            this.Model = new ModelCambioPrecios();
            this.Model.Initialize(tarifa, familia, articulos);

            //redondeos depende de la moneda
            int decimales = 0;
            string iniciales = "";
            // Without a default currency the labels use zero decimals and no currency initials are
            // shown.
            if (this.Model.MonedaDefecto != null)
            {
                decimales = this.Model.MonedaDefecto.Decimales;
                iniciales = this.Model.MonedaDefecto.Iniciales;
            }
            rbRedondeoA1.Content = GenerarTextoRedondeo(1, decimales);
            rbRedondeoA5.Content = GenerarTextoRedondeo(5, decimales);
            tbInicialesMoneda.Text = iniciales;


            //opciones por defecto
            rbIncrementoPorPorcentaje.IsChecked = true;
            rbRedondeoA1.IsChecked = true;
            rbArticulosSeleccionados.Content = Strings.Get("sATodosArticulosSeleccionados");

            // Each scope label appends the family or rate description when one exists, and
            // otherwise shows the bare text.
            if (familia != null && !String.IsNullOrEmpty(familia.Descripcion))
            {
                rbFamilia.Content = Strings.Get("sATodaLaFamilia") + " " + familia.Descripcion;
            }
            else
            {
                rbFamilia.Content = Strings.Get("sATodaLaFamilia");
            }
            if (tarifa != null && !String.IsNullOrEmpty(tarifa.Descripcion))
            {
                rbTarifa.Content = Strings.Get("sATodaLaTarifa") + " " + tarifa.Descripcion;
            }
            else
            {
                rbTarifa.Content = Strings.Get("sATodaLaTarifa");
            }


            
            // With no selected articles, that option is disabled and the family scope becomes the
            // default.
            if (articulos.Count == 0)
            {
                HelperView.SetEnabled(rbArticulosSeleccionados, false);
                rbFamilia.IsChecked = true;
            }
            else
            {
                HelperView.SetEnabled(rbArticulosSeleccionados, true);
                rbArticulosSeleccionados.IsChecked = true;
            }

            HelperView.SetFocus(tBoxPorcentaje, true);
        }
             
        /// <summary>
        /// Builds "A 0", the culture's currency decimal separator, HelperString.Repeat("0",
        /// decimals − 1) and the step. For example, 2 decimals, a "." separator and step 5 give "A
        /// 0." + Repeat("0", 1) + "5", while 0 decimals and step 1 give "A 1". Negative decimals
        /// leave the label empty.
        /// </summary>
        private string GenerarTextoRedondeo(int numeroRedondeo, int numeroDecimales)
        {
            string mensageRedondeo = "";
            if (numeroDecimales == 0)
            {
                mensageRedondeo = "A " + numeroRedondeo.ToString();
            }
            else if (numeroDecimales > 0)
            {
                mensageRedondeo = "A 0" + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator +
                        HelperString.Repeat("0", numeroDecimales - 1) + numeroRedondeo.ToString();
            }

            return mensageRedondeo;
        }

        /// <summary>
        /// The model and DataContext are cleared before the OnClosed listeners run; the flag tells
        /// them whether prices were changed.
        /// </summary>
        private void Finalizar(bool hanCambiadoPrecios)
        {
            this.Model = null;
            
            SendOnClosed(hanCambiadoPrecios);
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Finalizar(false);
        }

        private void lookUpTarifa_Click(object sender, EventArgs e)
        {
            RegionPrincipal.Visibility = Visibility.Hidden;

            // A repeated click while a panel exists creates no second one, though the main region
            // is hidden again.
            if (regionBusquedaTarifa == null)
            {
                regionBusquedaTarifa = new RegionBusquedaTarifa();
                regionBusquedaTarifa.OnTarifaSeleccionada += new EventHandler<TarifaSeleccionadaEventArgs>(regionBusquedaTarifa_OnTarifaSeleccionada); ;
                regionBusquedaTarifa.OnClosed += new EventHandler(regionBusquedaTarifa_OnClosed); ;

                if (!CanvasRoot.Children.Contains(regionBusquedaTarifa as UIElement))
                {
                    CanvasRoot.Children.Add(regionBusquedaTarifa as UIElement);
                }
            }
        }

        private void regionBusquedaTarifa_OnClosed(object sender, EventArgs e)
        {
            RegionPrincipal.Visibility = Visibility.Visible;

            RemoveRegionBusquedaTarifa();
        }

        void regionBusquedaTarifa_OnTarifaSeleccionada(object sender, TarifaSeleccionadaEventArgs e)
        {
            RegionPrincipal.Visibility = Visibility.Visible;

            RemoveRegionBusquedaTarifa();
            // The panel is removed before this check, so a null rate or a cleared model still
            // returns the user to the main view.
            if (this.Model != null && e.Tarifa != null)
            {
                this.Model.TarifaBase = e.Tarifa;
            }
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegate removal matches on
        /// target and method. Resetting the field lets the next lookup create a new panel.
        /// </summary>
        private void RemoveRegionBusquedaTarifa()
        {
            if (CanvasRoot.Children.Contains(regionBusquedaTarifa as UIElement))
            {
                CanvasRoot.Children.Remove(regionBusquedaTarifa as UIElement);
            }
            if (regionBusquedaTarifa != null)
            {
                regionBusquedaTarifa.OnTarifaSeleccionada -= new EventHandler<TarifaSeleccionadaEventArgs>(regionBusquedaTarifa_OnTarifaSeleccionada);
                regionBusquedaTarifa.OnClosed -= new EventHandler(regionBusquedaTarifa_OnClosed);
                regionBusquedaTarifa = null;
            }
        }

        private void rbIncrementoPorValor_Click(object sender, RoutedEventArgs e)
        {
            HelperView.SetFocus(tBoxPrecio, true);
        }

        private void rbIncrementoPorPorcentaje_Click(object sender, RoutedEventArgs e)
        {
            HelperView.SetFocus(tBoxPorcentaje, true);
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            HelperView.SetFocus(sender as TextBox, true);
        }

        private void Model_OnCambioPreciosCompleted(object sender, IsOkEventArgs e)
        {
            // Prefers the model that raised the event, so the handler is detached from it even if
            // Model has since been replaced or cleared.
            IModelCambioPrecios modelOrigen = sender as IModelCambioPrecios ?? this.Model;
            if (modelOrigen != null)
            {
                modelOrigen.OnCambioPreciosCompleted -= new EventHandler<IsOkEventArgs>(Model_OnCambioPreciosCompleted);
            }

            // Only a successful change while a model is still held closes the dialog. On failure
            // the dialog stays open with the handler detached, so another click subscribes again.
            if (e.IsOk && this.Model != null)
            {
                Finalizar(e.IsOk);
            }
        }

        private void btAplicarCambioPrecios_Click(object sender, RoutedEventArgs e)
        {
            // Before Initialize or after closing there is no model, and the click does nothing.
            if (model == null)
            {
                return;
            }

            //valores
            bool redondearCincos = rbRedondeoA5.IsChecked == true;
            bool esIncrementoPorPorcentaje = rbIncrementoPorPorcentaje.IsChecked == true;
            // Only the field that matches the chosen increment mode is read; the other field's
            // text is ignored.
            decimal valorIncremento =
                esIncrementoPorPorcentaje ?
                    HelperString.ConvertToDecimal(this.tBoxPorcentaje.UnMaskedText) :
                    HelperString.ConvertToDecimal(this.tBoxPrecio.UnMaskedText);

            //articulos donde se aplica el cambio de precio
            ConjuntoArticulosCambioPrecio conjuntoArticulosCambioPrecio = ConjuntoArticulosCambioPrecio.SoloArriculosSeleccionados;
            // If none of the scope options is checked, the selected-articles default set just
            // above is kept.
            if (rbArticulosSeleccionados.IsChecked == true)
            {
                conjuntoArticulosCambioPrecio = ConjuntoArticulosCambioPrecio.SoloArriculosSeleccionados;
            }
            else if (rbFamilia.IsChecked == true)
            {
                conjuntoArticulosCambioPrecio = ConjuntoArticulosCambioPrecio.TodosFamilia;
            }
            else if (rbTarifa.IsChecked == true)
            {
                conjuntoArticulosCambioPrecio = ConjuntoArticulosCambioPrecio.TodosTarifa;
            }

            // Subscribing before the call starts ensures the completion event is not missed.
            this.Model.OnCambioPreciosCompleted += new EventHandler<IsOkEventArgs>(Model_OnCambioPreciosCompleted);
            Model.AplicarCambioPreciosAsync(conjuntoArticulosCambioPrecio, valorIncremento, esIncrementoPorPorcentaje, redondearCincos);
        }

        private void SendOnClosed(bool hanCambiadoPrecios)
        {
            // With no subscribers, closing raises nothing.
            if (OnClosed != null)
            {
                OnClosed(this, new ClosedEventArgs(hanCambiadoPrecios));
            }
        }

        #region IRegion Members

        /// <summary>
        /// The explicit interface property forwards to the control's own DataContext, the same one
        /// the Model setter assigns.
        /// </summary>
        object IRegion.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion

    }
}
