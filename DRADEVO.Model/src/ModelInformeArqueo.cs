/*
 * Builds the cash-count report for a terminal. Initialize loads currencies, payment methods, the
 * terminal number and the document types counted in the cash count. GetInforme calls Initialize
 * once when needed, then queries the report data service per currency and payment method and for
 * sellers, taxes, families and sales, and passes the collected data to InformeArqueo.Generar. In
 * both methods a connection error sets ControlConexion.Instance.IsOnLine to false and any other
 * error shows its message in a message box, after which GetInforme returns the report object as it
 * stands.
 */
using System.Collections.Generic;
using System;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ModelInformeArqueo : NotifyPropertyClass
    {
        #region Propiedades
        private IList<Moneda> Monedas { get; set; }
        private IList<MedioPago> MediosPago { get; set; }
        /// <summary>
        /// Terminal.Numero, or 0 when no terminal is returned.
        /// </summary>
        public int NumeroBalanzaTerminal { get; private set; }
        private bool IsInitialized { get; set; }
        /// <summary>
        /// Passed to every report query, so only documents of these types are counted.
        /// </summary>
        private List<TipoDocumento> TiposDocumentoIncluidosArqueo { get; set; }
        #endregion

        #region Métodos

        public void Initialize()
        {
            try
            {
                IDataServiceMoneda serviceMoneda = Container.Instance.Get<IDataServiceMoneda>();
                Monedas = serviceMoneda.GetMonedas();

                IDataServiceMedioPago serviceMedioPago = Container.Instance.Get<IDataServiceMedioPago>();
                MediosPago = serviceMedioPago.GetMediosPago(new FiltroMedioPago());

                IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
                Terminal terminal = serviceSistema.GetTerminal();
                NumeroBalanzaTerminal = terminal == null ? 0 : terminal.Numero;

                // Ticket, invoice and self-service are always included; packaged sales are added
                // only when the terminal asks for them.
                TiposDocumentoIncluidosArqueo = new List<TipoDocumento>();
                TiposDocumentoIncluidosArqueo.Add(TipoDocumento.Tiquet);
                TiposDocumentoIncluidosArqueo.Add(TipoDocumento.Factura);
                TiposDocumentoIncluidosArqueo.Add(TipoDocumento.AutoServicio);
                if (terminal != null && terminal.IncluirVentasEnvasadoEnArqueo)
                    TiposDocumentoIncluidosArqueo.Add(TipoDocumento.Envasado);
            }
            catch (Exception ex)
            {
                if (SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                }
                else
                {
                    IViewManager manager = Container.Instance.Get<IViewManager>();
                    manager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
            finally
            {
                // Runs even after a failure, so the lists are never null and IsInitialized is set:
                // GetInforme does not retry a failed load, and missing currencies or payment
                // methods just leave their blocks out.
                Monedas = Monedas ?? new List<Moneda>();
                MediosPago = MediosPago ?? new List<MedioPago>();
                TiposDocumentoIncluidosArqueo = TiposDocumentoIncluidosArqueo ?? new List<TipoDocumento>();
                IsInitialized = true;
            }
        }

        public InformeArqueo GetInforme(Arqueo arqueo, string numeroBalanza)
        {
            // Loads the lookup lists on the first call only; later calls reuse them, so changed
            // currencies or payment methods need another Initialize call.
            if (!IsInitialized)
                Initialize();

            // Returned as created when the cash count is not found or any query fails, since
            // Generar is only called at the end.
            InformeArqueo result = new InformeArqueo();

            try
            {
                IDataServiceInformeArqueo service = Container.Instance.Get<IDataServiceInformeArqueo>();
                IDataServiceArqueo serviceArqueo = Container.Instance.Get<IDataServiceArqueo>();

                DataInformeArqueo data = new DataInformeArqueo();

                data.NumeroArqueo = arqueo.Numero;
                data.NumeroBalanza = numeroBalanza;

                // Reloaded by id to get the start and end dates; the passed object only supplies
                // Numero and IdArqueo.
                Arqueo datosArqueo = serviceArqueo.GetArqueoById(arqueo.IdArqueo);

                if (datosArqueo == null)
                    return result; //Mostramos un informe vacío.

                data.FechaInicio = datosArqueo.FechaInicio;
                data.FechaFin = datosArqueo.FechaFin;

                //Resumen medios de pago.
                foreach (Moneda moneda in Monedas)
                {
                    DataInformeArqueo.BloqueResumenMedioPago bloqueResumen = new DataInformeArqueo.BloqueResumenMedioPago();
                    bloqueResumen.DetalleMedioPago = service.GetResumenMediosPago(moneda.IdMoneda, arqueo.IdArqueo, TiposDocumentoIncluidosArqueo);

                    // Credit rows add Calculado to TotalCredito; the others add Calculado to
                    // TotalEfectivo and SobrePago to TotalCambio. Example: a credit row with
                    // Calculado 50 and a cash row with Calculado 100 and SobrePago 5 give
                    // TotalCredito 50, TotalEfectivo 100 and TotalCambio 5.
                    foreach (DataInformeArqueo.DetalleMedioPago dato in bloqueResumen.DetalleMedioPago)
                    {
                        if (dato.IsACredito)
                        {
                            bloqueResumen.TotalCredito += dato.Calculado;
                        }
                        else
                        {
                            bloqueResumen.TotalCambio += dato.SobrePago;
                            bloqueResumen.TotalEfectivo += dato.Calculado;
                        }
                    }

                    // A currency with no payment rows gets neither a summary nor a breakdown
                    // block.
                    if (bloqueResumen.DetalleMedioPago.Count > 0)
                    {
                        data.ResumenMedioPago.Add(moneda.IdMoneda, bloqueResumen);

                        DataInformeArqueo.BloqueDesgloseMedioPago bloqueDesglose = new DataInformeArqueo.BloqueDesgloseMedioPago();
                        foreach (MedioPago medioPago in MediosPago)
                        {
                            DataInformeArqueo.DetalleDesgloseMedioPago detalle = service.GetDesgloseMedioPago(medioPago.IdMedioPago
                                , moneda.IdMoneda
                                , arqueo.IdArqueo, TiposDocumentoIncluidosArqueo);
                            // Payment methods with no concepts are left out; the service result
                            // lacks the id and description, so they are filled from the loaded
                            // MedioPago.
                            if (detalle.Conceptos.Count > 0)
                            {
                                detalle.IdMedioPago = medioPago.IdMedioPago;
                                detalle.DescripcionMedioPago = medioPago.Descripcion;

                                bloqueDesglose.DetallePorMedioPago.Add(medioPago.IdMedioPago, detalle);

                                // Each concept text is used as a resource key and replaced by the
                                // resource string it maps to.
                                foreach (var concepto in detalle.Conceptos)
                                    concepto.Concepto = DRADEVO.Recursos.Strings.Get(concepto.Concepto);
                            }
                        }
                        data.DesgloseMedioPago.Add(moneda.IdMoneda, bloqueDesglose);
                    }
                }

                //Resumen por vendedor.
                data.ResumenVendedor = service.GetResumenVendedor(arqueo.IdArqueo, TiposDocumentoIncluidosArqueo);
                foreach (DataInformeArqueo.DataVendedor dato in data.ResumenVendedor)
                {
                    // Rows with an empty seller name get the resource string for the key
                    // "sSinVendedor".
                    if (string.IsNullOrEmpty(dato.Nombre))
                        dato.Nombre = DRADEVO.Recursos.Strings.Get("sSinVendedor");
                }

                //Resumen por impuesto.
                data.ResumenImpuesto = service.GetResumenImpuesto(arqueo.IdArqueo, TiposDocumentoIncluidosArqueo);

                //Resumen por familia
                data.ResumenFamilia = service.GetResumenFamilia(arqueo.IdArqueo, TiposDocumentoIncluidosArqueo);
                foreach (DataInformeArqueo.DataFamilia dato in data.ResumenFamilia)
                {
                    // Only rows with id 0 and no description are renamed; a family with id 0 that
                    // has a description keeps it.
                    if (dato.IdFamilia == 0 && string.IsNullOrEmpty(dato.Descripcion))
                        dato.Descripcion = DRADEVO.Recursos.Strings.Get("sArticulosVarios");
                }

                //Resumen Ventas
                data.ResumenVentas = service.GetResumenVentas(arqueo.IdArqueo, TiposDocumentoIncluidosArqueo);

                result.Generar(data);
            }
            catch (Exception ex)
            {
                if (SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                }
                else
                {
                    IViewManager manager = Container.Instance.Get<IViewManager>();
                    manager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
            return result;
        }

        #endregion
    }
}
