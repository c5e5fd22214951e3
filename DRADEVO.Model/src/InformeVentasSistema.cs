/*
 * Builds a printed sales report from a DataInformeArqueo by appending bands of rows to the base
 * Informe in a fixed sequence. The sequence is company data, a header with the period,
 * per-currency payment summaries and breakdowns, then system-currency summaries by seller, tax,
 * family and overall sales. Detail rows take binding paths as text and get the data to show as
 * DataContext, so the property names in those strings must match the data objects. The field
 * widths in every row add up to the 280 passed to the base constructor. Nothing is added until
 * Generar is called; the fields hold its input for the private builders.
 */
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using System;
using System.Windows.Controls;
using System.Windows;
using DRADEVO.Recursos;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    /// <summary>
    /// Implementa un informe de las ventas por medio de pago, vendedor, impuesto, familia y resumen de ventas.
    /// </summary>
    public class InformeVentasSistema : Informe
    {
        /// <summary>
        /// Input of the last Generar call, read by every section builder.
        /// </summary>
        private DataInformeArqueo data;
        /// <summary>
        /// Currencies loaded in Generar; they decide which per-currency sections appear and in what
        /// order.
        /// </summary>
        private IList<Moneda> monedas;

        /// <summary>
        /// Constructor
        /// </summary>
        public InformeVentasSistema()
            : base(280) //octavos de pulgada para imprimir el informe
        {
        }

        /// <summary>
        /// Genera un informe
        /// </summary>
        public void Generar(DataInformeArqueo data)
        {
            this.data = data;

            // With null data nothing is added to the report and the currencies are not loaded.
            if (this.data == null)
            {
                return;
            }

            // Currencies must be loaded before the payment sections, which iterate them.
            var serviceMoneda = Container.Instance.Get<IDataServiceMoneda>();
            monedas = serviceMoneda.GetMonedas();

            // The order of these calls is the order in which the sections appear in the report.
            AddDatosEmpresa();
            AddCabecera();
            AddResumenMedioPago();
            AddDesgloseMedioPago();
            AddResumenVendedor();
            AddResumenImpuesto();
            AddResumenFamilia();
            AddResumenVentas(); //incluye el total general            
        }

        /// <summary>
        /// Añade datos de la empresa al informe
        /// </summary>
        private void AddDatosEmpresa()
        {
            var service = Container.Instance.Get<IDataServiceEmpresa>();
            Empresa empresa = service.GetEmpresa();
            // Without company data the report starts directly with the header. Name and fiscal id
            // are always printed; address, town and phone lines are printed only when they have
            // text.
            if (empresa != null)
            {
                BandaInforme bandaDatos = AddBanda();
                bandaDatos.AddFila(empresa.Nombre, TextAlignment.Center, enumEstiloCampo.Grande);
                bandaDatos.AddFila(empresa.IdFiscal, TextAlignment.Center);
                if (!string.IsNullOrEmpty(empresa.Direccion))
                {
                    bandaDatos.AddFila(empresa.Direccion, TextAlignment.Center);
                }
                if ((!string.IsNullOrEmpty(empresa.CodigoPostal)) || (!string.IsNullOrEmpty(empresa.Poblacion)))
                {
                    // Postal code and town share one line, separated by a space; if only one is
                    // present, the line has a leading or trailing space.
                    string poblacion = string.Format("{0} {1}", empresa.CodigoPostal, empresa.Poblacion);
                    bandaDatos.AddFila(poblacion, TextAlignment.Center);

                }
                if (!string.IsNullOrEmpty(empresa.Telefono))
                {
                    bandaDatos.AddFila(empresa.Telefono, TextAlignment.Center);
                }
            }
        }

        /// <summary>
        /// Añade la cabecera
        /// </summary>
        private void AddCabecera()
        {
            BandaInformeCabecera bandaCabecera = AddBandaCabecera();
            bandaCabecera.AddTitulo(Strings.Get("sInformeVentas"));
            // Custom format: day, abbreviated month name and four-digit year, in the culture taken
            // from Strings.
            string macro = "dd MMM yyyy";
            string periodo = Strings.Get("sPeriodo") + ": ";
            // DateTime.MinValue as end date means an open period, printed as "from" the start
            // date.
            if (data.FechaFin == DateTime.MinValue)
            {
                periodo += Strings.Get("sAPartirDe") + " " + data.FechaInicio.ToString(macro, Strings.Cultura.DateTimeFormat);
            }
            else
            {
                // A start equal to the end prints a single date; otherwise the period is printed
                // as start - end.
                if (data.FechaInicio.CompareTo(data.FechaFin) == 0)
                {
                    periodo += data.FechaInicio.ToString(macro, Strings.Cultura.DateTimeFormat);
                }
                else
                {
                    periodo += data.FechaInicio.ToString(macro, Strings.Cultura.DateTimeFormat) + " - " + data.FechaFin.ToString(macro, Strings.Cultura.DateTimeFormat);
                }
            }

            {
                FormatoFila fila = bandaCabecera.AddFila();
                fila.AddCampo(new FormatoCampo(280d, 0, TextAlignment.Left, enumEstiloCampo.Normal, periodo));
            }
        }

        /// <summary>
        /// Añade la info referente al total de medio de pago
        /// </summary>        
        private void AddResumenMedioPago()
        {
            // One band per currency present in ResumenMedioPago, in the order of the currency
            // list. Dictionary entries whose key is not in that list are not printed.
            foreach (Moneda divisa in monedas)
            {
                if (data.ResumenMedioPago.ContainsKey(divisa.IdMoneda))
                {
                    BandaInforme band = base.AddBanda();
                    band.AddFilaEnBlanco();
                    band.AddFila(Strings.Get("sResumen") + " ( " + divisa.Descripcion + " )", TextAlignment.Left, enumEstiloCampo.Negrita);

                    //detalle del resumen, con cabecera
                    FormatoFila filaDetalle = band.AddFilaDetalle();
                    // Two 140-wide columns fill the 280 width; the header titles come from the
                    // localized strings.
                    FormatoCampo campo = filaDetalle.AddCampo(new FormatoCampo(140, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Descripcion}"));
                    campo.Header.Titulo = Strings.Get("sMedioPago");

                    campo = filaDetalle.AddCampo(new FormatoCampoCurrency(140, 0, enumEstiloCampo.Normal, "{Binding Path=Calculado}", divisa, false, false));
                    campo.Header.Titulo = Strings.Get("sCalculado");

                    // The binding paths Descripcion and Calculado are resolved against this
                    // currency's DetalleMedioPago.
                    filaDetalle.DataContext = data.ResumenMedioPago[divisa.IdMoneda].DetalleMedioPago;

                    // Cash and credit totals get a bold row only when they are greater than zero,
                    // so a currency with neither shows just the detail.
                    if (data.ResumenMedioPago[divisa.IdMoneda].TotalEfectivo > 0)
                    {
                        FormatoFila fila = band.AddFila();
                        fila.AddCampo(new FormatoCampo(140, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sTotalContado")));
                        fila.AddCampo(new FormatoCampo(140, 0, TextAlignment.Right, enumEstiloCampo.Negrita, divisa.FormatearImporte(data.ResumenMedioPago[divisa.IdMoneda].TotalEfectivo, true, true)));
                    }

                    if (data.ResumenMedioPago[divisa.IdMoneda].TotalCredito > 0)
                    {
                        FormatoFila fila = band.AddFila();
                        fila.AddCampo(new FormatoCampo(140, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sTotalCredito")));
                        fila.AddCampo(new FormatoCampo(140, 0, TextAlignment.Right, enumEstiloCampo.Negrita, divisa.FormatearImporte(data.ResumenMedioPago[divisa.IdMoneda].TotalCredito, true, true)));
                    }
                }
            }
        }

        /// <summary>
        /// Añade el desglose del total por medio de pago
        /// </summary>        
        private void AddDesgloseMedioPago()
        {
            foreach (Moneda divisa in monedas)
            {
                // Same currency filtering as the summary: only currencies found both in the list
                // and in DesgloseMedioPago get a breakdown.
                if (data.DesgloseMedioPago.ContainsKey(divisa.IdMoneda))
                {
                    BandaInforme band;

                    band = base.AddBanda();
                    band.AddFilaEnBlanco();
                    //titulo
                    band.AddFila(new FormatoFila(new List<FormatoCampo> { new FormatoCampo(280, 0, TextAlignment.Left, enumEstiloCampo.Negrita, Strings.Get("sDetallePorMedioPago") + " (" + divisa.Descripcion + ")") }, null));
                    band.AddFilaSeparacion();

                    // Each payment method gets its own band, so band is replaced here and the
                    // title band keeps only the heading and separator.
                    foreach (DataInformeArqueo.DetalleDesgloseMedioPago medio in data.DesgloseMedioPago[divisa.IdMoneda].DetallePorMedioPago.Values)
                    {
                        band = base.AddBanda();
                        band.AddFila(medio.DescripcionMedioPago, TextAlignment.Left, enumEstiloCampo.Negrita);
                        //detalle del resumen
                        FormatoFila filaDetalle = band.AddFilaDetalle();
                        // Columns of 80 + 10 + 100 + 90 = 280: units, a spacer, concept and
                        // amount, bound on each entry of Conceptos.
                        filaDetalle.AddCampo(new FormatoCampo(80, 0, TextAlignment.Right, enumEstiloCampo.Normal, "{Binding Path=Unidades}"));
                        filaDetalle.AddCampo(new FormatoCampoSeparacion(10, 0));
                        filaDetalle.AddCampo(new FormatoCampo(100, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Concepto}"));
                        filaDetalle.AddCampo(new FormatoCampoCurrency(90, 0, enumEstiloCampo.Normal, "{Binding Path=Importe}", divisa, true, false));
                        filaDetalle.DataContext = medio.Conceptos;
                        //total
                        FormatoFila filaTotal = band.AddFila();
                        // 180 + 100 = 280, so the right-aligned total ends at the same edge as the
                        // right-aligned amount column above it.
                        filaTotal.AddCampo(new FormatoCampo(180, 0, TextAlignment.Right, enumEstiloCampo.Negrita, Strings.Get("sTotal")));
                        filaTotal.AddCampo(new FormatoCampo(100, 0, TextAlignment.Right, enumEstiloCampo.Negrita, divisa.FormatearImporte(medio.Total, true, true)));
                        band.AddFilaEnBlanco();
                    }
                }
            }
        }

        /// <summary>
        /// Añade el resumen diario por vendedor
        /// </summary>
        private void AddResumenVendedor()
        {
            // Amounts in the seller, tax, family and overall summaries use the system currency,
            // not the per-currency list.
            Moneda moneda = Container.Instance.Get<IDataServiceSistema>().GetMonedaSistema();

            //creamos una sola banda para que nunca se separen
            BandaInforme band = base.AddBanda();
            band.AddFila(Strings.Get("sResumenPorVendedor"), TextAlignment.Left, enumEstiloCampo.Negrita);
            band.AddFilaSeparacion();

            // Each seller gets a bold name row and four rows (operations, weight, units, amount),
            // each bound to that seller entry. With an empty list only the title and separator are
            // printed.
            foreach (DataInformeArqueo.DataVendedor resumen in data.ResumenVendedor)
            {
                band.AddFila(resumen.Nombre, TextAlignment.Left, enumEstiloCampo.Negrita);

                //detalle del resumen
                FormatoFila campos = band.AddFila();
                // A 20-wide indent, a 130-wide label and a 130-wide value make 280.
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sOperaciones")));
                campos.AddCampo(new FormatoCampoEntero(130, 0, enumEstiloCampo.Normal, "{Binding Path=NumOperaciones}"));
                campos.DataContext = resumen;

                campos = band.AddFila();
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPeso")));
                // Weight and units use FormatoCampoDecimal with their own format kind, operations
                // use FormatoCampoEntero, and the amount uses the currency field in bold.
                campos.AddCampo(new FormatoCampoDecimal(130, 0, enumEstiloCampo.Normal, "{Binding Path=Peso}", enumTipoFormateo.Peso));
                campos.DataContext = resumen;

                campos = band.AddFila();
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sUnidades")));
                campos.AddCampo(new FormatoCampoDecimal(130, 0, enumEstiloCampo.Normal, "{Binding Path=Unidades}", enumTipoFormateo.Unidades));
                campos.DataContext = resumen;

                campos = band.AddFila();
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporte")));
                campos.AddCampo(new FormatoCampoCurrency(130, 0, enumEstiloCampo.Negrita, "{Binding Path=Importe}", moneda, true, false));
                campos.DataContext = resumen;

                band.AddFilaEnBlanco();
            }
        }

        /// <summary>
        /// Añade el resumen diario por familia
        /// </summary>
        private void AddResumenFamilia()
        {
            // Same layout as the seller summary, bound to family entries with Descripcion as the
            // heading. A change to one layout usually needs the same change in the other.
            Moneda moneda = Container.Instance.Get<IDataServiceSistema>().GetMonedaSistema();

            //creamos una sola banda para que nunca se separen
            BandaInforme band = base.AddBanda();
            band.AddFila(Strings.Get("sResumenPorFamilia"), TextAlignment.Left, enumEstiloCampo.Negrita);
            band.AddFilaSeparacion();

            foreach (DataInformeArqueo.DataFamilia resumen in data.ResumenFamilia)
            {
                band.AddFila(resumen.Descripcion, TextAlignment.Left, enumEstiloCampo.Negrita);

                //detalle del resumen
                FormatoFila campos = band.AddFila();
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sOperaciones")));
                campos.AddCampo(new FormatoCampoEntero(130, 0, enumEstiloCampo.Normal, "{Binding Path=NumOperaciones}"));
                campos.DataContext = resumen;

                campos = band.AddFila();
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPeso")));
                campos.AddCampo(new FormatoCampoDecimal(130, 0, enumEstiloCampo.Normal, "{Binding Path=Peso}", enumTipoFormateo.Peso));
                campos.DataContext = resumen;

                campos = band.AddFila();
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sUnidades")));
                campos.AddCampo(new FormatoCampoDecimal(130, 0, enumEstiloCampo.Normal, "{Binding Path=Unidades}", enumTipoFormateo.Unidades));
                campos.DataContext = resumen;

                campos = band.AddFila();
                campos.AddCampo(new FormatoCampoSeparacion(20, 0));
                campos.AddCampo(new FormatoCampo(130, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporte")));
                campos.AddCampo(new FormatoCampoCurrency(130, 0, enumEstiloCampo.Negrita, "{Binding Path=Importe}", moneda, true, false));
                campos.DataContext = resumen;

                band.AddFilaEnBlanco();
            }
        }

        /// <summary>
        /// Añade el resumen diario por impuesto
        /// </summary>
        private void AddResumenImpuesto()
        {
            // Unlike the seller and family summaries there is no separator row; the detail row
            // carries its own column headers.
            Moneda moneda = Container.Instance.Get<IDataServiceSistema>().GetMonedaSistema();

            BandaInforme band = base.AddBanda();
            band.AddFila(Strings.Get("sResumenImpuestos"), TextAlignment.Left, enumEstiloCampo.Negrita);
            //detalle del resumen, con cabecera
            FormatoFila filaDetalle = band.AddFilaDetalle();
            // Columns of 100 + 90 + 90 = 280: description, taxable base, and Importe shown under
            // the sCuota heading.
            FormatoCampo campo = filaDetalle.AddCampo(new FormatoCampo(100, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Descripcion}"));
            campo.Header.Titulo = Strings.Get("sDescripcion");

            campo = filaDetalle.AddCampo(new FormatoCampoCurrency(90, 0, enumEstiloCampo.Normal, "{Binding Path=BaseImponible}", moneda, true, false));
            campo.Header.Titulo = Strings.Get("sBaseImponible");

            campo = filaDetalle.AddCampo(new FormatoCampoCurrency(90, 0, enumEstiloCampo.Normal, "{Binding Path=Importe}", moneda, true, false));
            campo.Header.Titulo = Strings.Get("sCuota");
            //el contenido como propiedad
            filaDetalle.DataContext = data.ResumenImpuesto;

            band.AddFilaEnBlanco();
        }

        /// <summary>
        /// Añade el resumen de ventas
        /// </summary>
        private void AddResumenVentas()
        {
            // This section is the last one added; per the comment in Generar it carries the
            // overall total.
            Moneda moneda = Container.Instance.Get<IDataServiceSistema>().GetMonedaSistema();

            BandaInforme band = base.AddBanda();
            band.AddFila(Strings.Get("sResumenVentas"), TextAlignment.Left, enumEstiloCampo.Negrita);
            band.AddFilaSeparacion();

            // Each label/value pair gets its own row bound to ResumenVentas;
            // labels are 180 wide and values 100, one 280-wide pair per row.
            FormatoFila fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sNumeroVentas")));
            fila.AddCampo(new FormatoCampoEntero(100, 0, enumEstiloCampo.Normal, "{Binding Path=NumVentas}"));
            // Every row sets its own DataContext to the same ResumenVentas; a row added without it
            // would not get ResumenVentas for its bindings.
            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sNumeroAbonos")));
            fila.AddCampo(new FormatoCampoEntero(100, 0, enumEstiloCampo.Normal, "{Binding Path=NumAbonos}"));

            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sUnidadesDevueltas")));
            fila.AddCampo(new FormatoCampoEntero(100, 0, enumEstiloCampo.Normal, "{Binding Path=UnidadesDevueltas}"));

            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sPesoDevuelto")));
            // Returned weight uses the decimal weight format, counts use the integer field and
            // amounts use the system currency.
            fila.AddCampo(new FormatoCampoDecimal(100, 0, enumEstiloCampo.Normal, "{Binding Path=PesoDevuelto}", enumTipoFormateo.Peso));
            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporteProduccion")));
            fila.AddCampo(new FormatoCampoCurrency(100, 0, enumEstiloCampo.Normal, "{Binding Path=ImporteProduccion}", moneda, true, false));

            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporteDevuelto")));
            fila.AddCampo(new FormatoCampoCurrency(100, 0, enumEstiloCampo.Normal, "{Binding Path=ImporteDevuelto}", moneda, true, false));
            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporteDescuentos")));
            fila.AddCampo(new FormatoCampoCurrency(100, 0, enumEstiloCampo.Normal, "{Binding Path=ImporteDescuentos}", moneda, true, false));
            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sImporteVentas")));
            fila.AddCampo(new FormatoCampoCurrency(100, 0, enumEstiloCampo.Normal, "{Binding Path=ImporteVentas}", moneda, true, false));
            fila.DataContext = data.ResumenVentas;
            fila = band.AddFila();
            fila.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sMediaVenta")));
            // The average per sale is read from MediaPorVenta as supplied in the data; it is not
            // calculated here.
            fila.AddCampo(new FormatoCampoCurrency(100, 0, enumEstiloCampo.Normal, "{Binding Path=MediaPorVenta}", moneda, true, false));

            fila.DataContext = data.ResumenVentas;
        }
    }
}
