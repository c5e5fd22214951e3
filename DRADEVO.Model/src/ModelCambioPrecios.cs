/*
 * Applies a price change to the articles of a rate on the thread pool, posting the wait cursor,
 * error messages and the completion event to the dispatcher of the thread that created the model.
 * Initialize must run first: it records the target rate id, the family and the selected article
 * ids, and loads the system currency once. AplicarCambioPreciosAsync packs its arguments and
 * queues AplicarCambioPrecios, which loads prices from TarifaBase, adjusts each one with
 * CalcularPrecio and saves them through the rate service. OnCambioPreciosCompleted is raised with
 * true on success or when there is nothing to do, and with false after an exception.
 */
using System;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ModelCambioPrecios : NotifyPropertyClass, IModelCambioPrecios
    {
        /// <summary>
        /// Captures the parameters of one price change so they can pass to the thread pool as a
        /// single state object.
        /// </summary>
        private struct InfoCambioPrecio
        {
            public ConjuntoArticulosCambioPrecio ConjuntoArticulos { get; set; }
            public decimal Incremento { get; set; }
            public bool IsIncrementoPorcentual { get; set; }
            public bool AplicarRedondeoA5 { get; set; }
        }

        private Tarifa tarifaBase;
        /// <summary>
        /// Captured when the model is constructed; every UI callback below is posted to this
        /// dispatcher, so they run on the constructing thread, not on the pool thread.
        /// </summary>
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

		private Familia familiaArticulos;
        /// <summary>
        /// Compared with TarifaBase.IdTarifa in AplicarCambioPrecios to choose between copying
        /// prices into this rate and editing the base rate's own rows.
        /// </summary>
        private int idTarifaCambioPrecios;
        /// <summary>
        /// Read only when the set is Seleccionados; it must then be non-null, or
        /// GetPreciosTarifaBase throws and the change is reported as failed.
        /// </summary>
        private IList<int> articulos;

        public Tarifa TarifaBase
        {
            get { return this.tarifaBase; }
            set
            {
                // PropertyChanged is raised only when a different reference is assigned.
                if (this.tarifaBase != value)
                {
                    this.tarifaBase = value;
                    SendPropertyChanged("TarifaBase");
                }
            }
        }
                        
        /// <summary>
        /// Sets the number of decimals CalcularPrecio rounds to.
        /// </summary>
        public Moneda MonedaDefecto { get; private set; }       
     
        /// <summary>
        /// The target rate is fixed here; TarifaBase may later change, and a different base then
        /// means copying prices into the target rate.
        /// </summary>
        public void Initialize(Tarifa tarifa, Familia familia, IList<int> articulos)
        {
            try
            {
                this.TarifaBase = tarifa;
                // A null tarifa throws here after TarifaBase is already set to null; the exception
                // goes to HandleException and is not rethrown to the caller.
                this.idTarifaCambioPrecios = tarifa.IdTarifa;
                this.articulos = articulos;
			    this.familiaArticulos = familia;

                // Loaded on the first Initialize only; later calls reuse the same currency.
                if (this.MonedaDefecto == null)
                {
                    IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
                    this.MonedaDefecto = serviceSistema.GetMonedaSistema();
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
            }
        }

        /// <summary>
        /// Returns at once; the outcome arrives only through OnCambioPreciosCompleted on the
        /// dispatcher thread.
        /// </summary>
        public void AplicarCambioPreciosAsync(ConjuntoArticulosCambioPrecio conjuntoArticulosCambioPrecio, decimal incremento, bool isIncrementoPorcentual, bool aplicarRedondeoA5)
        {
            InfoCambioPrecio parameter = new InfoCambioPrecio()
            {
                ConjuntoArticulos = conjuntoArticulosCambioPrecio,
                Incremento = incremento,
                IsIncrementoPorcentual = isIncrementoPorcentual,
                AplicarRedondeoA5 = aplicarRedondeoA5
            };

            // The struct is boxed as the work item state, so the worker receives its own copy of
            // the values.
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.AplicarCambioPrecios), parameter);
        }

        private void AplicarCambioPrecios(object state)
        {
            try
            {
                InfoCambioPrecio infoCambioPrecio = (InfoCambioPrecio)state;

                // Nothing to change is reported as success, not as failure.
                if (this.familiaArticulos == null || this.TarifaBase == null)
                {
                    this.SendOnCambioPreciosCompleted(true);
                    return;
                }

                // Posted asynchronously, so the cursor appears when the dispatcher runs it, not
                // before the query starts.
                this.ShowCursorEspera(true);

                List<Precio> lPreciosTarifaBase = this.GetPreciosTarifaBase(infoCambioPrecio.ConjuntoArticulos);

                foreach (Precio precio in lPreciosTarifaBase)
                {
                    // Copying from another rate: each price becomes a new row of the target rate,
                    // with any offer folded into the price and then removed.
                    if (this.TarifaBase.IdTarifa != this.idTarifaCambioPrecios)
                    {
                        // Clearing the id and marking the row new makes the save create rows in
                        // the target rate instead of overwriting the base rate's rows.
                        precio.IdPrecio = 0;
                        precio.IsNew = true;
                        precio.IdTarifa = this.idTarifaCambioPrecios;
                        precio.AplicarCambioPrecio();
                        precio.RemoveOferta();
                    }
                    else
                    {
                        // Same rate: only offers with no end date are made permanent before being
                        // removed; dated offers are left in place.
                        if (precio.IsOfertaAplicable && precio.FechaFinOferta == DateTime.MinValue)
                        {
                            precio.AplicarCambioPrecio();
                            precio.RemoveOferta();
                        }
                        // Rows with no stored id are treated as new by the save.
                        precio.IsNew = precio.IdPrecio == 0;
                    }
                    // The increment applies to the default price after any offer was folded in.
                    precio.PrecioDefecto = this.CalcularPrecio(precio.PrecioDefecto, infoCambioPrecio.Incremento, infoCambioPrecio.IsIncrementoPorcentual, infoCambioPrecio.AplicarRedondeoA5);
                }

                IDataServiceTarifa serviceTarifa = Container.Instance.Get<IDataServiceTarifa>();

                if (this.TarifaBase.IdTarifa != this.idTarifaCambioPrecios)
                {
                    // A different rate gets prices grouped by article; the same rate saves the
                    // edited rows.
                    serviceTarifa.FijarPrecios(this.idTarifaCambioPrecios, this.GetPreciosAgrupadosPorArticulo(lPreciosTarifaBase));
                }
                else
                {
                    serviceTarifa.SavePrecios(lPreciosTarifaBase);
                }

                // Both posts use Normal priority, so the cursor is hidden before the completion
                // handler runs.
                this.ShowCursorEspera(false);

                this.SendOnCambioPreciosCompleted(true);
            }
            catch (Exception exception)
            {
                // The failure path also hides the cursor and shows the error before reporting
                // false.
                this.ShowCursorEspera(false);

                this.HandleException(exception);

                this.SendOnCambioPreciosCompleted(false);
            }
        }

        private void ShowCursorEspera(bool show)
        {
            this.dispatcher.BeginInvoke(
                 DispatcherPriority.Normal,
                 new ThreadStart(() =>
                 {
                     IViewManager manager = Container.Instance.Get<IViewManager>();
                     if (show)
                     {
                         manager.ActivarCursorEspera("", Strings.Get("sEspere") + " ...");
                     }
                     else
                     {
                         manager.DesactivarCursorEspera();
                     }
                 }));
        }

        /// <summary>
        /// Keeps each article's prices in list order; e.g. prices for articles 5, 5, 7 give {5:
        /// [first, second], 7: [third]}. A null list gives an empty dictionary.
        /// </summary>
        private Dictionary<int, List<Precio>> GetPreciosAgrupadosPorArticulo(List<Precio> precios)
        {
            Dictionary<int, List<Precio>> dcValues = new Dictionary<int, List<Precio>>();
            if (precios != null)
            {
                foreach (Precio precio in precios)
                {
                    if (!dcValues.ContainsKey(precio.IdArticulo))
                    {
                        dcValues.Add(precio.IdArticulo, new List<Precio>());
                    }
                    dcValues[precio.IdArticulo].Add(precio);
                }
            }
            return dcValues;
        }

        /// <summary>
        /// E.g. 2.00 with a 10 percent increment gives 2.20; a negative increment below zero gives
        /// 0. With no system currency, the price rounds to 0 decimals.
        /// </summary>
        private decimal CalcularPrecio(decimal precio, decimal incremento, bool isIncrementoPorcentual, bool aplicarRedondeoA5)
        {
            decimal precioNuevo;
            if (isIncrementoPorcentual)
            {
                precioNuevo = precio + precio * (incremento / 100);
            }
            else
            {
                // Absolute increment, e.g. 2.00 plus 0.50 gives 2.50.
                precioNuevo = precio + incremento;
            }
            int decimals = this.MonedaDefecto != null ? this.MonedaDefecto.Decimales : 0;
            if (aplicarRedondeoA5)
            {
                precioNuevo = HelperRedondeo.RoundTo5(precioNuevo, decimals);
            }
            else
            {
                // Default Math.Round on decimal rounds halves to even, e.g. 2.345 with 2 decimals
                // gives 2.34.
                precioNuevo = Math.Round(precioNuevo, decimals);
            }

            // Clamped after rounding, so a price can never be stored below zero.
            return Math.Max(0, precioNuevo);
        }

        private List<Precio> GetPreciosTarifaBase(ConjuntoArticulosCambioPrecio articulosCambioPrecio)
        {
            IDataServiceArticulo service = Container.Instance.Get<IDataServiceArticulo>();
            int? idFamilia = null;
            // Only the Tarifa set passes no family id; Familia and Seleccionados restrict the
            // query to the current family.
            if (articulosCambioPrecio != ConjuntoArticulosCambioPrecio.Tarifa)
                idFamilia = familiaArticulos.IdFamilia;

            List<Precio> precios = service.GetPreciosFamilia(idFamilia, this.TarifaBase.IdTarifa);
            // Seleccionados keeps only prices whose article id is in the list given to Initialize.
            if (articulosCambioPrecio == ConjuntoArticulosCambioPrecio.Seleccionados)
            {
                // Walks backwards so RemoveAt does not skip elements.
                for (int i = precios.Count - 1; i >= 0; i--)
                {
                    if (!articulos.Contains(precios[i].IdArticulo))
                    {
                        precios.RemoveAt(i);
                    }
                }
            }
            // Runs on the loaded list before any increment is applied.
            Precio.FormatearPrecios(precios);
            return precios;
        }

        private void HandleException(Exception exception)
        {
            this.dispatcher.BeginInvoke(
                 DispatcherPriority.Normal,
                 new ThreadStart(() =>
                 {
                     IViewManager manager = Container.Instance.Get<IViewManager>();
                     // With no view manager or no exception there is nothing to show, so the error
                     // is dropped.
                     if (manager == null || exception == null)
                     {
                         return;
                     }

                     manager.ShowMessageBox(MessageType.MessageError, exception.Message);
                 }));
        }

        public event EventHandler<IsOkEventArgs> OnCambioPreciosCompleted;
        private void SendOnCambioPreciosCompleted(bool ok)
        {
            this.dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new ThreadStart(() =>
                    {
                        // Checked on the dispatcher thread; with no subscribers the result is
                        // discarded.
                        if (this.OnCambioPreciosCompleted != null)
                        {
                            this.OnCambioPreciosCompleted(this, new IsOkEventArgs(ok));
                        }
                    }
            ));
        }


    }
}
