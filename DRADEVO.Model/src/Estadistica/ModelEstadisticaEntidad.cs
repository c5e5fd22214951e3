using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Threading;
using System.Windows;
using DRADEVO.Recursos;
using System.Windows.Threading;

namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// Implementación del modelo base para estadísticas de entidades
    /// </summary>
    public abstract class ModelEstadisticaEntidad : IModelEstadisticaEntidad
    {
        /// <summary>
        /// Inicializa los datos para el cálculo de la estadística
        /// </summary>
        /// <param name="idEntidad"></param>
        protected abstract void LoadEntidad(int idEntidad);

        /// <summary>
        /// Carga las ventas de una entidad a partir del filtro
        /// </summary>
        /// <returns></returns>
        protected abstract IList<VentasPorEntidad> LoadVentasEntidad(FiltroEstadisticaEntidad filtro);

        /// <summary>
        /// Constructor
        /// </summary>
        public ModelEstadisticaEntidad()
        {
            // Captures the creating thread's dispatcher; the model must be built on the UI thread
            // for results to be delivered there.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Las ventas escala mensual
        /// </summary>
        public SerieGraficaVentasEntidadMeses SerieVentasMeses { get; private set; }

        /// <summary>
        /// Las ventas escala diaria
        /// </summary>
        public SerieGraficaVentasEntidadDias SerieVentasDias { get; private set; }

        /// <summary>
        /// Gestor de la vista
        /// </summary>
        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        #region Dispatcher

        /// <summary>
        /// Dispatcher del modelo
        /// </summary>
        protected Dispatcher Dispatcher { get; set; }
        #endregion

        /// <summary>
        /// Filtro de la estadística
        /// </summary>
        public FiltroEstadisticaEntidad Filtro { get; private set; }

        /// <summary>
        /// Moneda de referencia para el tooltip de un punto del gráfico
        /// </summary>
        protected Moneda Moneda { get; set; }

        /// <summary>
        /// Inicializa la estadística
        /// </summary>
        /// <remarks>Solo inicializa la moneda y el filtro, el calculo de la estadística se realiza en el método "Load"</remarks>
        /// <param name="idEntidad">Id de la entidad sobre el que se calcula la estadística</param>
        public void Initialize(int idEntidad)
        {
            try
            {
                // Each call replaces the filter, so properties set by LoadEntidad apply to the new
                // filter.
                Filtro = new FiltroEstadisticaEntidad();
                Moneda = new ModelMoneda().GetMonedaDefecto();

                LoadEntidad(idEntidad);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Carga las estadísticas en otro thread
        /// </summary>
        public void LoadAsync()
        {
            // A new id marks this request as the latest; results from earlier requests are
            // discarded when they finish.
            this.Filtro.IdFiltro = Guid.NewGuid();

            // The worker gets a clone, so later changes to Filtro do not affect a load already
            // running.
            ThreadPool.QueueUserWorkItem(Load, Filtro.Clone());
        }

        /// <summary>
        /// Carga las ventas de la entidad y calcula las series de la estadística
        /// </summary>
        /// <param name="state"></param>
        private void Load(object state)
        {
            FiltroEstadisticaEntidad filtro = (FiltroEstadisticaEntidad)state;
            IList<VentasPorEntidad> ventasEntidad = null;

            try
            {
                ventasEntidad = LoadVentasEntidad(filtro);
            }
            catch (Exception ex)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(
                    () =>
                    {
                        // Connection failures only switch the app offline without a message; other
                        // errors are shown to the user.
                        if (SqlExceptionHelper.IsConnectionException(ex))
                        {
                            ControlConexion.Instance.IsOnLine = false;
                        }
                        else
                        {
                            IViewManager viewManager = Container.Instance.Get<IViewManager>();
                            viewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                        }
                    })
                );
            }
            finally
            {
                // On failure the series are still built from an empty list, so the charts are
                // cleared rather than left stale.
                ventasEntidad = ventasEntidad ?? new List<VentasPorEntidad>();

                Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(
                        () =>
                        {
                            //Comprobar que el hilo es el último que se ha solicitado con el mismo filtro.
                            if (filtro.IdFiltro != this.Filtro.IdFiltro)
                                return;

                            SerieVentasMeses = new SerieGraficaVentasEntidadMeses(
                                ventasEntidad, filtro, Moneda
                            );
                            SerieVentasDias = new SerieGraficaVentasEntidadDias(
                                ventasEntidad, filtro, Moneda
                            );

                            SendOnDatosLoaded();
                        }
                    )
                );
            }
        }

        #region OnDatosLoaded
        /// <summary>
        /// Evento para indicar que se han terminado de calcular los datos de la oeración actual
        /// </summary>
        public event EventHandler<EventArgs> OnDatosLoaded;
        /// <summary>
        /// Lanza el evento OnDatosLoaded
        /// </summary>
        protected void SendOnDatosLoaded()
        {
            // The event is queued again on the dispatcher, so handlers run after the series have
            // been assigned.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(
                () =>
                {
                    if (OnDatosLoaded != null)
                    {
                        OnDatosLoaded(this, new EventArgs());
                    }
                })
            );
        }
        #endregion
    }
}
