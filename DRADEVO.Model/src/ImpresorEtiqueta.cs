/*
 * Prints label templates to a printer and builds on-screen previews or XPS documents of them,
 * filling each template with data from a ticket line, a whole sales document or packaging totals.
 * Each print path follows the same order: fetch the template, send feed settings if they changed,
 * fill a clone of the template, drop elements below the visible height, draw the panel, add the
 * end dot, wrap it in an XPS page and print. The static InfoImpresion holds the id and feed
 * settings of the last printed template, and CheckFeed compares against it, so feed commands are
 * sent only when those settings change. Previews follow the same fill and draw steps but use
 * sample data built in memory.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Windows.Controls;
using System.Windows.Documents;
using DRADEVO.Base.Informes;
using DRADEVO.Recursos;


namespace DRADEVO.Model
{
    /// <summary>
    /// Clase que se encarga de imprimir las etiquetas en una impresora
    /// </summary>
    public class ImpresorEtiqueta
    {
        /// <summary>
        /// Realiza la impresión de la etiqueta indicada
        /// </summary>
        /// <param name="idPlantilla">Id de la plantilla a imprimir</param>
        /// <param name="idLineaDocumento">Id de la linea de documento</param>
        /// <param name="impresora">Impresora en la que se imprime la etiqueta</param>
        /// <returns>Devuelve si la impresión se ha realizado o no</returns>
        /// <exception cref="Exception">Se produjo un error al imprimir la etiqueta</exception>
        public bool ImprimirEtiquetaArticulo(int idPlantilla, int idLineaDocumento, Impresora impresora)
        {
            // A null printer is reported as a failed print rather than an exception, before any
            // template or data lookup.
            if (impresora == null)
                return false;

            IPlantillaEtiqueta plantilla = null;
            // The template is read from the online or offline source depending on the current
            // connection state.
            plantilla = Container.Instance.Get<IDataServiceEtiqueta>().GetPlantilla(idPlantilla, ControlConexion.Instance.IsOnLine);
            if (plantilla != null)
            {
                // Feed commands go out before the label is drawn, so the printer is set up before
                // the page reaches it.
                CheckFeed(plantilla);
                // The source template stays unfilled; values for the ticket line are loaded into a
                // clone, which is what the following steps draw.
                IPlantillaEtiqueta plantillaConValores = CargarValoresPlantilla(plantilla, TipoDocumentoEtiqueta.Ticket, idLineaDocumento);
                // Elements are removed from the filled clone only, so the stored template keeps
                // its full element list.
                EliminarElementosFueraPlantilla(plantillaConValores);
                Panel panelEtiqueta = GenerarPanelEtiqueta(plantillaConValores);
                // This may grow the panel by 50 pixels, while the XPS page below is still sized
                // from the template's visible height.
                CheckPuntoFinalInforme(panelEtiqueta, impresora);
                DocumentoXps documento = new DocumentoXps(plantilla.Width, plantilla.HeightVisible);
                documento.AddElementoEtiqueta(panelEtiqueta);
                // Only this overload returns the printer's own result; the other print methods
                // return true once Imprimir has been called.
                bool res = impresora.Imprimir(documento.FixedDocument, System.Printing.PageOrientation.Portrait, 1);
                // The last-printed state is written only after printing, so the next CheckFeed
                // compares against the template that really went to the printer.
                InfoImpresion.IdUltimaPlantillaImpresa = plantilla.Id;
                InfoImpresion.ForwardFeed = plantilla.ForwardFeed;
                InfoImpresion.IsBackwardFeedEnabled = plantilla.IsBackwardFeedEnabled;
                return res;
            }
            else
                return false;
        }

        /// <summary>
        /// Realiza la impresión de la etiqueta total
        /// </summary>
        /// <param name="idPlantilla">Id de la plantilla a imprimir</param>
        /// <param name="documento">Documento de la etiqueta invidual a imprimir</param>
        /// <param name="impresora">Impresora en la que se imprime la etiqueta</param>
        /// <exception cref="Exception">Se produjo un error al imprimir la etiqueta</exception>
        public bool ImprimirEtiquetaTotal(int idPlantilla, Documento documento, Impresora impresora)
        {
            // The null-printer check comes before the document check, so a null printer returns
            // false even when documento is also null.
            if (impresora == null)
                return false;

            IPlantillaEtiqueta plantilla = null;
            plantilla = Container.Instance.Get<IDataServiceEtiqueta>().GetPlantilla(idPlantilla, ControlConexion.Instance.IsOnLine);
            if (plantilla != null)
            {
                CheckFeed(plantilla);
                // A missing document is an error, unlike a missing template, which only returns
                // false.
                if (documento != null)
                {
                    IPlantillaEtiqueta plantillaConValores = CargarValoresPlantilla(plantilla,documento);
                    EliminarElementosFueraPlantilla(plantillaConValores);
                    Panel panelEtiqueta = GenerarPanelEtiqueta(plantillaConValores);
                    CheckPuntoFinalInforme(panelEtiqueta, impresora);
                    DocumentoXps documentoXps = new DocumentoXps(plantilla.Width, plantilla.HeightVisible);
                    documentoXps.AddElementoEtiqueta(panelEtiqueta);
                    impresora.Imprimir(documentoXps.FixedDocument, System.Printing.PageOrientation.Portrait, 1);
                    InfoImpresion.IdUltimaPlantillaImpresa = plantilla.Id;
                    InfoImpresion.ForwardFeed = plantilla.ForwardFeed;
                    InfoImpresion.IsBackwardFeedEnabled = plantilla.IsBackwardFeedEnabled;
                    return true;
                }
                else
                    throw new Exception(Strings.Get("sDocumentoNoEncontrado"));
            }
            else
                return false;
        }

        /// <summary>
        /// Realiza la impresión de la etiqueta total
        /// </summary>
        /// <param name="idPlantilla">Id de la plantilla a imprimir</param>
        /// <param name="idDocumento">Id del documento de la etiqueta invidual a imprimir</param>
        /// <param name="impresora">Impresora en la que se imprime la etiqueta</param>
        /// <exception cref="Exception">Se produjo un error al imprimir la etiqueta</exception>
        public bool ImprimirEtiquetaTotal(int idPlantilla, int idDocumento, Impresora impresora)
        {
            // Returns false before fetching anything when no printer is given.
            if (impresora == null)
                return false;

            IDataServiceEtiqueta dataService = Container.Instance.Get<IDataServiceEtiqueta>();
            IPlantillaEtiqueta plantilla = dataService.GetPlantilla(idPlantilla, ControlConexion.Instance.IsOnLine);
            if (plantilla != null)
            {
                CheckFeed(plantilla);
                IDataServiceDocumento documentoService = Container.Instance.Get<IDataServiceDocumento>();
                // Unlike the overload that takes a Documento, this one loads the document itself
                // and completes its related data before filling the label.
                Documento documento = documentoService.GetDocumento(idDocumento, ControlConexion.Instance.IsOnLine);
                if (documento != null)
                {
                    // The currency is looked up only when it is not already attached and an id is
                    // present; an IdMoneda of 0 leaves Moneda null.
                    if (documento.Moneda == null && documento.IdMoneda != 0)
                    {
                        IDataServiceMoneda dataServiceMoneda = Container.Instance.Get<IDataServiceMoneda>();
                        documento.Moneda = dataServiceMoneda.GetMoneda(documento.IdMoneda);
                    }

                    // The seller follows the same rule: a null Vendedor with IdUsuario 0 stays
                    // null.
                    if (documento.Vendedor == null && documento.IdUsuario != 0)
                    {
                        IDataServiceUsuario dataServiceUsuario = Container.Instance.Get<IDataServiceUsuario>();
                        documento.Vendedor = dataServiceUsuario.GetUsuario(documento.IdUsuario);
                    }
                    
                    // Runs after currency and seller are set and before the template is filled, so
                    // whatever it attaches is on the document when the values are loaded.
                    documentoService.AsociarImpuestosYMediosPago(documento);
                    IPlantillaEtiqueta plantillaConValores = CargarValoresPlantilla(plantilla, documento);
                    EliminarElementosFueraPlantilla(plantillaConValores);
                    Panel panelEtiqueta = GenerarPanelEtiqueta(plantillaConValores);
                    CheckPuntoFinalInforme(panelEtiqueta, impresora);
                    DocumentoXps documentoXps = new DocumentoXps(plantilla.Width, plantilla.HeightVisible);
                    documentoXps.AddElementoEtiqueta(panelEtiqueta);
                    impresora.Imprimir(documentoXps.FixedDocument, System.Printing.PageOrientation.Portrait, 1);
                    InfoImpresion.IdUltimaPlantillaImpresa = plantilla.Id;
                    InfoImpresion.ForwardFeed = plantilla.ForwardFeed;
                    InfoImpresion.IsBackwardFeedEnabled = plantilla.IsBackwardFeedEnabled;
                    return true;
                }
                else
                    throw new Exception(Strings.Get("sDocumentoNoEncontrado"));
            }
            else
                return false;
        }

        /// <summary>
        /// Realiza la impresión de la etiqueta total de envasado
        /// </summary>
        /// <param name="idPlantilla">Id de la plantilla a imprimir</param>
        /// <param name="etiquetaTotal">Datos de la etiqueta total de envasado a imprimir</param>
        /// <param name="impresora">Impresora en la que se imprime la etiqueta</param>
        /// <exception cref="Exception">Se produjo un error al imprimir la etiqueta</exception>
        public bool ImprimirEtiquetaTotalEnvasado(int idPlantilla, EtiquetaTotal etiquetaTotal, Impresora impresora)
        {
            // Same sequence as the other print paths, but the data comes from an EtiquetaTotal
            // passed in, with no lookup and no null check on it.
            if (impresora == null)
                return false;

            IPlantillaEtiqueta plantilla = null;
            plantilla = Container.Instance.Get<IDataServiceEtiqueta>().GetPlantilla(idPlantilla, ControlConexion.Instance.IsOnLine);
            if (plantilla != null)
            {
                CheckFeed(plantilla);
                IPlantillaEtiqueta plantillaConValores = CargarValoresPlantilla(plantilla, etiquetaTotal);
                EliminarElementosFueraPlantilla(plantillaConValores);
                Panel panelEtiqueta = GenerarPanelEtiqueta(plantillaConValores);
                CheckPuntoFinalInforme(panelEtiqueta, impresora);
                DocumentoXps documento = new DocumentoXps(plantilla.Width, plantilla.HeightVisible);
                documento.AddElementoEtiqueta(panelEtiqueta);
                impresora.Imprimir(documento.FixedDocument, System.Printing.PageOrientation.Portrait, 1);
                InfoImpresion.IdUltimaPlantillaImpresa = plantilla.Id;
                InfoImpresion.ForwardFeed = plantilla.ForwardFeed;
                InfoImpresion.IsBackwardFeedEnabled = plantilla.IsBackwardFeedEnabled;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds a preview panel for a template, picking sample or stored data by template type: a
        /// real ticket line for Ticket, an in-memory document for TotalDocumento, an in-memory
        /// packaging total for TotalEnvasado.
        /// </summary>
        public Panel GenerarVistaPrevia(IPlantillaEtiqueta plantilla, int idLineaDocumento)
        {
            IPlantillaEtiqueta plantillaConValores = null;
            switch (plantilla.Tipo)
            {
                case DRADEVO.Entities.TipoEtiqueta.Ticket:
                    plantillaConValores = CargarValoresPlantilla(plantilla, TipoDocumentoEtiqueta.Ticket, idLineaDocumento);
                    break;
                case DRADEVO.Entities.TipoEtiqueta.TotalDocumento:
                    Documento documento = GenerarDocumentoVistaPrevia();
                    plantillaConValores = CargarValoresPlantilla(plantilla, documento);
                    break;
                case DRADEVO.Entities.TipoEtiqueta.TotalEnvasado:
                    EtiquetaTotal etiquetaTotalEnvasado = GenerarEtiquetaTotalEnvasadoVistaPrevia();
                    plantillaConValores = CargarValoresPlantilla(plantilla, etiquetaTotalEnvasado);
                    break;
            }

            // The same element trimming as in printing, so the preview shows what the printed
            // label would contain.
            EliminarElementosFueraPlantilla(plantillaConValores);
            var panel = GenerarPanelEtiqueta(plantillaConValores);
            // The top margin moves the label down by the template's forward feed in pixels, so the
            // preview shows the feed offset.
            panel.Margin = new System.Windows.Thickness(0, plantilla.ForwardFeedEnPixeles, 0, 0);
            // The panel is wrapped in a white canvas anchored top-left and offset 400 to the right
            // and 200 down.
            return new Canvas()
            {
                Background = System.Windows.Media.Brushes.White,
                Children = { panel },
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new System.Windows.Thickness(400,200, 0, 0),
            };

        }

        /// <summary>
        /// Builds a sample two-line sales document in memory for previews, using the system's tax
        /// mode, currency and default section, so no stored document is needed.
        /// </summary>
        public Documento GenerarDocumentoVistaPrevia()
        {
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();

            var documento = new Documento();
            // CargarValoresPlantilla compares IdDocumento with this same value and passes true to
            // the loader when they match, which is how the loader can tell it is filling from this
            // sample document.
            documento.IdDocumento = -10000000;
            documento.ImpuestosIncluidos = dataServiceSistema.GetImpuestosIncluidos();
            documento.Moneda = dataServiceSistema.GetMonedaSistema();
            documento.MonedaCambio = documento.Moneda;
            documento.IdSeccion = dataServiceSistema.GetIdSeccionDefectoTerminal();
            documento.Numero = 57;
            documento.NumeroTerminal = 1;
            documento.Fecha = DateTime.Today;
            documento.Hora = HelperHora.TimeToIdHora(DateTime.Now);

            var lineaDocumento = new LineaDocumento();
            lineaDocumento.Descripcion = Strings.Get("sArticuloPorPeso");
            lineaDocumento.IsVentaPorPeso = true;
            // For the weighed line, if UnidadesTotal comes out as 0.895 and the currency has two
            // decimals, 0.895 × 2.30 = 2.0585 rounds away from zero to 2.06.
            lineaDocumento.Peso = 0.895m;
            lineaDocumento.Precio = 2.30m;
            // The line amount goes into ImporteConImpuestos when prices include taxes and into
            // Importe otherwise; the other field is left unset.
            if (documento.ImpuestosIncluidos)
            {
                lineaDocumento.ImporteConImpuestos = Math.Round(lineaDocumento.UnidadesTotal * lineaDocumento.Precio, documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
            }
            else
            {
                lineaDocumento.Importe = Math.Round(lineaDocumento.UnidadesTotal * lineaDocumento.Precio, documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
            }
            lineaDocumento.Documento = documento;
            documento.Lineas.Add(lineaDocumento);
            // The second line sells one unit at 2.50, so with two decimals its amount is 2.50.
            LineaDocumento lineaDocumento2 = new LineaDocumento();
            lineaDocumento2.Descripcion = Strings.Get("sArticuloPorUnidades");
            lineaDocumento2.IsVentaPorPeso = false;
            lineaDocumento2.Unidades = 1;
            lineaDocumento2.Precio = 2.50m;
            if (documento.ImpuestosIncluidos)
            {
                lineaDocumento2.ImporteConImpuestos = Math.Round(lineaDocumento2.UnidadesTotal * lineaDocumento2.Precio, documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
            }
            else
            {
                lineaDocumento2.Importe = Math.Round(lineaDocumento2.UnidadesTotal * lineaDocumento2.Precio, documento.Moneda.Decimales, MidpointRounding.AwayFromZero);
            }
            lineaDocumento2.Documento = documento;
            documento.Lineas.Add(lineaDocumento2);
            // The fixed totals below are set only when prices include taxes; otherwise TotalBruto,
            // the discount and TotalNeto keep the values a new Documento starts with.
            if (documento.ImpuestosIncluidos)
            {
                // 4.56 is the sum of the two sample lines worked out above: 2.06 + 2.50.
                documento.TotalBruto = 4.56m;
                // A 10% discount on 4.56 is 0.456, stored as 0.46, which leaves a net total of
                // 4.56 − 0.46 = 4.10.
                documento.PorcentajeDescuento = 10;
                documento.TotalDescuento = 0.46m;
                documento.TotalNeto = 4.10m;
            }

            var vendedor = new Usuario();
            vendedor.Nombre = Strings.Get("sVendedor") + " 1";
            vendedor.Codigo = 1;
            documento.Vendedor = vendedor;

            Seccion mostrador = new Seccion();
            mostrador.Codigo = 1;
            documento.Mostrador = mostrador;

            // The sample payment is in cash: 5.00 handed over for a 4.10 total.
            MedioPago medioPago = new MedioPago()
            {
                Descripcion = Strings.Get("sMetalico"),
            };
            MedioPagoDocumento medioPagoDocumento = new MedioPagoDocumento();
            medioPagoDocumento.MedioPago = medioPago;
            medioPagoDocumento.Documento = documento;
            medioPagoDocumento.Moneda = documento.Moneda;
            medioPagoDocumento.SobrePago = 5.00m;
            medioPagoDocumento.Importe = 4.10m;
            medioPagoDocumento.Documento = documento;
            // The change 5.00 − 4.10 = 0.90 is stored as a negative amount.
            documento.ImporteCambio = -0.90m;
            documento.MediosPago.Add(medioPagoDocumento);

            // The sample tax line is consistent with the net total: 8% of 3.80 is 0.304, stored as
            // 0.30, and 3.80 + 0.30 = 4.10.
            TipoImpuesto tipoImpuesto = new TipoImpuesto()
            {
                Descripcion = Strings.Get("sImpuesto") + " 8%",
            };
            ImpuestoDocumento impuestoDocumento = new ImpuestoDocumento();
            impuestoDocumento.BaseImponible = 3.80m;
            impuestoDocumento.Porcentaje = 8.0m;
            impuestoDocumento.Importe = 0.30m;
            impuestoDocumento.Documento = documento;
            impuestoDocumento.TipoImpuesto = tipoImpuesto;
            documento.Impuestos.Add(impuestoDocumento);
            return documento;
        }

        /// <summary>
        /// Returns fixed sample packaging totals for previews; only the formatted amount label
        /// depends on the system currency.
        /// </summary>
        public EtiquetaTotal GenerarEtiquetaTotalEnvasadoVistaPrevia()
        {
            Moneda monedaSistema = Container.Instance.Get<IDataServiceSistema>().GetMonedaSistema();
            return new EtiquetaTotal()
            {
                Caducidad = 2,
                CodigoArticulo = "0123456789",
                ConsumoPreferente = 3,
                LabelIngredientes = "Lorem ipsum dolor sit amet, consectetur adipisicing elit, " +
                "sed do eiusmod tempor incididunt ut labore et dolore magna aliqua",
                DescripcionArticulo = Strings.Get("sDescripcion"),
                Tara = 1,
                LabelTotalImporte = monedaSistema.FormatearImporte(100, true, true),
                LabelTotalPaquetes = "10",
                LabelTotalPeso = "300 Kg",
                TotalImporte = 100,
                TotalPaquetes = 200,
                TotalPeso = 300,
                idArticulo = 1
            };
        }


        /// <summary>
        /// Removes every element whose bottom edge falls below the template's visible height. For
        /// example, with HeightVisible 100, an element at Y 90 with Height 20 ends at 110 and is
        /// removed, while one ending exactly at 100 stays.
        /// </summary>
        public void EliminarElementosFueraPlantilla(IPlantillaEtiqueta plantilla)
        {
            List<ElementoEtiqueta> elementosEliminar = new List<ElementoEtiqueta>();
            double pos;
            // Matches are collected first and removed in a second loop, because removing from
            // Elements while it is being enumerated would break the foreach.
            foreach (ElementoEtiqueta elemento in plantilla.Elementos)
            {
                pos = elemento.Height + elemento.Posicion.Y;
                if (pos > plantilla.HeightVisible)
                    elementosEliminar.Add(elemento);
            }
            foreach (ElementoEtiqueta elemento in elementosEliminar)
            {
                plantilla.Elementos.Remove(elemento);
            }
        }

        /// <summary>
        /// Fills the template with the data of a document line and then builds the scaled XPS
        /// document with the overload below.
        /// </summary>
        public DocumentoXps GenerarXps(IPlantillaEtiqueta plantilla, TipoDocumentoEtiqueta tipoDocumento, int idLineaDocumento, double escala, bool aplicarMargenesImpresion)
        {
            var plantillaConValores = CargarValoresPlantilla(plantilla, tipoDocumento, idLineaDocumento);
            return GenerarXps(plantillaConValores, escala, aplicarMargenesImpresion);
        }

        /// <summary>
        /// Draws an already filled template onto a scaled white canvas and wraps it in an XPS
        /// document sized from the template's full Height, not HeightVisible.
        /// </summary>
        public DocumentoXps GenerarXps(IPlantillaEtiqueta plantilla, double escala, bool aplicarMargenesImpresion)
        {
            double imageWidth = plantilla.Width;
            double imageHeight = plantilla.Height;
            Canvas canvas = new Canvas();
            // This margin stays only when print margins are not applied; otherwise it is replaced
            // below.
            canvas.Margin = plantilla.Margen;
            canvas.Background = System.Windows.Media.Brushes.White;
            // The layout transform scales both the space the canvas takes up and what is drawn,
            // so the render transform is left as identity.
            canvas.LayoutTransform = new System.Windows.Media.ScaleTransform(escala, escala);
            canvas.RenderTransform = System.Windows.Media.Transform.Identity;

            if (aplicarMargenesImpresion)
            {
                // Centres the scaled drawing inside the unscaled page: with width 400 and escala
                // 0.5, x = (400 − 200) / 2 = 100, and then 125 after the extra left margin.
                double x = (imageWidth - (imageWidth * escala)) / 2;
                double y = (imageHeight - (imageHeight * escala)) / 2;
                x = x + 25; //Parece necesario dejar un margen extra en el margen izquierdo
                canvas.Margin = new System.Windows.Thickness(x,y, 0, 0);
            }
            var builder = new GraphicElementsBuilder(canvas, plantilla);
            builder.IsVistaPreliminar = true;
            builder.Build();
            builder.Build();
            // The XPS page keeps the unscaled template size, and the scale is recorded on the
            // document as well as applied to the canvas.
            DocumentoXps documentoXps = new DocumentoXps(imageWidth, imageHeight);
            documentoXps.Escala = escala;
            documentoXps.AddElemento(canvas);
            return documentoXps;
        }

        /// <summary>
        /// Draws the filled template on a white canvas sized to the template's Width and Height,
        /// each truncated to a whole number by the int cast.
        /// </summary>
        private Panel GenerarPanelEtiqueta(IPlantillaEtiqueta plantilla)
        {
            Panel panel = new Canvas();
            panel.Width = (int)plantilla.Width;
            panel.Height = (int)plantilla.Height;
            panel.Background = System.Windows.Media.Brushes.White;
            // Build is called twice on the same builder and panel.
            var builder = new GraphicElementsBuilder(panel, plantilla);
            builder.IsVistaPreliminar = true;
            builder.Build();
            builder.Build();
            return panel;
        }

        /// <summary>
        /// Sends backward and forward feed settings only when the template's id or either feed
        /// value differs from the last printed one, so repeated prints of the same template send
        /// nothing.
        /// </summary>
        private void CheckFeed(IPlantillaEtiqueta plantilla)
        {
            if (InfoImpresion.IdUltimaPlantillaImpresa != plantilla.Id || InfoImpresion.IsBackwardFeedEnabled != plantilla.IsBackwardFeedEnabled ||
                InfoImpresion.ForwardFeed != plantilla.ForwardFeed)
            {
                // The commands go to the printer control of ServidorImpresion.ImpresoraEtiquetas,
                // not to the Impresora passed to the print method; the cast throws if that control
                // is not an ApmPrinter.
                var ctrlImp = (ApmPrinter)ServidorImpresion.ImpresoraEtiquetas.ControlImpresion;
                ctrlImp.SendBackwardFeed(plantilla.IsBackwardFeedEnabled);
                ctrlImp.SendForwardFeed(plantilla.ForwardFeed);
            }
        }

        /// <summary>
        /// Adds a small dot below the label content and makes the panel taller to hold it.
        /// </summary>
        private void CheckPuntoFinalInforme(Panel panel, Impresora impresora)
        {
            // Si es la impresora LPM450 en papel no continuo no se añade ningún punto ya que no funciona bien
            if (impresora.NombreEnWindows.ToUpper() == "EPELSA LPM BOARD" &&
                !((ApmPrinter)impresora.ControlImpresion).PrinterData.IsContinuosPaper)
                return;

            TextBlock puntoFinal = new TextBlock();
            puntoFinal.Text = ".";
            puntoFinal.FontSize = 10;

            // The panel grows by 50 first, and the dot is then placed at the new height: a
            // 300-high panel becomes 350 and the dot's top sits at 350, centred horizontally.
            panel.Height += 50;

            Canvas.SetTop(puntoFinal, panel.Height);
            Canvas.SetLeft(puntoFinal, panel.Width / 2);
            panel.Children.Add(puntoFinal);
        }

        /// <summary>
        /// Fills a clone of the template with the data of a document line of the given type.
        /// </summary>
        private IPlantillaEtiqueta CargarValoresPlantilla(IPlantillaEtiqueta plantilla, TipoDocumentoEtiqueta tipoDocumento, int idLineaDocumento)
        {
            // A fresh loader is created on each call and set on the source template as well as on
            // the clone, so the loader from an earlier call is replaced.
            plantilla.LoaderDataSource = new LoaderDataSourceEtiqueta();
            // The clone must be a PlantillaEtiqueta, or the cast throws InvalidCastException.
            IPlantillaEtiqueta plantillaConValores = (PlantillaEtiqueta)plantilla.Clone();
            plantillaConValores.LoaderDataSource = plantilla.LoaderDataSource;
            // Pointing the loader at the clone makes Cargar write its values into the clone and
            // not into the source template.
            plantillaConValores.LoaderDataSource.Plantilla = plantillaConValores;
            plantillaConValores.LoaderDataSource.Cargar(tipoDocumento, idLineaDocumento, ControlConexion.Instance.IsOnLine);
            return plantillaConValores;
        }

        /// <summary>
        /// Fills a clone of the template from a whole document, following the same loader steps as
        /// the ticket-line overload.
        /// </summary>
        private IPlantillaEtiqueta CargarValoresPlantilla(IPlantillaEtiqueta plantilla, Documento documento)
        {
            plantilla.LoaderDataSource = new LoaderDataSourceEtiqueta();
            IPlantillaEtiqueta plantillaConValores = (PlantillaEtiqueta)plantilla.Clone();
            plantillaConValores.LoaderDataSource = plantilla.LoaderDataSource;
            plantillaConValores.LoaderDataSource.Plantilla = plantillaConValores;
            // Passes true only for the in-memory preview document from
            // GenerarDocumentoVistaPrevia, whose id is this same value.
            plantillaConValores.LoaderDataSource.Cargar(documento, documento.IdDocumento == -10000000, ControlConexion.Instance.IsOnLine);
            return plantillaConValores;
        }

        /// <summary>
        /// Fills a clone of the template from packaging totals, with the same loader steps; a null
        /// etiquetaTotal is passed to the loader unchecked.
        /// </summary>
        private IPlantillaEtiqueta CargarValoresPlantilla(IPlantillaEtiqueta plantilla, EtiquetaTotal etiquetaTotal)
        {
            plantilla.LoaderDataSource = new LoaderDataSourceEtiqueta();
            IPlantillaEtiqueta plantillaConValores = (PlantillaEtiqueta)plantilla.Clone();
            plantillaConValores.LoaderDataSource = plantilla.LoaderDataSource;
            plantillaConValores.LoaderDataSource.Plantilla = plantillaConValores;
            plantillaConValores.LoaderDataSource.Cargar(etiquetaTotal, ControlConexion.Instance.IsOnLine);
            return plantillaConValores;
        }
    }
}
