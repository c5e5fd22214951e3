/*
 * Base for statistics reports that lay themselves out as bands of rows while they are being
 * constructed, sized either for a narrow receipt roll or for an A4 page. The constructor fixes the
 * row limit and loads company, default-section and terminal data. It then writes the header for
 * the chosen paper and hands over to the subclass's body generator. Protected Add...Filtrado
 * helpers let subclasses print the active filters in the same band style. GetInformeImpresion asks
 * the subclass once for a full-length print copy and caches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
    public abstract class InformeEstadisticaBase<T> : Informe, IInformeEstadistica
        where T : VirtualSource
    {
        /// <summary>
        /// One of these is passed to the Informe base as the page width, and subclasses size their
        /// FormatoCampo widths against the same constants.
        /// </summary>
        protected const double WIDTH_PAPEL_TIQUET = 280;
        protected const double WIDTH_PAPEL_A4 = 793; //era 800, pero se pone a 793 para hacer bien los cálculos con el tamaño real

        /// <summary>
        /// Items que se mostrarán en las previsualizaciones
        /// </summary>
        public const int TOP_ITEMS_PREVISUALIZACION = 1000;

        /// <summary>
        /// Filled by CargarInformacionInicial before any header is drawn; left at null or 0 when
        /// loading fails.
        /// </summary>
        protected Empresa empresa;
        protected int numeroBalanza;
        protected string nombreMostrador;
        private string descripcionInforme;

        /// <summary>
        /// Set only in the constructor, before any generator runs, so overrides can rely on these
        /// values.
        /// </summary>
        protected T Source { get; private set; }
        /// <summary>
        /// Upper bound for the rows a body generator emits. For example, topItems 1000 with 250
        /// records gives 250, topItems 1000 with 5000 records gives 1000, and topItems 0 with 5000
        /// records gives 5000. A null source gives 0.
        /// </summary>
        protected int NumeroItemsAGenerar { get; private set; }
        public bool IsInformePapelA4 { get; private set; }

        /// <summary>
        /// Genera el informe al crearse: cabecera segun el papel y despues el cuerpo, con como mucho
        /// topItems filas de la fuente (todas con 0).
        /// </summary>
        protected InformeEstadisticaBase(T source, int topItems, string descripcionInforme, bool isInformePapelA4)
            : base(isInformePapelA4 ? WIDTH_PAPEL_A4 : WIDTH_PAPEL_TIQUET)
        {
            this.Source = source;
            this.descripcionInforme = descripcionInforme;
            this.IsInformePapelA4 = isInformePapelA4;
            // Un limite de 0 (la copia para imprimir) genera todas las filas.
            this.NumeroItemsAGenerar = source == null ? 0
                : (topItems > 0 ? Math.Min(topItems, source.NumeroTotalRegistros) : source.NumeroTotalRegistros);

            // Must run before the headers, which print empresa, numeroBalanza and nombreMostrador.
            // The abstract generators are called from here inside the base constructor, so they
            // run before any derived constructor body.
            CargarInformacionInicial();
            if (isInformePapelA4)
            {
                GenerarCabeceraInformeA4();
                GenerarInformeA4();
            }
            else
            {
                GenerarCabeceraInformeTiquet();
                GenerarInformeTiquet();
            }
        }

        /// <summary>
        /// Invoked from the base constructor after the tiquet header; an override must not depend
        /// on state the derived constructor body would set.
        /// </summary>
        protected abstract void GenerarInformeTiquet();

        protected abstract void GenerarInformeA4();

        /// <summary>
        /// One try covers all three lookups, so an exception from any service skips the remaining
        /// ones and is swallowed. The report is then built with whatever was loaded so far.
        /// </summary>
        private void CargarInformacionInicial() 
        {
            try 
            {
                IDataServiceEmpresa dataServiceEmpresa = Container.Instance.Get<IDataServiceEmpresa>();
                this.empresa = dataServiceEmpresa.GetEmpresa();

                IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
                Seccion seccion = dataServiceArticulo.GetSeccionDefecto();

                // A section without a name leaves nombreMostrador null, and both headers treat
                // that as "no counter".
                if (seccion != null && !string.IsNullOrEmpty(seccion.Nombre))
                {                    
                    this.nombreMostrador = seccion.Nombre;
                }

                IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                Terminal terminal = dataServiceSistema.GetTerminal();

                // With no terminal, numeroBalanza stays 0 and is printed as 0.
                if (terminal != null)
                {
                    this.numeroBalanza = terminal.Numero;
                }
            }
            catch
            {
            }
            
        }

        #region Tiquet Info

        /// <summary>
        /// Each helper adds its own band, so the header order is company, date, then scale and
        /// counter.
        /// </summary>
        private void GenerarCabeceraInformeTiquet()
        {
            AddEmpresaInformeTiquet(this.empresa);
            AddFechaHoraInformeTiquet();
            AddBalanzaAndMostradorInformeTiquet(this.numeroBalanza, this.nombreMostrador);
        }

        private void AddEmpresaInformeTiquet(Empresa empresa)
        {
            // A null company produces no band at all, not even the trailing blank row.
            if (empresa == null) { return; }

            BandaInforme banda = AddBanda();
            if (!string.IsNullOrEmpty(empresa.Nombre))
            {
                banda.AddFila(empresa.Nombre, TextAlignment.Center, enumEstiloCampo.Bold);
            }
            if (!string.IsNullOrEmpty(empresa.Direccion))
            {
                banda.AddFila(empresa.Direccion, TextAlignment.Center);
            }
            // Gives "(C) P" when both the postal code C and the town P are set, "(C)" or "P" when
            // only one is set, and "" when neither is. That row is added even when empty,
            // producing a blank line.
            string cpPoblacion = "";
            if (!string.IsNullOrEmpty(empresa.CodigoPostal)) { cpPoblacion = "(" + empresa.CodigoPostal + ")"; }
            if (!string.IsNullOrEmpty(empresa.Poblacion))
            {
                if (string.IsNullOrEmpty(empresa.CodigoPostal)) { cpPoblacion = empresa.Poblacion; }
                else { cpPoblacion = cpPoblacion + " " + empresa.Poblacion; }
            }
            banda.AddFila(cpPoblacion, TextAlignment.Center);
            if (!string.IsNullOrEmpty(empresa.Provincia))
            {
                banda.AddFila(empresa.Provincia, TextAlignment.Center);
            }
            // Blank row separates the company block from the following bands.
            banda.AddFilaEnBlanco();
        }

        private void AddBalanzaAndMostradorInformeTiquet(int numeroBalanza, string nombreMostrador)
        {
            BandaInforme banda = AddBanda();

            // The scale number is always printed; the counter name is appended after " - " only
            // when known.
            string balanza = Strings.Get("sBalanza") + ": " + numeroBalanza.ToString();
            if (!string.IsNullOrEmpty(nombreMostrador))
            {
                balanza = balanza + " - " + nombreMostrador;
            }
            banda.AddFila(balanza, TextAlignment.Left);
        }

        private void AddFechaHoraInformeTiquet()
        {
            BandaInforme banda = AddBanda();

            // DateTime.Now is read twice, so the date and the time come from two separate reads,
            // both formatted with Strings.Cultura.
            string fecha = Strings.Get("sFecha") +  ": " + DateTime.Now.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat) + " " + DateTime.Now.ToString("HH:mm:ss", Strings.Cultura.DateTimeFormat);
            banda.AddFila(fecha, TextAlignment.Left);
        }
        #endregion

        #region A4Info

        /// <summary>
        /// The A4 header puts the report description, scale and counter, and date in one band after
        /// the company block.
        /// </summary>
        private void GenerarCabeceraInformeA4()
        {
            AddEmpresaInformeA4(this.empresa);
            AddInformacionInformeA4(this.descripcionInforme, this.numeroBalanza, this.nombreMostrador);
        }

        /// <summary>
        /// Same content and rules as the tiquet version, but left-aligned for the page.
        /// </summary>
        private void AddEmpresaInformeA4(Empresa empresa)
        {
            if (empresa == null) { return; }

            BandaInforme banda = AddBanda();
            if (!string.IsNullOrEmpty(empresa.Nombre))
            {
                banda.AddFila(empresa.Nombre, TextAlignment.Left, enumEstiloCampo.Bold);
            }
            if (!string.IsNullOrEmpty(empresa.Direccion))
            {
                banda.AddFila(empresa.Direccion, TextAlignment.Left);
            }
            string cpPoblacion = "";
            if (!string.IsNullOrEmpty(empresa.CodigoPostal)) { cpPoblacion = "(" + empresa.CodigoPostal + ")"; }
            if (!string.IsNullOrEmpty(empresa.Poblacion))
            {
                if (string.IsNullOrEmpty(empresa.CodigoPostal)) { cpPoblacion = empresa.Poblacion; }
                else { cpPoblacion = cpPoblacion + " " + empresa.Poblacion; }
            }
            banda.AddFila(cpPoblacion, TextAlignment.Left);
            if (!string.IsNullOrEmpty(empresa.Provincia))
            {
                banda.AddFila(empresa.Provincia, TextAlignment.Left);
            }
            banda.AddFilaEnBlanco();
        }

        //Aqui está la linea 2 (descripción del informe) 
        //Aqui esta la linea 3(numero de balanza, mostrador)
        //Aqui esta la linea 4 (fecha) 
        private void AddInformacionInformeA4(string descripcionInforme, int numeroBalanza, string nombreMostrador)
        {
            BandaInforme banda = AddBanda();

            //Linea 2
            if (!string.IsNullOrEmpty(descripcionInforme))
            {
                banda.AddFila(descripcionInforme, TextAlignment.Left, enumEstiloCampo.Italic);
            }

            //Linea 3
            string balanza;
            // Unlike the tiquet header, the A4 header prints the scale line only when a counter
            // name exists, so a terminal number alone is not shown.
            if(!string.IsNullOrEmpty(nombreMostrador))
            {
                balanza = string.Format("{0}: {1} - {2}: {3}", Strings.Get("sBalanza"), numeroBalanza.ToString(), Strings.Get("sMostrador"), nombreMostrador);
                banda.AddFila(balanza, TextAlignment.Left, enumEstiloCampo.BoldItalic);
            }

            //Linea4
            string fecha = Strings.Get("sFecha") + ": " + DateTime.Now.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat) + " " + DateTime.Now.ToString("HH:mm:ss", Strings.Cultura.DateTimeFormat);
            // The date line is always printed, even when the description and scale lines are
            // skipped.
            banda.AddFila(fecha, TextAlignment.Left);    
        }
        #endregion

        #region Filtro
        /// <summary>
        /// DateTime.MinValue marks an unset bound.
        /// </summary>
        protected void AddPeriodoFiltrado(DateTime fechaInicio, DateTime fechaFin)
        {
            // With both bounds unset the filter is not shown and no band is added.
            if (fechaInicio == DateTime.MinValue && fechaFin == DateTime.MinValue) { return; }

            BandaInforme banda = AddBanda();
            string textoPeriodo = Strings.Get("sPeriodo") + ": ";

            // No end gives "sAPartirDe <start>", equal bounds give one date, and any other
            // combination gives "<start> - <end>".
            if (fechaFin == DateTime.MinValue) { textoPeriodo = textoPeriodo + Strings.Get("sAPartirDe") + " " + fechaInicio.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat); }
            else if (fechaInicio.CompareTo(fechaFin) == 0) { textoPeriodo = textoPeriodo + fechaInicio.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat); }
            else { textoPeriodo = textoPeriodo + fechaInicio.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat) + " - " + fechaFin.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat); }
            banda.AddFila(textoPeriodo, TextAlignment.Left);
        }

        protected void AddTipoDocumentoFiltrado(IList<int> tiposDocumento)
        {
            // An empty list adds nothing.
            if (tiposDocumento.Count == 0 || tiposDocumento.Count == 4) { return; } //4 => todos ellos

            //Construir el texto a partir de la lista tiposDocumento
            StringBuilder strTiposDocumento = new StringBuilder();
            for (int i = 0; i < tiposDocumento.Count; i++)
            {
                // A separator goes before every entry after the first, so a value the switch does
                // not match adds nothing itself but still leaves its ", ".
                if (i > 0) { strTiposDocumento.Append(", "); }

                switch (tiposDocumento[i])
                {
                    case (int)TipoDocumento.AutoServicio:
                        strTiposDocumento.Append(Strings.Get("sAutoServicio"));
                        break;
                    case (int)TipoDocumento.Envasado:
                        strTiposDocumento.Append(Strings.Get("sEnvasado"));
                        break;
                    case (int)TipoDocumento.Factura:
                        strTiposDocumento.Append(Strings.Get("sFacturas"));
                        break;
                    case (int)TipoDocumento.Tiquet:
                        strTiposDocumento.Append(Strings.Get("sTiquets"));
                        break;
                }
            }

            //Generar el informe, teniendo en cuenta si el destino es papel A4 o tiquet
            BandaInforme banda = AddBanda();
            // On A4 the whole text is one field spanning the page width. On a receipt it becomes a
            // blank row, a title row and a row with the list, each at the full receipt width.
            if (this.IsInformePapelA4)
            {
                FormatoFila formatoFila = banda.AddFilaDetalle();
                        
                string contenido = string.Format("{0}: {1}", Strings.Get("sTiposDocumento"), strTiposDocumento.ToString());
                formatoFila.AddCampo(new FormatoCampo(WIDTH_PAPEL_A4, 0, TextAlignment.Left, enumEstiloCampo.Normal, contenido));

                banda.AddFila(formatoFila);
            }
            else 
            {
                banda.AddFilaEnBlanco();

                FormatoFila filaTitulo = banda.AddFilaDetalle();
                string titulo = Strings.Get("sTiposDocumento") + ":";
                filaTitulo.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Normal, titulo));
                banda.AddFila(filaTitulo);

                FormatoFila formatoFila = banda.AddFilaDetalle();
                formatoFila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.Normal, strTiposDocumento.ToString()));
                banda.AddFila(formatoFila);
            }

        }

        protected void AddMonedaFiltrado(Moneda moneda)
        {
            // Each filter helper below follows the same pattern: a null filter adds nothing,
            // otherwise a band with "label: value" is added.
            if (moneda == null) { return; }

            BandaInforme banda = AddBanda();
            StringBuilder strMoneda = new StringBuilder(Strings.Get("sMoneda"));
            
            strMoneda.Append(": ");
                               
            // An empty description still prints the label, giving "sMoneda: ".
            if (!string.IsNullOrEmpty(moneda.Descripcion)) 
            {
                strMoneda.Append(moneda.Descripcion);
            }

            banda.AddFila(strMoneda.ToString(), TextAlignment.Left);
        }

        protected void AddMostradorFiltrado(Seccion seccion)
        {
            if (seccion == null) { return; }

            BandaInforme banda = AddBanda();
            StringBuilder strSeccion = new StringBuilder();

            strSeccion.AppendFormat("{0}: ", Strings.Get("sMostrador"));

            // Same rule: an empty description leaves just "sMostrador: ".
            if (!string.IsNullOrEmpty(seccion.Descripcion)) 
            {
                strSeccion.Append(seccion.Descripcion);
            }

            banda.AddFila(strSeccion.ToString(), TextAlignment.Left);
        }

        protected void AddFamiliaFiltrado(Familia familia)
        {
            if (familia == null) { return; }

            BandaInforme banda = AddBanda();
            StringBuilder strFamilia = new StringBuilder();

            strFamilia.AppendFormat("{0}: ", Strings.Get("sFamilia"));

            // Same rule: an empty description leaves just "sFamilia: ".
            if (!string.IsNullOrEmpty(familia.Descripcion))
            {
                strFamilia.Append(familia.Descripcion);
            }

            banda.AddFila(strFamilia.ToString(), TextAlignment.Left);
        }

        protected void AddTarifaFiltrado(Tarifa tarifa)
        {
            if (tarifa == null) { return; }

            BandaInforme banda = AddBanda();
            StringBuilder strTarifa = new StringBuilder();

            strTarifa.AppendFormat("{0}: ", Strings.Get("sTarifa"));

            // Same rule: an empty description leaves just "sTarifa: ".
            if (!string.IsNullOrEmpty(tarifa.Descripcion)) 
            {
                strTarifa.Append(tarifa.Descripcion);
            }

            banda.AddFila(strTarifa.ToString(), TextAlignment.Left);
        }

        protected void AddNumeroBalanza(Balanza balanza)
        {
            if (balanza == null) { return; }

            BandaInforme banda = AddBanda();
            StringBuilder strBalanza = new StringBuilder();

            // The number is printed even when it is 0.
            strBalanza.AppendFormat("{0}: {1}", Strings.Get("sNumeroBalanza"), balanza.Numero.ToString());

            banda.AddFila(strBalanza.ToString(), TextAlignment.Left);
        }

        protected void AddFichaTrazabilidadFiltrada(FichaTrazabilidad fichaTrazabilidad)
        {
            if (fichaTrazabilidad == null) { return; }

            BandaInforme banda = AddBanda();

            // A null alias prints as an empty value, not as "null".
            string alias = string.IsNullOrEmpty(fichaTrazabilidad.Alias) ? "" : fichaTrazabilidad.Alias;
            string fichaTrazabilidadFiltrada = string.Format("{0}: {1}", Strings.Get("sFichaTrazabilidad"), alias);

            banda.AddFila(fichaTrazabilidadFiltrada, TextAlignment.Left);
        }

        protected void AddVendedorFiltrado(Usuario vendedor)
        {
            if (vendedor == null) { return; }

            BandaInforme banda = AddBanda();

            // A null name prints as an empty value.
            string nombreVendedor = string.IsNullOrEmpty(vendedor.Nombre) ? "" : vendedor.Nombre;
            string vendedorFiltrado = string.Format("{0}: {1}", Strings.Get("sVendedor"), nombreVendedor);

            banda.AddFila(vendedorFiltrado, TextAlignment.Left);
        }

        protected void AddModoTraining(Boolean modoTraining)
        {
            // Only training mode adds a band; otherwise nothing is written.
            if (modoTraining)
            {
                BandaInforme banda = AddBanda();

                string trainingMode = Strings.Get("sModoTraining");
                banda.AddFila(trainingMode, TextAlignment.Left);
            }
        }
        #endregion

        #region IInformeEstadistica implementation

        /// <summary>
        /// The first call builds the copy through the subclass, and later calls return that same
        /// instance. It keeps this report's paper format.
        /// </summary>
        public IInformeEstadistica GetInformeImpresion()
        {
            if (informeImpresion == null)
            {
                informeImpresion = BuildInformeImpresion(IsInformePapelA4);
            }
            return informeImpresion;
        }

        /// <summary>
        /// Subclasses return a separate report meant for printing, typically without the preview
        /// row limit.
        /// </summary>
        protected abstract IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4);

        private IInformeEstadistica informeImpresion;
        #endregion
    }
}
