/*
 * Builds the system sales report for a date range that starts as today. SetPeriodo is the only way
 * to change the range, and each change notifies the dates and the period label for binding.
 * GenerarInforme gathers ticket and invoice figures, plus packaging sales when the terminal asks
 * for them, from the cash count data service into a DataInformeArqueo: per-currency payment
 * summaries and breakdowns, then seller, tax, family and sales summaries, and passes it to
 * InformeVentasSistema.Generar. Currencies and payment methods are loaded once and kept for the
 * model's lifetime.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ModelInformeVentasSistema : NotifyPropertyClass
    {
        DateTime fechaIncio;
        DateTime fechaFin;
        private IList<MedioPago> mediosPago;
        private IList<Moneda> monedas;

        public ModelInformeVentasSistema()
        {
            SetPeriodo(DateTime.Today, DateTime.Today);
        }

        public DateTime FechaInicio
        {
            get { return fechaIncio; }
            // Private setter, so only SetPeriodo changes the date, and an unchanged value raises
            // nothing; the label is notified as well because it is built from both dates.
            private set
            {
                if (fechaIncio != value)
                {
                    fechaIncio = value;
                    SendPropertyChanged("LabelPeriodoFiltroInforme");
                    SendPropertyChanged("FechaInicio");
                }
            }
        }

        public DateTime FechaFin
        {
            get { return fechaFin; }
            private set
            {
                if (fechaFin != value)
                {
                    fechaFin = value;
                    SendPropertyChanged("LabelPeriodoFiltroInforme");
                    SendPropertyChanged("FechaFin");
                }
            }
        }

        public string LabelPeriodoFiltroInforme
        {
            get
            {
                string periodo = HelperDateTime.GetPeriodoAsString(fechaIncio, fechaFin);

                return periodo;
            }
        }

        /// <summary>
        /// Sets start then end; when both change, LabelPeriodoFiltroInforme is notified twice, once
        /// after each date.
        /// </summary>
        public void SetPeriodo(DateTime fechaInicio, DateTime fechaFin)
        {
            FechaInicio = fechaInicio;
            FechaFin = fechaFin;
        }

        /// <summary>
        /// Returns the report object in every case; when anything throws, Generar has not run on it
        /// and the error is handled below instead of propagating.
        /// </summary>
        public InformeVentasSistema GenerarInforme()
        {
            InformeVentasSistema informe = new InformeVentasSistema();
            try
            {
                IDataServiceInformeArqueo dataServiceArqueo = Container.Instance.Get<IDataServiceInformeArqueo>();
                Container.Instance.Get<IDataServiceArqueo>();

                //Sólo se usan documentos de venta, no servicio a comidas ni pre-documentos
                List<TipoDocumento> tiposDocumento = new List<TipoDocumento>();
                tiposDocumento.Add(TipoDocumento.Ticket);
                tiposDocumento.Add(TipoDocumento.Factura);

                // Packaging documents count only when a terminal is found and
                // IncluirVentasEnvasadoEnArqueo is set; with no terminal the report covers tickets
                // and invoices alone.
                Terminal terminal = new ModelTerminal().GetTerminal();
                if (terminal != null && terminal.IncluirVentasEnvasadoEnArqueo)
                    tiposDocumento.Add(TipoDocumento.Envasado);

                DataInformeArqueo datoInforme = new DataInformeArqueo();

                datoInforme.FechaInicio = FechaInicio;
                datoInforme.FechaFin = FechaFin;
                

                #region RESUMEN

                foreach (Moneda moneda in GetMonedas())
                {
                    DataInformeArqueo.BloqueResumenMedioPago bloqueResumen = new DataInformeArqueo.BloqueResumenMedioPago();

                    //resumen por medio de pago
                    bloqueResumen.DetalleMedioPago = dataServiceArqueo.GetResumenMediosPago(moneda.IdMoneda, fechaIncio, fechaFin, tiposDocumento);
                    // Currency totals: credit lines add Calculado to TotalCredito; every other
                    // line adds Calculado to TotalEfectivo and SobrePago to TotalCambio. Lines of
                    // 50 with 5 overpaid, 20 with nothing overpaid and a credit line of 30 give
                    // TotalEfectivo 70, TotalCambio 5 and TotalCredito 30.
                    foreach (var detalleMedio in bloqueResumen.DetalleMedioPago)
                    {
                        if (detalleMedio.IsACredito)
                        {
                            // PROBLEMAS AL CONTROLAR SI EL PAGO ES "A credito"
                            // EN ESE CASO NO GENERA CAMBIO
                            // LO CONTROLO POR SISTEMA PONIENDOLE EL CALCULADO
                            bloqueResumen.TotalCredito += detalleMedio.Calculado;
                        }
                        else
                        {
                            bloqueResumen.TotalCambio += detalleMedio.SobrePago;
                            bloqueResumen.TotalEfectivo += detalleMedio.Calculado;
                        }
                    }
                    //solo se añaden las monedas para las que haya algún movimiento asociado, directa o indirectamente
                    if (bloqueResumen.DetalleMedioPago.Count > 0)
                    {
                        datoInforme.ResumenMedioPago.Add(moneda.IdMoneda, bloqueResumen);

                        DataInformeArqueo.BloqueDesgloseMedioPago bloqueDesglose = new DataInformeArqueo.BloqueDesgloseMedioPago();
                        //desglose por medio de pago
                        foreach (MedioPago medioPago in GetMediosPago())
                        {
                            var dataDesglose = dataServiceArqueo.GetDesgloseMedioPago(medioPago.IdMedioPago, moneda.IdMoneda, FechaInicio, FechaFin, tiposDocumento);
                            if (dataDesglose.Conceptos.Count > 0)
                            {
                                dataDesglose.IdMedioPago = medioPago.IdMedioPago;
                                dataDesglose.DescripcionMedioPago =  medioPago.Descripcion;
                                bloqueDesglose.DetallePorMedioPago.Add(medioPago.IdMedioPago, dataDesglose);
                                //translate
                                foreach (var item in dataDesglose.Conceptos)
                                {
                                     item.Concepto = Recursos.Strings.Get(item.Concepto);
                                }
                            }
                        }
                        datoInforme.DesgloseMedioPago.Add(moneda.IdMoneda, bloqueDesglose);
                    }
                }
                #endregion

                #region RESUMEN POR VENDEDOR
                datoInforme.ResumenVendedor = dataServiceArqueo.GetResumenVendedor(FechaInicio, FechaFin, tiposDocumento);
                // Rows with a null or empty seller name are labelled with the 'sSinVendedor'
                // resource text.
                foreach (DataInformeArqueo.DataVendedor vendedor in datoInforme.ResumenVendedor)
                {
                    if (string.IsNullOrEmpty(vendedor.Nombre))
                        vendedor.Nombre = Recursos.Strings.Get("sSinVendedor");
                }
                #endregion

                #region RESUMEN POR IMPUESTO
                // NO DESGLOSADO POR MONEDAS
                datoInforme.ResumenImpuesto = dataServiceArqueo.GetResumenImpuesto(FechaInicio, FechaFin, tiposDocumento);
                #endregion

                #region RESUMEN POR FAMILIA
                // NO DESGLOSADO POR MONEDAS
                datoInforme.ResumenFamilia = dataServiceArqueo.GetResumenFamilia(FechaInicio, FechaFin, tiposDocumento);
                foreach (DataInformeArqueo.DataFamilia familia in datoInforme.ResumenFamilia)
                {
                    // A family row with id 0 and no description is labelled 'sArticulosVarios'; an
                    // id 0 row that has a description keeps it.
                    if (familia.IdFamilia == 0 && string.IsNullOrEmpty(familia.Descripcion))
                    {
                        familia.Descripcion = Recursos.Strings.Get("sArticulosVarios");
                    }

                }
                #endregion

                #region RESUMEN VENTAS

                datoInforme.ResumenVentas = dataServiceArqueo.GetResumenVentas(fechaIncio, fechaFin, tiposDocumento);
                #endregion

                informe.Generar(datoInforme);
            }
            catch (Exception error)
            {
                // A connection failure only marks the app offline, with no message; any other
                // error is shown to the user.
                if (SqlExceptionHelper.IsConnectionException(error))
                {
                    ControlConexion.Instance.IsOnLine = false;
                }
                else
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, error.Message);
                }
            }
            return informe;
        }

        /// <summary>
        /// Loads payment methods once, without discontinued ones, and reuses the list on later
        /// calls. On failure it reports the error as GenerarInforme does and stores an empty list,
        /// so later calls return that empty list without retrying and reports carry no
        /// payment-method breakdown.
        /// </summary>
        private IList<MedioPago> GetMediosPago()
        {
            try
            {
                if (mediosPago == null)
                {
                    IDataServiceMedioPago servicioMediosPago = Container.Instance.Get<IDataServiceMedioPago>();
                    FiltroMedioPago filtro = new FiltroMedioPago();
                    filtro.VerDescatalogados = false;
                    mediosPago = servicioMediosPago.GetMediosPago(filtro);
                }
            }
            catch (Exception ex)
            {
                if (SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                }
                else
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }

                mediosPago = new List<MedioPago>();
            }

            return mediosPago;
        }

        /// <summary>
        /// Same caching as GetMediosPago, for currencies; an empty list, whether from failure or
        /// from no data, leaves the report with no per-currency blocks.
        /// </summary>
        private IList<Moneda> GetMonedas()
        {
            try
            {
                if (monedas == null)
                {
                    IDataServiceMoneda servicioMonedas = Container.Instance.Get<IDataServiceMoneda>();
                    monedas = servicioMonedas.GetMonedas();
                }
            }
            catch (Exception ex)
            {
                if (SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                }
                else
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }

                monedas = new List<Moneda>();
            }

            return monedas;
        }
    }
}
