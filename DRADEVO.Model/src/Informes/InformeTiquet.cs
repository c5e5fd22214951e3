/*
 * Builds a printable ticket report 280 units wide from a sales document and a ticket template. The
 * constructor walks the template's elements in Posicion order and, for each one, appends bands
 * through the Generar method picked by TipoElemento. Those methods read the document and, where
 * needed, data services resolved from Container.Instance for company, system, document and barcode
 * data. The fields of each multi-column row have fixed widths that add up to the 280 given to the
 * base class. Some element flags mean something else for certain types: in the header
 * TextAlignment is the level of detail and IsBold prints the logo, and in the total IsBold allows
 * the training line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using System.Globalization;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Informes
{
    public class InformeTiquet : Informe
    {
        public InformeTiquet(Documento documento, PlantillaTiquet plantilla)
            : base(280)//Estandar para Tiquet de 80 mm
        {
            // With no template or no elements the report is left with no bands, but it keeps its
            // 280 width.
            if ((plantilla == null) || (plantilla.Elementos == null))
            {
                return;
            }

            // OrderBy is a stable sort, so elements with the same Posicion keep their template
            // order. A TipoElemento that matches no case adds nothing, and an element type listed
            // twice in the template is rendered twice.
            List<ElementoTiquet> elementos = plantilla.Elementos.OrderBy(t => t.Posicion).ToList();
            BandaInforme banda;
            foreach (ElementoTiquet item in elementos)
            {
                switch (item.TipoElemento)
                {
                    case ElementoTiquet.TIPO_CABECERA_EMPRESA:
                        this.GenerarCabeceraTiquet(documento, item);
                        break;
                    case ElementoTiquet.TIPO_FECHA_NUMERO:
                        // When more than one copy is requested, a blank row and the bold centered
                        // sDuplicado text come just before the date and number block.
                        if (documento.NumCopias > 1)
                        {
                            banda = AddBanda();
                            banda.AddFilaEnBlanco();
                            banda.AddFila(Strings.Get("sDuplicado"),TextAlignment.Center, enumEstiloCampo.Negrita);
                        }
                        
                        this.GenerarFechaNumero(documento, item);
                        break;
                    case ElementoTiquet.TIPO_LINEAS:
                        this.GenerarLineas(documento, item);
                        break;
                    case ElementoTiquet.TIPO_TOTAL:
                        this.GenerarTotal(documento, item);
                        break;
                    case ElementoTiquet.TIPO_VENDEDOR:
                        this.GenerarVendedor(documento, item);
                        break;
                    case ElementoTiquet.TIPO_TEXTOLIBRE:
                        this.GenerarTextoLibre(documento, item);
                        break;
                    case ElementoTiquet.TIPO_MEDIOSPAGO:
                        this.GenerarMediosPago(documento, item);
                        break;
                    case ElementoTiquet.TIPO_DESGLOSE_IMPUESTOS:
                        this.GenerarImpuestos(documento, item);
                        break;
                    case ElementoTiquet.TIPO_CODIGOBARRAS:
                        this.GenerarCodigoBarras(documento, item);
                        break;
                }
            }
        }

        /// <summary>
        /// Prints the company block and then, on its own, the customer block. The customer block is
        /// printed even when the company service returns no company.
        /// </summary>
        private void GenerarCabeceraTiquet(Documento documento, ElementoTiquet item)
        {
            IDataServiceEmpresa dataServiceEmpresa = Container.Instance.Get<IDataServiceEmpresa>();
            Empresa empresa = dataServiceEmpresa.GetEmpresa();
            if (empresa != null)
            {
                BandaInforme banda = AddBanda();
                short tipo = item.TextAlignment;
                bool negrita = item.IsBold;
                // IsBold on a header element means print the company logo, 150 wide, above the
                // text.
                if (negrita)
                {
                    banda.AddImagen(empresa.ImagenLogo, 150);
                }
                
                // TextAlignment here is a level of detail rather than an alignment. With 0 there
                // is no company text, with 1 the name and tax id, and with 2 also the address,
                // postcode and town, and phone.
                if (tipo > 0)
                {
                    banda.AddFila(empresa.Nombre, System.Windows.TextAlignment.Center, enumEstiloCampo.Emphasized);
                    banda.AddFila(empresa.IdFiscal, System.Windows.TextAlignment.Center);
                    if (tipo == 2)
                    {
                        if (!String.IsNullOrEmpty(empresa.Direccion))
                        {
                            banda.AddFila(empresa.Direccion, TextAlignment.Center);
                        }
                        // The postcode and town line prints if either part is present, so with no
                        // postcode it starts with a space before the town.
                        if (!String.IsNullOrEmpty(empresa.CodigoPostal) || !String.IsNullOrEmpty(empresa.Poblacion))
                        {
                            string linea = String.Format("{0} {1}", empresa.CodigoPostal, empresa.Poblacion);
                            banda.AddFila(linea, TextAlignment.Center);
                        }
                        if (!string.IsNullOrEmpty(empresa.Telefono))
                        {
                            banda.AddFila(empresa.Telefono, TextAlignment.Center);
                        }
                    }
                }
            }
                
            
            // Customer details print only when a contact is attached. The name and NIF lines print
            // even if they are empty, while address and postcode/town are skipped when blank.
            if (documento.Contacto != null)
            {
                BandaInforme banda = AddBanda();
                banda.AddFila(Strings.Get("sDatosCliente"), TextAlignment.Center, enumEstiloCampo.Negrita);
                banda.AddFila(documento.Contacto.Nombre);
                banda.AddFila(documento.Contacto.NIF);
                if (!String.IsNullOrEmpty(documento.Contacto.Direccion))
                {
                    banda.AddFila(documento.Contacto.Direccion);
                }
                if (!String.IsNullOrEmpty(documento.Contacto.CodigoPostal) || !String.IsNullOrEmpty(documento.Contacto.Poblacion))
                {
                    banda.AddFila(documento.Contacto.CodigoPostal + " " + documento.Contacto.Poblacion);
                }
            }
        }

        /// <summary>
        /// Prints the header rows that identify the ticket inside separator lines: the terminal and
        /// counter with the padded number, then the date and time, and for refunds the number of
        /// the related document.
        /// </summary>
        private void GenerarFechaNumero(Documento documento, ElementoTiquet item)
        {
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();

            string nombreMostrador = dataServiceSistema.GetNombreMostrador(documento.IdSeccion);
            // The terminal label joins the terminal number and the counter name for the document's
            // section; terminal 3 at a counter named Caja gives "3-Caja".
            string mostrador = String.Format("{0}-{1}", documento.NumeroTerminal, nombreMostrador);
            string numero = HelperString.FillTextWithCharacter(documento.Numero.ToString(), "0", 7);
            DateTimeFormatInfo dateTimeFormat = Strings.Cultura.DateTimeFormat;
            // The "d" format is the short date pattern of the culture in Strings.Cultura, so the
            // date order follows the configured language.
            string fecha = documento.Fecha.ToString("d", dateTimeFormat);

            string hora = HelperHora.GetIdHoraAsString(documento.Hora);
            BandaInforme banda = AddBanda();
            banda.AddFilaSeparacion();           

            // The simplified invoice heading and series number print only for a ticket (the type
            // AsignarSerie numbers) outside training mode; a null Serie gives "-15" for series number 15.
            if (documento.TipoDocumento == (int)TipoDocumento.Tiquet && !documento.ModoTraining)
            {
                banda.AddFila(Strings.Get("sFacturaSimplificada"),TextAlignment.Center, enumEstiloCampo.Negrita);
                string serieNumero = ((documento.Serie != null) ? documento.Serie : "") + "-" + documento.NumeroSerie.ToString();
                banda.AddFila(serieNumero, TextAlignment.Left);
            }

            // Two 140-wide fields make a 280-wide row, the counter on the left and the bold number
            // on the right.
            FormatoCampo formatoMostrador = new FormatoCampo(140, 0, TextAlignment.Left, enumEstiloCampo.Normal, mostrador);
            FormatoCampo formatoNumero = new FormatoCampo(140, 0, TextAlignment.Right, enumEstiloCampo.Negrita, numero);
            banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoMostrador, formatoNumero }));
            FormatoCampo formatoFecha = new FormatoCampo(140, 0, TextAlignment.Left, enumEstiloCampo.Normal, fecha);
            FormatoCampo formatoHora = new FormatoCampo(140, 0, TextAlignment.Right, enumEstiloCampo.Normal, hora);
            banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoFecha, formatoHora }));

            // IdDocumentoAbono is 0 when no refund is linked. Its sign chooses the label: positive
            // gives sAbonado, negative gives sAbonoDeTiquet. Its absolute value is the id of the
            // other document, so -42 loads document 42 with the sAbonoDeTiquet label.
            if (documento.IdDocumentoAbono != 0)
            {
                IDataServiceDocumento DocumentoService = Container.Instance.Get<IDataServiceDocumento>();

                string textoAbono = (documento.IdDocumentoAbono > 0) ? Strings.Get("sAbonado") : Strings.Get("sAbonoDeTiquet");
                int idAbonado = Math.Abs(documento.IdDocumentoAbono);
                Documento tiquetAbonado = DocumentoService.GetDocumento(idAbonado, documento.IsLoadedOnLine);
                // If the linked document cannot be loaded, the refund rows are left out and the
                // block ends with the closing separator.
                if (tiquetAbonado != null)
                {
                    banda.AddFilaSeparacion();
                    FormatoCampo formatoAbonado= new FormatoCampo(140, 0, TextAlignment.Left, enumEstiloCampo.Normal, textoAbono);
                    string numeroAbonado = HelperString.FillTextWithCharacter(tiquetAbonado.Numero.ToString(), "0", 7);  
                    FormatoCampo formatoNumeroAbonado = new FormatoCampo(140, 0, TextAlignment.Right, enumEstiloCampo.Normal, numeroAbonado);
                    banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoAbonado, formatoNumeroAbonado }));
                }    
            }
            
            banda.AddFilaSeparacion();
        }

        /// <summary>
        /// Adds a detail band that repeats for each document line. It binds to a
        /// SourceLineasDocumento built from the document, set as DataContext. The bound fields are
        /// laid out as 280, then 170 + 110, then 280, so each group fills the ticket width.
        /// </summary>
        private void GenerarLineas(Documento documento, ElementoTiquet item)
        {
            if((documento != null) && (documento.Lineas != null))
            {
                DataContext = new SourceLineasDocumento(documento);
                BandaInforme banda = AddBanda();
                FormatoFila fila = banda.AddFilaDetalle();
                
                fila.AddCampo(new FormatoCampo(280, 0, TextAlignment.Left, enumEstiloCampo.Negrita, "{Binding Path=Descripcion}"));
                fila.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=LabelUnidadesXPrecio}"));
                fila.AddCampo(new FormatoCampo(110, 0, TextAlignment.Right, enumEstiloCampo.Normal, "{Binding Path=LabelTotalLinea}"));
                fila.AddCampo(new FormatoCampo(280, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=LabelDescuento}"));
            }
        }

        /// <summary>
        /// Prints the totals block. When taxes are not included in prices, one row per tax comes
        /// before the total; when they are included, GenerarImpuestos prints them instead. The two
        /// conditions on ImpuestosIncluidos exclude each other, so taxes never appear twice.
        /// </summary>
        private void GenerarTotal(Documento documento, ElementoTiquet item)
        {
            if (documento != null)
            {
                BandaInforme banda = AddBanda();
                banda.AddFilaSeparacion();            

                // The discount row appears only for a non-zero document discount percentage, with
                // its label and percentage on the left and the bold discount amount on the right.
                if (documento.PorcentajeDescuento != 0)
                {
                    string label = Strings.Get("sAbreviaturaDescuento") + " " + documento.LabelPorcentajeDescuento;
                    FormatoCampo formatoLabel = new FormatoCampo(110, 0, TextAlignment.Right, enumEstiloCampo.Normal, label);
                    FormatoCampo formatoImporte = new FormatoCampo(170, 0, TextAlignment.Right, enumEstiloCampo.Negrita, documento.LabelTotalDescuento);
                    banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoLabel, formatoImporte }));
                }

                if ((!documento.ImpuestosIncluidos) && (documento.Impuestos.Count > 0))
                {
                    foreach (ImpuestoDocumento impuesto in documento.Impuestos)
                    {
                        string descripcion = (impuesto.TipoImpuesto == null) ? "" : impuesto.TipoImpuesto.Descripcion;
                        FormatoCampo formatoDescripcion = new FormatoCampo(100, 0, TextAlignment.Right, enumEstiloCampo.Normal, descripcion);
                        FormatoCampo fomatoBase = new FormatoCampo(90, 0, TextAlignment.Right, enumEstiloCampo.Normal, impuesto.LabelBaseImponible);
                        FormatoCampo formatoImporte = new FormatoCampo(90, 0, TextAlignment.Right, enumEstiloCampo.Negrita, impuesto.LabelImporte);
                        banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoDescripcion, fomatoBase, formatoImporte }));
                    }
                }

                FormatoCampo formatoLabelTotal = new FormatoCampo(110, 0, TextAlignment.Right, enumEstiloCampo.Normal, Strings.Get("sTotal"));
                // The net total uses the large style so it stands out from the rows above.
                FormatoCampo formatoImporteTotal = new FormatoCampo(170, 0, TextAlignment.Right, enumEstiloCampo.Grande, documento.LabelTotalNeto);
                banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoLabelTotal, formatoImporteTotal }));

                banda.AddFilaEnBlanco();

                // The training total line needs three things: training mode on in the
                // configuration, IsBold set on this total element, and the document itself flagged
                // as training.
                if (HelperConfigManager.UseTrainingMode && item.IsBold && documento.ModoTraining)
                {
                    string textoTraining = "Total Training : " + documento.LabelTotalNeto;
                    banda.AddFila(textoTraining, TextAlignment.Left);
                }

                // The operations count is the number of document lines, or "0" when there are no
                // lines.
                string operaciones = Strings.Get("sOperaciones") + " : " + (documento.Lineas != null? documento.Lineas.Count.ToString() : "0");
                banda.AddFila(operaciones,TextAlignment.Left);
            }
        }

        private void GenerarVendedor(Documento documento, ElementoTiquet item)
        {
            if (documento != null)
            {
                // A missing seller or an empty seller name adds no band at all, not even the blank
                // spacer row.
                if ((documento.Vendedor == null) || (String.IsNullOrEmpty(documento.Vendedor.Nombre)))
                {
                    return;
                }
                BandaInforme banda = AddBanda();
                banda.AddFilaEnBlanco();
                banda.AddFila(Strings.Get("sAtendidoPor"),TextAlignment.Left);
                banda.AddFila(documento.Vendedor.Nombre,TextAlignment.Left, enumEstiloCampo.Negrita);
            }
        }

        private void GenerarTextoLibre(Documento documento, ElementoTiquet item)
        {
            BandaInforme banda = AddBanda();
            // For free text, TextAlignment is cast straight to the WPF TextAlignment enum, so the
            // stored number picks the alignment, and IsBold chooses bold or normal.
            TextAlignment alineacion = (TextAlignment)item.TextAlignment;
            enumEstiloCampo estilo = (item.IsBold) ? enumEstiloCampo.Negrita : enumEstiloCampo.Normal;
            banda.AddFila(item.ValorTexto, alineacion, estilo);
        }

        /// <summary>
        /// Lists each payment method with the amount handed over, and adds a change row below when
        /// ImporteCambio is non-zero. The block is skipped when there are no payment entries.
        /// </summary>
        private void GenerarMediosPago(Documento documento, ElementoTiquet item)
        {
            if((documento != null) && (documento.MediosPago != null) && (documento.MediosPago.Count>0))
            {
                BandaInforme banda = AddBanda();
                banda.AddFilaEnBlanco();
                banda.AddFilaSeparacion();
                foreach (MedioPagoDocumento medioPago in documento.MediosPago)
                {
                    // A payment entry with no payment method prints an empty description but still
                    // shows its amount.
                    string descMP = (medioPago.MedioPago == null) ? "" : medioPago.MedioPago.Descripcion;
                    FormatoCampo formatoDescripcion = new FormatoCampo(150, 0, TextAlignment.Left, enumEstiloCampo.Normal, descMP);
                    FormatoCampo formatoImporte = new FormatoCampo(130, 0, TextAlignment.Right, enumEstiloCampo.Negrita, medioPago.LabelImporteEntregado);
                    banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoDescripcion, formatoImporte }));
                }
                if (documento.ImporteCambio != 0)
                {
                    banda.AddFilaSeparacion();
                    FormatoCampo formatoDescripcionCambio = new FormatoCampo(150, 0, TextAlignment.Left, enumEstiloCampo.Normal, Strings.Get("sCambio"));
                    FormatoCampo formatoImporteCambio = new FormatoCampo(130, 0, TextAlignment.Right, enumEstiloCampo.Negrita, documento.LabelImporteCambio);
                    banda.AddFila(new FormatoFila(new List<FormatoCampo>() { formatoDescripcionCambio, formatoImporteCambio }));
                }
                banda.AddFilaEnBlanco();         
            }
        }

        private void GenerarImpuestos(Documento documento, ElementoTiquet item)
        {
            // Prints the tax breakdown only when prices include taxes and there is at least one
            // tax. It shows an upper-case sImpuestosIncluidos title, a header row (tax, base,
            // amount) and one row per tax, with the three columns 100 + 90 + 90 adding up to 280.
            if ((documento != null) && (documento.ImpuestosIncluidos) && (documento.Impuestos != null) && (documento.Impuestos.Count > 0))
            {
                BandaInforme banda = AddBanda();                
                banda.AddFilaEnBlanco();
                banda.AddFila(Strings.Get("sImpuestosIncluidos").ToUpper(),TextAlignment.Center);

                if (documento.Impuestos.Count > 0)
                {
                    FormatoCampo formatoDescripcion = new FormatoCampo(100,0,TextAlignment.Left,enumEstiloCampo.Normal,Strings.Get("sImpuesto"));
                    FormatoCampo fomatoBase = new FormatoCampo(90,0,TextAlignment.Right,enumEstiloCampo.Normal,Strings.Get("sBase"));
                    FormatoCampo formatoImporte = new FormatoCampo(90,0,TextAlignment.Right,enumEstiloCampo.Normal,Strings.Get("sImporte"));
                    banda.AddFila(new FormatoFila(new List<FormatoCampo>(){formatoDescripcion,fomatoBase,formatoImporte}));
                    foreach (ImpuestoDocumento impuesto in documento.Impuestos)
                    {
                        string descripcion = (impuesto.TipoImpuesto == null) ? "" : impuesto.TipoImpuesto.Descripcion;
                        FormatoCampo dscFila = new FormatoCampo(100, 0, TextAlignment.Left, enumEstiloCampo.Normal, descripcion);
                        FormatoCampo basFila = new FormatoCampo(90, 0, TextAlignment.Right, enumEstiloCampo.Normal, impuesto.LabelBaseImponible);
                        FormatoCampo impFila = new FormatoCampo(90, 0, TextAlignment.Right, enumEstiloCampo.Normal, impuesto.LabelImporte);                       
                        banda.AddFila(new FormatoFila(new List<FormatoCampo>() { dscFila, basFila, impFila }));
                    }
                }
            }
        }

        private void GenerarCodigoBarras(Documento documento, ElementoTiquet item)
        {
            // A barcode element needs its ValorTexto, which holds the id of a barcode
            // configuration; without it nothing is added.
            if ((documento == null) || (item == null) || String.IsNullOrEmpty(item.ValorTexto))
            {
                return;
            }
                                    
            IDataServiceCodigoBarras DataServiceCodigoBarras = Container.Instance.Get<IDataServiceCodigoBarras>();
            BandaInforme banda = AddBanda();
            
            // The Guid constructor throws FormatException when ValorTexto is not in a Guid format.
            // By then the band has already been added.
            Guid IdCodigoBarras = new Guid(item.ValorTexto);
            ConfigCodigoBarras configCB =DataServiceCodigoBarras.GetCodigoBarrasById(IdCodigoBarras);
            // The configuration loaded by id is passed with the whole document and the current
            // online state, so the barcode band can take its content from the document.
            banda.AddFilaCodigoBarras(configCB, 200, 50, true, documento, ControlConexion.Instance.IsOnLine);
        }

    }
}
