/*
 * Builds a printable cash-count report from a prepared data object, laying out sections as bands
 * of rows whose fields are either fixed text or binding paths resolved against a DataContext.
 * Generar is the only entry point: it stores the data and loads the currency list into fields,
 * then runs each section builder in a fixed sequence that sets the order of sections in the
 * report. The private builders read those fields and query the service container for the company,
 * currencies and system currency. Per-currency sections print only currencies that both appear in
 * the loaded list and have an entry in the matching dictionary. Totals and summaries for sellers,
 * families, taxes and sales use the single system currency.
 */
using DRADEVO.Entities;
using System.Collections.Generic;
using System.Windows;

namespace DRADEVO.Model
{
  /// <summary>
  /// Report whose rows are sized so their field widths add up to the value passed to the base
  /// constructor.
  /// </summary>
  public class InformeArqueo : DRADEVO.Base.Informes.Informe
  {
    #region Private Variables

    /// <summary>
    /// Set by Generar and read by every section builder, so those builders rely on Generar having
    /// assigned it first.
    /// </summary>
    private DataInformeArqueo data;
    /// <summary>
    /// Loaded once per Generar call and shared by both per-currency sections. Its order decides the
    /// order of the currency blocks, and dictionary keys that match no currency in it are never
    /// printed.
    /// </summary>
    IList<Moneda> monedas;

    #endregion

    #region Constructors

    /// <summary>
    /// Passes 280, which matches the total row width used throughout, for example 140 + 140 in the
    /// header, 180 + 100 in the sales rows, and 80 + 10 + 100 + 90 in the breakdown detail.
    /// </summary>
    public InformeArqueo()
      : base(280)
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Calling this again on the same instance overwrites both fields before the builders run
    /// again.
    /// </summary>
    public void Generar(DataInformeArqueo data)
    {
      this.data = data;

      // Fetched before any section is built because the two per-currency builders iterate this
      // list.
      monedas = Base.Container.Instance.Get<Base.IDataServiceMoneda>().GetMonedas();

      // The order of these calls is the order of sections in the report. Note that taxes come
      // before families even though the methods are declared in another order.
      AddDatosEmpresa();
      AddCabecera();
      AddResumenMedioPago();
      AddDesgloseMedioPago();
      AddResumenVendedor();
      AddResumenImpuesto();
      AddResumenFamilia();
      AddResumenVentas();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Adds nothing at all when the service returns no company.
    /// </summary>
    private void AddDatosEmpresa()
    {
      var dsEmpresa = Base.Container.Instance.Get<Base.IDataServiceEmpresa>();
      var empresa = dsEmpresa.GetEmpresa();

      if (empresa != null)
      {
        var banda = this.AddBanda();
        // Name and tax ID are added whenever a company exists, with no emptiness check. Only the
        // later lines are optional.
        banda.AddFila(empresa.Nombre, TextAlignment.Center, Base.Informes.enumEstiloCampo.NegritaGrande);

        banda.AddFila(empresa.IdFiscal, TextAlignment.Center, Base.Informes.enumEstiloCampo.SinEstilo);

        if (!string.IsNullOrEmpty(empresa.Direccion))
          banda.AddFila(empresa.Direccion, TextAlignment.Center, Base.Informes.enumEstiloCampo.SinEstilo);

        // The postal code and town share one row, shown if either one is present.
        if (!string.IsNullOrEmpty(empresa.CodigoPostal) || !string.IsNullOrEmpty(empresa.Poblacion))
        {
          // If only one part is filled, the space remains at the edge. For example, an empty code
          // with town "X" gives " X".
          var poblacion = string.Format("{0} {1}", empresa.CodigoPostal, empresa.Poblacion);
          banda.AddFila(poblacion, TextAlignment.Center, Base.Informes.enumEstiloCampo.SinEstilo);
        }

        if (!string.IsNullOrEmpty(empresa.Telefono))
          banda.AddFila(empresa.Telefono, TextAlignment.Center, Base.Informes.enumEstiloCampo.SinEstilo);
      }
    }

    /// <summary>
    /// Each label/value pair sits on its own row of the header band.
    /// </summary>
    private void AddCabecera()
    {
      Base.Informes.BandaInformeCabecera banda = this.AddBandaCabecera();
      //Título
      banda.AddTitulo(Recursos.Strings.Get("sCierreCaja"));
      //Balanza
      Base.Informes.FormatoFila fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sBalanza")));
      // Label and value take 140 each, filling the 280 width.
      fila.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Right, Base.Informes.enumEstiloCampo.NegritaMediana, this.data.NumeroBalanza));
      //Arqueo
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sArqueo")));
      // The count number is converted to text here, while the scale number is passed as it is.
      fila.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Right, Base.Informes.enumEstiloCampo.NegritaMediana, this.data.NumeroArqueo.ToString()));
      //Inicio
      fila = banda.AddFila();
      // The date rows use a narrower label (60) so the date field can take 200.
      fila.AddCampo(new Base.Informes.FormatoCampo(60, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sInicio")));
      fila.AddCampo(new Base.Informes.FormatoCampoFecha(200, 0, Base.Informes.enumEstiloCampo.SinEstilo, data.FechaInicio, true));
      //Fin
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(60, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sFin")));
      fila.AddCampo(new Base.Informes.FormatoCampoFecha(200, 0, Base.Informes.enumEstiloCampo.SinEstilo, data.FechaFin, true));
    }

    /// <summary>
    /// For each currency with movements, adds a band holding a heading, a detail table of payment
    /// methods with their calculated amounts, and optional totals rows.
    /// </summary>
    private void AddResumenMedioPago()
    {
      //Recorro todas las monedas del sistema
      foreach (var moneda in this.monedas)
      {
        //Si la moneda tiene operaciones
        if (this.data.ResumenMedioPago.ContainsKey(moneda.IdMoneda))
        {
          //Añado banda
          Base.Informes.BandaInforme bandaResumen = this.AddBanda();
          // The blank row separates this currency block from the preceding section.
          bandaResumen.AddFilaEnBlanco();
          //Título
          bandaResumen.AddFila(Recursos.Strings.Get("sResumen") + " ( " + moneda.Descripcion + " )", TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);

          #region Detalle Medio de Pago

          // The fields added to this row hold binding paths and are resolved against each entry of
          // the DataContext assigned below.
          Base.Informes.FormatoFila filaDetalle = bandaResumen.AddFilaDetalle();

          Base.Informes.FormatoCampo campoMedioPago = filaDetalle.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Descripcion}"));
          // The header title becomes the column caption of the detail table.
          campoMedioPago.Header.Titulo = Recursos.Strings.Get("sMedioPago");

          //Calculado
          Base.Informes.FormatoCampo campoCalculado = filaDetalle.AddCampo(new Base.Informes.FormatoCampoCurrency(140, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Calculado}", moneda, false, false));
          campoCalculado.Header.Titulo = Recursos.Strings.Get("sCalculado");

          //DataContext
          filaDetalle.DataContext = this.data.ResumenMedioPago[moneda.IdMoneda].DetalleMedioPago;

          #endregion

          #region Totales

          // The cash total row appears only for a strictly positive total. A zero or negative
          // total omits the row.
          if (this.data.ResumenMedioPago[moneda.IdMoneda].TotalEfectivo > 0)
          {
            //Total en efectivo
            Base.Informes.FormatoFila filaTotalEfectivo = bandaResumen.AddFila();
            filaTotalEfectivo.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana, Recursos.Strings.Get("sTotalContado")));
            // The dictionary entry is looked up again by key. It exists because ContainsKey was
            // checked for this currency.
            filaTotalEfectivo.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Right, Base.Informes.enumEstiloCampo.NegritaMediana, moneda.FormatearImporte(this.data.ResumenMedioPago[moneda.IdMoneda].TotalEfectivo, true, true)));
          }

          // The same rule applies to the credit total: it is shown only when greater than zero.
          if (this.data.ResumenMedioPago[moneda.IdMoneda].TotalCredito > 0)
          { 
            //Total a crédito
            Base.Informes.FormatoFila filaTotalCredito= bandaResumen.AddFila();
            filaTotalCredito.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana, Recursos.Strings.Get("sTotalCredito")));
            filaTotalCredito.AddCampo(new Base.Informes.FormatoCampo(140, 0, TextAlignment.Right, Base.Informes.enumEstiloCampo.NegritaMediana, moneda.FormatearImporte(this.data.ResumenMedioPago[moneda.IdMoneda].TotalCredito, true, true)));
          }

          #endregion
        }
      }
    }

    /// <summary>
    /// For each currency with movements, adds a heading band and then, for each payment method, its
    /// own band with the concept lines and a total.
    /// </summary>
    private void AddDesgloseMedioPago()
    {
      //Recorro todas las monedas del sistema
      foreach (var moneda in this.monedas)
      {
        //Si la moneda tiene operaciones
        if (this.data.DesgloseMedioPago.ContainsKey(moneda.IdMoneda))
        {
          //Añado banda
          Base.Informes.BandaInforme bandaDesglose = this.AddBanda();
          // The blank row separates this block from the previous section.
          bandaDesglose.AddFilaEnBlanco();
          //Título
          bandaDesglose.AddFila(new Base.Informes.FormatoFila(new List<Base.Informes.FormatoCampo>() { new Base.Informes.FormatoCampo(280, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana, Recursos.Strings.Get("sDetallePorMedioPago") + " (" + moneda.Descripcion + ")") }, null));
          bandaDesglose.AddFilaSeparacion();
          //Recorremos los medios de pago que tengan operaciones
          foreach (var medioPago in this.data.DesgloseMedioPago[moneda.IdMoneda].DetallePorMedioPago.Values)
          {
            // The variable is reassigned so each payment method gets a new band, and the heading
            // band keeps only the title and separator.
            bandaDesglose = this.AddBanda();
            //Descripción del medio de pago
            bandaDesglose.AddFila(medioPago.DescripcionMedioPago, TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);

            #region Detalle

            // The detail columns are units, a 10-wide spacer, concept and amount, which adds up to
            // 80 + 10 + 100 + 90 = 280.
            Base.Informes.FormatoFila filaDetalle = bandaDesglose.AddFilaDetalle();

            filaDetalle.AddCampo(new Base.Informes.FormatoCampo(80, 0, TextAlignment.Right, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Unidades}"));
            filaDetalle.AddCampo(new Base.Informes.FormatoCampoSeparacion(10,0));

            filaDetalle.AddCampo(new Base.Informes.FormatoCampo(100, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Concepto}"));

            filaDetalle.AddCampo(new Base.Informes.FormatoCampoCurrency(90, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Importe}", moneda, true, false));

            // Binds the detail rows to this payment method's concepts.
            filaDetalle.DataContext = medioPago.Conceptos;

            #endregion

            #region Totales Medio Pago

            // The label (180) and amount (100) fill the row. The total is formatted here as text
            // rather than bound.
            Base.Informes.FormatoFila filaTotalMedioPago = bandaDesglose.AddFila();
            filaTotalMedioPago.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Right, Base.Informes.enumEstiloCampo.NegritaMediana, Recursos.Strings.Get("sTotal")));
            filaTotalMedioPago.AddCampo(new Base.Informes.FormatoCampo(100, 0, TextAlignment.Right, Base.Informes.enumEstiloCampo.NegritaMediana, moneda.FormatearImporte(medioPago.Total, true, true)));

            // The blank row separates consecutive payment methods.
            bandaDesglose.AddFilaEnBlanco();
            #endregion
          }
        }
      }
    }

    /// <summary>
    /// Lists each seller with counts, weight, units and amount. With an empty list, only the
    /// heading and separator are added.
    /// </summary>
    private void AddResumenVendedor()
    {
      //Obtenemos la moneda del sistema
      var monedaSistema = Base.Container.Instance.Get<Base.IDataServiceSistema>().GetMonedaSistema();

      var banda = this.AddBanda();
      banda.AddFila(Recursos.Strings.Get("sResumenPorVendedor"), TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);
      banda.AddFilaSeparacion();
      // Every seller adds a name row, four value rows and a blank row to the same band.
      foreach (var item in this.data.ResumenVendedor)
      {
        //Titulo
        banda.AddFila(item.Nombre, TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);

        //Número de operaciones
        var fila = banda.AddFila();
        // The 20-wide spacer indents the value rows under the seller name, and 20 + 130 + 130 =
        // 280.
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20,0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sOperaciones")));
        fila.AddCampo(new Base.Informes.FormatoCampoEntero(130, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=NumOperaciones}"));
        // Each row gets its own DataContext, so its binding reads the current seller.
        fila.DataContext = item;

        //Peso
        fila = banda.AddFila();
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20, 0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sPeso")));
        // Weight and units both use the decimal field, told apart only by the formatting kind
        // passed.
        fila.AddCampo(new Base.Informes.FormatoCampoDecimal(130, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Peso}", Base.Informes.enumTipoFormateo.Peso));
        fila.DataContext = item;

        //Unidades
        fila = banda.AddFila();
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20, 0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sUnidades")));
        fila.AddCampo(new Base.Informes.FormatoCampoDecimal(130, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Unidades}", Base.Informes.enumTipoFormateo.Cantidad));
        fila.DataContext = item;

        //Importe
        fila = banda.AddFila();
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20, 0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sImporte")));
        fila.AddCampo(new Base.Informes.FormatoCampoCurrency(130, 0, Base.Informes.enumEstiloCampo.NegritaMediana, "{Binding Path=Importe}", monedaSistema, true, false));
        fila.DataContext = item;

        // The blank row separates one seller from the next.
        banda.AddFilaEnBlanco();
      }
    }

    /// <summary>
    /// Same layout as the seller summary, but headed by each family's description.
    /// </summary>
    private void AddResumenFamilia()
    {
      //Obtenemos la moneda del sistema
      var monedaSistema = Base.Container.Instance.Get<Base.IDataServiceSistema>().GetMonedaSistema();


      var banda = this.AddBanda();
      banda.AddFila(Recursos.Strings.Get("sResumenPorFamilia"), TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);
      banda.AddFilaSeparacion();
      // An empty family list leaves just the heading and separator.
      foreach (var item in this.data.ResumenFamilia)
      {
        //Titulo
        banda.AddFila(item.Descripcion, TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);

        //Número de operaciones
        var fila = banda.AddFila();
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20, 0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sOperaciones")));
        fila.AddCampo(new Base.Informes.FormatoCampoEntero(130, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=NumOperaciones}"));
        // The DataContext is set on every row, as in the seller summary, so each binding reads the
        // current family.
        fila.DataContext = item;

        //Peso
        fila = banda.AddFila();
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20, 0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sPeso")));
        fila.AddCampo(new Base.Informes.FormatoCampoDecimal(130, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Peso}", Base.Informes.enumTipoFormateo.Peso));
        fila.DataContext = item;

        //Unidades
        fila = banda.AddFila();
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20, 0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sUnidades")));
        fila.AddCampo(new Base.Informes.FormatoCampoDecimal(130, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Unidades}", Base.Informes.enumTipoFormateo.Cantidad));
        fila.DataContext = item;

        //Importe
        fila = banda.AddFila();
        fila.AddCampo(new Base.Informes.FormatoCampoSeparacion(20, 0));
        fila.AddCampo(new Base.Informes.FormatoCampo(130, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sImporte")));
        fila.AddCampo(new Base.Informes.FormatoCampoCurrency(130, 0, Base.Informes.enumEstiloCampo.NegritaMediana, "{Binding Path=Importe}", monedaSistema, true, false));
        fila.DataContext = item;

        // The blank row separates consecutive families.
        banda.AddFilaEnBlanco();
      }

    }

    /// <summary>
    /// Adds a tax table with description, taxable base and tax amount columns. Unlike the seller
    /// and family sections, no separator row follows the heading.
    /// </summary>
    private void AddResumenImpuesto()
    {
      //Obtenemos la moneda del sistema
      var monedaSistema = Base.Container.Instance.Get<Base.IDataServiceSistema>().GetMonedaSistema();

      var banda = this.AddBanda();
      banda.AddFila(Recursos.Strings.Get("sResumenImpuestos"), TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);

      #region Detalle Impuestos

      // The detail row repeats for each entry of the tax summary assigned as DataContext below.
      Base.Informes.FormatoFila filaDetalle = banda.AddFilaDetalle();

      Base.Informes.FormatoCampo campoDescripcion = filaDetalle.AddCampo(new Base.Informes.FormatoCampo(100, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Descripcion}"));
      campoDescripcion.Header.Titulo = Recursos.Strings.Get("sDescripcion");

      // Base and amount columns are 90 each, and 100 + 90 + 90 = 280.
      Base.Informes.FormatoCampo campoBase = filaDetalle.AddCampo(new Base.Informes.FormatoCampoCurrency(90, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=BaseImponible}", monedaSistema, true, false));
      campoBase.Header.Titulo = Recursos.Strings.Get("sBaseImponible");

      Base.Informes.FormatoCampo campoCuota = filaDetalle.AddCampo(new Base.Informes.FormatoCampoCurrency(90, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=Importe}", monedaSistema, true, false));
      campoCuota.Header.Titulo = Recursos.Strings.Get("sCuota");

      //DataContext
      filaDetalle.DataContext = this.data.ResumenImpuesto;
      #endregion
      // The blank row separates the tax table from the next section.
      banda.AddFilaEnBlanco();
    }

    /// <summary>
    /// Adds fixed rows of totals for the whole period from a single summary object, formatting
    /// amounts in the system currency.
    /// </summary>
    private void AddResumenVentas()
    {
      //Obtenemos la moneda del sistema
      var monedaSistema = Base.Container.Instance.Get<Base.IDataServiceSistema>().GetMonedaSistema();

      var banda = this.AddBanda();
      banda.AddFila(Recursos.Strings.Get("sResumenVentas"), TextAlignment.Left, Base.Informes.enumEstiloCampo.NegritaMediana);
      banda.AddFilaSeparacion();
      // Each sales total is added as a label and value pair on its own row, with DataContext set
      // on every row so each binding resolves against ResumenVentas.
      var fila = banda.AddFila();
      //Recuento
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sNumeroVentas")));
      // Counts use the integer field. Returned units also use it here, whereas the seller and
      // family summaries show units as decimals.
      fila.AddCampo(new Base.Informes.FormatoCampoEntero(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=NumVentas}"));
      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sNumeroAbonos")));
      fila.AddCampo(new Base.Informes.FormatoCampoEntero(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=NumAbonos}"));

      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sUnidadesDevueltas")));
      fila.AddCampo(new Base.Informes.FormatoCampoEntero(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=UnidadesDevueltas}"));
      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sPesoDevuelto")));
      // Returned weight uses decimal formatting of the weight kind, as weight does in the seller
      // and family rows.
      fila.AddCampo(new Base.Informes.FormatoCampoDecimal(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=PesoDevuelto}", Base.Informes.enumTipoFormateo.Peso));

      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sImporteProduccion")));
      // From here on, the monetary totals bind to the system currency with the same flags as the
      // other summaries.
      fila.AddCampo(new Base.Informes.FormatoCampoCurrency(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=ImporteProduccion}", monedaSistema, true, false));
      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sImporteDevuelto")));
      fila.AddCampo(new Base.Informes.FormatoCampoCurrency(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=ImporteDevuelto}", monedaSistema, true, false));
      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sImporteDescuentos")));
      fila.AddCampo(new Base.Informes.FormatoCampoCurrency(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=ImporteDescuentos}", monedaSistema, true, false));
      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sImporteVentas")));
      fila.AddCampo(new Base.Informes.FormatoCampoCurrency(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=ImporteVentas}", monedaSistema, true, false));


      fila.DataContext = data.ResumenVentas;
      fila = banda.AddFila();
      fila.AddCampo(new Base.Informes.FormatoCampo(180, 0, TextAlignment.Left, Base.Informes.enumEstiloCampo.SinEstilo, Recursos.Strings.Get("sMediaVenta")));
      // The average per sale is read from the summary object as provided, not computed in this
      // method.
      fila.AddCampo(new Base.Informes.FormatoCampoCurrency(100, 0, Base.Informes.enumEstiloCampo.SinEstilo, "{Binding Path=MediaPorVenta}", monedaSistema, true, false));
      // Assigned after the fields are added, so the bindings in the last row share the same source object.
      fila.DataContext = data.ResumenVentas;
    }

    #endregion

  }
}
