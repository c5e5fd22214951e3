/*
 * Builds a system-configuration report with no data source, writing every row into one band:
 * terminal defaults, the allowed sale and subtotal actions, the network scales, and the settings
 * of six sale-type records. The ticket and A4 paths call the same section methods in the same
 * order. They differ only in the network section, which is a stacked list per scale on ticket and
 * a six-column table on A4. Each section creates its own model or gets its own data service, so
 * nothing is kept between sections. The shared banda field must be assigned before any AddFila
 * helper runs, because all of them write into it. Scales other than the local one are asked for
 * their terminal over a remote client, and a failed call shows that scale as inaccessible.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Estadistica
{
    /// <summary>
    /// The generic argument only satisfies the base type: the report reads no Source and takes all
    /// of its content from models and services.
    /// </summary>
    public class InformeSistema : InformeEstadisticaBase<VirtualSource>
    {
        /// <summary>
        /// Column widths of the A4 network table. Together they add up to 792, close to the 300
        /// plus 490 used by the A4 label and value rows in the AddFila helpers.
        /// </summary>
        private const int WIDTH_COL_BALANZA = 75;
        private const int WIDTH_COL_IP = 100;
        private const int WIDTH_COL_TIPO_CONEXION = 130;
        private const int WIDTH_COL_MODO_VENTA = 95;
        private const int WIDTH_COL_MOSTRADOR = 140;
        private const int WIDTH_COL_SERVIDOR_CONECTADO_CENTRAL = 252;

        #region Private constants and fields

        /// <summary>
        /// The single band that every section appends to. It is set at the start of each generation
        /// path and then used by all the helpers.
        /// </summary>
        BandaInforme banda;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a null source and 0 as the preview item count to the base, along with the
        /// translated system title. The content built below depends on neither value.
        /// </summary>
        public InformeSistema(bool isInformePapelA4)
            : base(null, 0, Strings.Get("sSistema"), isInformePapelA4)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ticket layout: the order of these calls is the order the sections are printed, with
        /// AddConfiguracionRedTiquet giving one stacked block per network scale.
        /// </summary>
        protected override void GenerarInformeTiquet()
        {
            // Must run first, because every later call writes to this band.
            banda = AddBanda();
            AddInfoVenta();
            AddPermisosVenta();
            AddPermisosSubTotal();
            AddConfiguracionRedTiquet();
            AddTipoVentaModoVenta();
            AddTipoVentaModoMixto();
            AddTipoVentaModoSuper();
            AddTipoVentaModoTPV();
            AddTipoVentaModoEnvasado();
            AddTipoVentaModoAutoservicio();
        }

        /// <summary>
        /// A4 layout: the same sections in the same order as the ticket path, except that the
        /// network section is a table built by AddConfiguracionRedA4.
        /// </summary>
        protected override void GenerarInformeA4()
        {
            banda = AddBanda();
            AddInfoVenta();
            AddPermisosVenta();
            AddPermisosSubTotal();
            AddConfiguracionRedA4();
            AddTipoVentaModoVenta();
            AddTipoVentaModoMixto();
            AddTipoVentaModoSuper();
            AddTipoVentaModoTPV();
            AddTipoVentaModoEnvasado();
            AddTipoVentaModoAutoservicio();
        }

        /// <summary>
        /// Writes the counter, the default ticket, label and tax descriptions, whether taxes are
        /// included, the ticket numbering type and presence control. Each value goes through the
        /// AddFila overload that matches its type.
        /// </summary>
        private void AddInfoVenta()
        {
            ModelSistema modelSistema = new ModelSistema();
            // Load is called before FichaTerminal and Sistema are read below.
            modelSistema.Load();

            banda.AddFilaEnBlanco();

            AddFila("sMostrador", modelSistema.FichaTerminal.Terminal.DescripcionMostrador);
            AddFila("sTiquetPorDefecto", modelSistema.Sistema.DescripcionTiquetDefecto);
            AddFila("sEtiquetaPorDefecto", modelSistema.Sistema.DescripcionEtiquetaDefecto);
            AddFila("sImpuestoPorDefecto", modelSistema.Sistema.DescripcionImpuestoDefecto);
            AddFila("sImpuestosIncluidos", modelSistema.Sistema.ImpuestosIncluidos);
            AddFila("sTipoNumeracion", modelSistema.Sistema.DescripcionTipoNumeracionTiquets);
            AddFila("sUsarControlPresencia", modelSistema.Sistema.UsarControlPresencia);
        }

        /// <summary>
        /// A bold heading followed by one row per sale permission. Each row is read by passing a
        /// ModelPermisosVenta constant to GetPermiso.
        /// </summary>
        private void AddPermisosVenta()
        {
            ModelPermisosVenta modelPermisosVenta = new ModelPermisosVenta();
            modelPermisosVenta.Load();

            banda.AddFilaEnBlanco();
            AddFila("sAccionesPermitidasVenta", enumEstiloCampo.Bold);
            AddFila("sVenderArticulosPesComoNoPesad", modelPermisosVenta.GetPermiso(ModelPermisosVenta.VenderPesadosComoNoPesados));
            AddFila("sVenderArticulosNoPesComoPes", modelPermisosVenta.GetPermiso(ModelPermisosVenta.VenderNoPesadosComoPesados));
            AddFila("sVenderArticulosVarios", modelPermisosVenta.GetPermiso(ModelPermisosVenta.VenderArticulosVarios));
            AddFila("sCambiarPrecioArticulosExist", modelPermisosVenta.GetPermiso(ModelPermisosVenta.FijarPrecioVenta));
            AddFila("sEntrarPLULocalizarArtic", modelPermisosVenta.GetPermiso(ModelPermisosVenta.EntrarPLU));
            AddFila("sEntrarCodLocalizarArtic", modelPermisosVenta.GetPermiso(ModelPermisosVenta.EntrarCodigo));
        }

        /// <summary>
        /// Same pattern as AddPermisosVenta, applied to the subtotal actions: eight permission rows
        /// under a bold heading.
        /// </summary>
        private void AddPermisosSubTotal()
        {
            ModelPermisosSubTotal modelPermisosSubTotal = new ModelPermisosSubTotal();
            modelPermisosSubTotal.Load();

            banda.AddFilaEnBlanco();
            AddFila("sAccionesPermitidasSubTotal", enumEstiloCampo.Bold);
            AddFila("sAplicarDtoLinea", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.AplicarDescuentoLinea));
            AddFila("sDejarPrecioACero", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.InvitarLinea));
            AddFila("sCambiarPrecioLinea", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.CambiarPrecioLinea));
            AddFila("sCambiarUnidadesLinea", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.CambiarUnidadesLinea));
            AddFila("sBorrarLinea", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.BorrarLinea));
            AddFila("sAbonarLinea", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.AbonarLinea));
            AddFila("sCambiarDeTarifa", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.CambiarTarifa));
            AddFila("sAplicarDescuentoTotal", modelPermisosSubTotal.GetPermiso(ModelPermisosSubTotal.AplicarDescuentoTotal));
        }

        /// <summary>
        /// Reports the sale-type record fetched with id 1: charging, opening the drawer and ticket
        /// printing. The design and printer rows are added only when ticket printing is on.
        /// </summary>
        private void AddTipoVentaModoVenta()
        {
            ModelTipoVenta modelTipoVenta = new ModelTipoVenta();
            TipoVenta tpDefecto = modelTipoVenta.GetTipoVenta(1);
            // Makes the fetched record current in the model's Ficha before its properties are
            // read. The same three steps open every AddTipoVenta method.
            modelTipoVenta.Ficha.ChangeCurrent(tpDefecto);

            banda.AddFilaEnBlanco();
            AddFila("sModoVenta", enumEstiloCampo.Bold);
            AddFila("sCobrarVenta", tpDefecto.CobrarVenta);
            AddFila("sAbrirCajonAlCobrar", tpDefecto.AbrirCajon);
            AddFila("sImprimirTiquet", tpDefecto.Total_ImprimirTiquet);
            if (tpDefecto.Total_ImprimirTiquet)
            {
                AddFila("sDiseno", tpDefecto.DescripcionTiquetTotal);
                AddFila("sImpresora", tpDefecto.LabelImpresoraTiquet);
            }
        }

        /// <summary>
        /// The record with id 2 lists three print options (item label, total label, ticket), each
        /// followed by its design and printer only when enabled. With all three on, the section has
        /// eleven rows after the heading; with all three off, it has five.
        /// </summary>
        private void AddTipoVentaModoMixto()
        {
            ModelTipoVenta modelTipoVenta = new ModelTipoVenta();
            TipoVenta tpDefecto = modelTipoVenta.GetTipoVenta(2);
            modelTipoVenta.Ficha.ChangeCurrent(tpDefecto);

            banda.AddFilaEnBlanco();
            AddFila("sModoMixto", enumEstiloCampo.Bold);
            AddFila("sImprimirEtiquetaArticulo", tpDefecto.Venta_ImprimirEtiqueta);
            if (tpDefecto.Venta_ImprimirEtiqueta)
            {
                AddFila("sDiseno", tpDefecto.DescripcionEtiquetaVenta);
                AddFila("sImpresora", tpDefecto.LabelImpresoraEtiquetaVenta);
            }
            AddFila("sCobrarVenta", tpDefecto.CobrarVenta);
            AddFila("sAbrirCajonAlCobrar", tpDefecto.AbrirCajon);
            AddFila("sImprimirEtiqueta", tpDefecto.Total_ImprimirEtiqueta);
            if (tpDefecto.Total_ImprimirEtiqueta)
            {
                AddFila("sDiseno", tpDefecto.DescripcionEtiquetaTotal);
                AddFila("sImpresora", tpDefecto.LabelImpresoraEtiquetaTotal);
            }
            AddFila("sImprimirTiquet", tpDefecto.Total_ImprimirTiquet);
            if (tpDefecto.Total_ImprimirTiquet)
            {
                AddFila("sDiseno", tpDefecto.DescripcionTiquetTotal);
                AddFila("sImpresora", tpDefecto.LabelImpresoraTiquet);
            }
        }

        /// <summary>
        /// The record with id 3 has no charge or drawer rows. It shows only the total-label and
        /// ticket print options, each with its conditional design and printer rows.
        /// </summary>
        private void AddTipoVentaModoSuper()
        {
            ModelTipoVenta modelTipoVenta = new ModelTipoVenta();
            TipoVenta tpDefecto = modelTipoVenta.GetTipoVenta(3);
            modelTipoVenta.Ficha.ChangeCurrent(tpDefecto);

            banda.AddFilaEnBlanco();
            AddFila("sModoSuper", enumEstiloCampo.Bold);
            AddFila("sImprimirEtiqueta", tpDefecto.Total_ImprimirEtiqueta);
            if (tpDefecto.Total_ImprimirEtiqueta)
            {
                AddFila("sDiseno", tpDefecto.DescripcionEtiquetaTotal);
                AddFila("sImpresora", tpDefecto.LabelImpresoraEtiquetaTotal);
            }
            AddFila("sImprimirTiquet", tpDefecto.Total_ImprimirTiquet);
            if (tpDefecto.Total_ImprimirTiquet)
            {
                AddFila("sDiseno", tpDefecto.DescripcionTiquetTotal);
                AddFila("sImpresora", tpDefecto.LabelImpresoraTiquet);
            }
        }

        /// <summary>
        /// The record with id 4 produces the same rows as AddTipoVentaModoVenta under its own
        /// heading.
        /// </summary>
        private void AddTipoVentaModoTPV()
        {
            ModelTipoVenta modelTipoVenta = new ModelTipoVenta();
            TipoVenta tpDefecto = modelTipoVenta.GetTipoVenta(4);
            modelTipoVenta.Ficha.ChangeCurrent(tpDefecto);

            banda.AddFilaEnBlanco();
            AddFila("sModoTPV", enumEstiloCampo.Bold);
            AddFila("sCobrarVenta", tpDefecto.CobrarVenta);
            AddFila("sAbrirCajonAlCobrar", tpDefecto.AbrirCajon);
            AddFila("sImprimirTiquet", tpDefecto.Total_ImprimirTiquet);
            if (tpDefecto.Total_ImprimirTiquet)
            {
                AddFila("sDiseno", tpDefecto.DescripcionTiquetTotal);
                AddFila("sImpresora", tpDefecto.LabelImpresoraTiquet);
            }
        }

        /// <summary>
        /// The record with id 5 shows only the item-label and total-label print options.
        /// </summary>
        private void AddTipoVentaModoEnvasado()
        {
            ModelTipoVenta modelTipoVenta = new ModelTipoVenta();
            TipoVenta tpDefecto = modelTipoVenta.GetTipoVenta(5);
            modelTipoVenta.Ficha.ChangeCurrent(tpDefecto);

            banda.AddFilaEnBlanco();
            AddFila("sModoEnvasado", enumEstiloCampo.Bold);
            AddFila("sImprimirEtiquetaArticulo", tpDefecto.Venta_ImprimirEtiqueta);
            if (tpDefecto.Venta_ImprimirEtiqueta)
            {
                AddFila("sDiseno", tpDefecto.DescripcionEtiquetaVenta);
                AddFila("sImpresora", tpDefecto.LabelImpresoraEtiquetaVenta);
            }
            AddFila("sImprimirEtiqueta", tpDefecto.Total_ImprimirEtiqueta);
            if (tpDefecto.Total_ImprimirEtiqueta)
            {
                AddFila("sDiseno", tpDefecto.DescripcionEtiquetaTotal);
                AddFila("sImpresora", tpDefecto.LabelImpresoraEtiquetaTotal);
            }
        }

        /// <summary>
        /// Uses the record with id 7. It shows the item-label print option, then the family
        /// description row.
        /// </summary>
        private void AddTipoVentaModoAutoservicio()
        {
            ModelTipoVenta modelTipoVenta = new ModelTipoVenta();
            TipoVenta tpDefecto = modelTipoVenta.GetTipoVenta(7);
            modelTipoVenta.Ficha.ChangeCurrent(tpDefecto);

            banda.AddFilaEnBlanco();
            AddFila("sModoAutoServicio", enumEstiloCampo.Bold);
            AddFila("sImprimirEtiquetaArticulo", tpDefecto.Venta_ImprimirEtiqueta);
            if (tpDefecto.Venta_ImprimirEtiqueta)
            {
                AddFila("sDiseno", tpDefecto.DescripcionEtiquetaVenta);
                AddFila("sImpresora", tpDefecto.LabelImpresoraEtiquetaVenta);
            }
            AddFila("sFamiliaMostrarPantalla", tpDefecto.DescripcionFamilia);
        }

        /// <summary>
        /// Ticket network section: fetches the local terminal once and passes it to every scale for
        /// comparison, with a blank row before each scale.
        /// </summary>
        private void AddConfiguracionRedTiquet()
        {
            banda.AddFilaEnBlanco();
            AddFila("sConfiguracionRed", enumEstiloCampo.Bold);

            // The service is taken from the shared container each time this section is built.
            IDataServiceSistema service = Container.Instance.Get<IDataServiceSistema>();
            Terminal terminalActual = service.GetTerminal();

            foreach (var balanzaRed in service.GetBalanzasRed())
            {
                banda.AddFilaEnBlanco();
                AddInfoBalanzaTiquet(balanzaRed, terminalActual);
            }
        }

        /// <summary>
        /// Writes the number and IP for every non-null scale. The connection, mode and counter rows
        /// then depend on whether the scale is local, remote and reachable, or remote and
        /// unreachable.
        /// </summary>
        private void AddInfoBalanzaTiquet(Balanza balanza, Terminal terminalActual)
        {
            if (balanza == null)
                return;

            AddFila("sNumeroBalanza", balanza.Numero.ToString());
            AddFila("sIPBalanza", balanza.DireccionIP);

            // Si no es la balanza local, se consulta a la balanza remota
            if (balanza.IdBalanza != terminalActual.IdBalanza)
            {
                // A live call per remote scale. A null result means the scale did not answer; then
                // only the connection row is written, holding the inaccessible text instead of the
                // connection label.
                Terminal terminalRemoto = GetTerminalBalanzaRemota(balanza.DireccionIP);
                if (terminalRemoto != null)
                {
                    AddFila("sTipoConexion", balanza.LabelTipoConexion);
                    AddFila("sModoVenta", terminalRemoto.DescripcionTipoVenta ?? "");
                    AddFila("sMostrador", terminalRemoto.DescripcionMostrador ?? "");
                }
                else
                {
                    AddFila("sTipoConexion", Strings.Get("sInaccesible"));
                }
            }
            else
            {
                // Local scale: the mode and counter come from the terminal already fetched, with
                // no network call.
                AddFila("sTipoConexion", balanza.LabelTipoConexion);
                AddFila("sModoVenta", terminalActual.DescripcionTipoVenta ?? "");
                AddFila("sMostrador", terminalActual.DescripcionMostrador ?? "");
            }

            // Central-server rows appear only for scales connected as a networked terminal. The IP
            // and database rows are added only when that scale is connected to the central server.
            if (balanza.TipoConexion == (int)Balanza.enumTipoConexion.TerminalEnRed)
            {
                AddFila("sServidorConectadoCentral", balanza.IsConectadoCentral);
                if (balanza.IsConectadoCentral)
                {
                    AddFila("sIPCentral", balanza.DireccionIPCentral);
                    AddFila("sBaseDatosEnCentral", balanza.NombreDatabaseCentral);
                }
            }
        }

        /// <summary>
        /// A4 network section: a bold heading, a title row, then one data row per scale. There are
        /// no blank rows between scales.
        /// </summary>
        private void AddConfiguracionRedA4()
        {
            banda.AddFilaEnBlanco();
            AddFila("sConfiguracionRed", enumEstiloCampo.Bold);

            banda.AddFilaEnBlanco();
            // The heading widths use the same constants as the data rows in AddInfoBalanzaA4, so
            // titles and values line up column by column.
            FormatoFila titulos = banda.AddFilaDetalle();
            titulos.AddCampo(new FormatoCampo(WIDTH_COL_BALANZA, 0, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sBalanza")));
            titulos.AddCampo(new FormatoCampo(WIDTH_COL_IP, 0, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sIPBalanza")));
            titulos.AddCampo(new FormatoCampo(WIDTH_COL_TIPO_CONEXION, 0, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sTipoConexion")));
            titulos.AddCampo(new FormatoCampo(WIDTH_COL_MODO_VENTA, 0, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sModoVenta")));
            titulos.AddCampo(new FormatoCampo(WIDTH_COL_MOSTRADOR, 0, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sMostrador")));
            titulos.AddCampo(new FormatoCampo(WIDTH_COL_SERVIDOR_CONECTADO_CENTRAL, 0, TextAlignment.Left, enumEstiloCampo.Bold, Strings.Get("sServidorConectadoCentral")));
            banda.AddFila(titulos);

            IDataServiceSistema service = Container.Instance.Get<IDataServiceSistema>();
            Terminal terminalActual = service.GetTerminal();
            foreach (var balanzaRed in service.GetBalanzasRed())
            {
                AddInfoBalanzaA4(balanzaRed, terminalActual);
            }
        }

        /// <summary>
        /// The mode and counter columns come from terminalActual for the local scale. Remote scales
        /// are queried live, and an unreachable one is shown as inaccessible with empty columns.
        /// </summary>
        private void AddInfoBalanzaA4(Balanza balanza, Terminal terminalActual)
        {
            // Si no es la balanza local, se consulta a la balanza remota
            Terminal terminalBalanza = balanza.IdBalanza != terminalActual.IdBalanza ? GetTerminalBalanzaRemota(balanza.DireccionIP) : terminalActual;
            FormatoFila info = banda.AddFilaDetalle();
            info.AddCampo(new FormatoCampo(WIDTH_COL_BALANZA, 0, TextAlignment.Left, enumEstiloCampo.None, balanza.Numero.ToString()));
            info.AddCampo(new FormatoCampo(WIDTH_COL_IP, 0, TextAlignment.Left, enumEstiloCampo.None, balanza.DireccionIP));
            info.AddCampo(new FormatoCampo(WIDTH_COL_TIPO_CONEXION, 0, TextAlignment.Left, enumEstiloCampo.None, terminalBalanza != null ? balanza.LabelTipoConexion : Strings.Get("sInaccesible")));
            info.AddCampo(new FormatoCampo(WIDTH_COL_MODO_VENTA, 0, TextAlignment.Left, enumEstiloCampo.None, terminalBalanza != null ? (terminalBalanza.DescripcionTipoVenta ?? "") : ""));
            info.AddCampo(new FormatoCampo(WIDTH_COL_MOSTRADOR, 0, TextAlignment.Left, enumEstiloCampo.None, terminalBalanza != null ? (terminalBalanza.DescripcionMostrador ?? "") : ""));

            // The central column is filled for every scale, whatever its connection type. When
            // connected, it holds the IP and database name joined as "IP - name", and a null name
            // leaves "IP - ". Otherwise it holds the translated no.
            string txtServidorCentral;
            if (balanza.IsConectadoCentral)
            {
                txtServidorCentral = balanza.DireccionIPCentral + " - " + (balanza.NombreDatabaseCentral ?? "");
                info.AddCampo(new FormatoCampo(WIDTH_COL_SERVIDOR_CONECTADO_CENTRAL, 0, TextAlignment.Left, enumEstiloCampo.None, txtServidorCentral));
            }
            else
            {
                info.AddCampo(new FormatoCampo(WIDTH_COL_SERVIDOR_CONECTADO_CENTRAL, 0, TextAlignment.Left, enumEstiloCampo.None, Strings.Get("sNo")));
            }
            banda.AddFila(info);
        }

        /// <summary>
        /// Opens a remote client to the given IP and asks it for its terminal info. It returns null
        /// on any exception, including one thrown by the constructor. The finally block closes the
        /// client only when it was created, whether or not the call succeeded.
        /// </summary>
        private Terminal GetTerminalBalanzaRemota(string ipBalanza)
        {
            Terminal resultado = null;

            RemoteControlClient remoteClient = null;
            try
            {
                remoteClient = new RemoteControlClient(ipBalanza);
                resultado = remoteClient.Service.GetInfoTerminal();
            }
            catch (Exception)
            {
                resultado = null;
            }
            finally
            {
                if (remoteClient != null)
                    remoteClient.CloseService();
            }

            return resultado;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Label and value row for a bool, shown as the translated yes or no. A4 uses a 300-wide
        /// label and a 490-wide bold value; ticket uses 230 plus a right-aligned 50, for a total of
        /// 280.
        /// </summary>
        private void AddFila(string keyTraduccionTitulo, bool valor)
        {
            string textoValor = valor ? Strings.Get("sSi") : Strings.Get("sNo");
            FormatoFila linea = banda.AddFilaDetalle();
            if (IsInformePapelA4)
            {
                linea.AddCampo(new FormatoCampo(300, 0, TextAlignment.Left, enumEstiloCampo.None, Strings.Get(keyTraduccionTitulo)));
                linea.AddCampo(new FormatoCampo(490, 0, TextAlignment.Left, enumEstiloCampo.Bold, textoValor));
            }
            else
            {
                linea.AddCampo(new FormatoCampo(230, 0, TextAlignment.Left, enumEstiloCampo.None, Strings.Get(keyTraduccionTitulo)));
                linea.AddCampo(new FormatoCampo(50, 0, TextAlignment.Right, enumEstiloCampo.Bold, textoValor));
            }

            banda.AddFila(linea);
        }

        /// <summary>
        /// Label and value row for text, where a null value prints as empty. A4 uses the same fixed
        /// 300 and 490 widths as the bool overload.
        /// </summary>
        private void AddFila(string keyTraduccionTitulo, string valor)
        {
            FormatoFila linea = banda.AddFilaDetalle();
            string titulo = Strings.Get(keyTraduccionTitulo);
            string textoValor = valor ?? "";
            if (IsInformePapelA4)
            {
                linea.AddCampo(new FormatoCampo(300, 0, TextAlignment.Left, enumEstiloCampo.None, titulo));
                linea.AddCampo(new FormatoCampo(490, 0, TextAlignment.Left, enumEstiloCampo.Bold, textoValor));
            }
            else
            {
                // On ticket, the 280 width is split in proportion to the character counts of title
                // and value. A 10-character title and a 4-character value give 10*280/14 = 200 and
                // 4*280/14 = 80. Integer division can lose a unit: 5 and 4 give 155 and 124, a
                // total of 279.
                int anchoTitulo = (titulo.Length * 280) / (titulo.Length + textoValor.Length);
                int anchoCampo = (textoValor.Length * 280) / (titulo.Length + textoValor.Length);
                linea.AddCampo(new FormatoCampo(anchoTitulo, 0, TextAlignment.Left, enumEstiloCampo.None, titulo));
                linea.AddCampo(new FormatoCampo(anchoCampo, 0, TextAlignment.Right, enumEstiloCampo.Bold, textoValor));
            }

            banda.AddFila(linea);
        }

        /// <summary>
        /// A single-field row spanning the report's full Width, used for the section headings.
        /// </summary>
        private void AddFila(string keyTraduccionTitulo, enumEstiloCampo estiloCampo)
        {
            FormatoFila linea = banda.AddFilaDetalle();
            linea.AddCampo(new FormatoCampo(Width, 0, TextAlignment.Left, estiloCampo, Strings.Get(keyTraduccionTitulo)));
            banda.AddFila(linea);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns this same instance, so the printed report keeps the paper format given to the
        /// constructor; the argument is not read.
        /// </summary>
        protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
        {
            return this;
        }
        #endregion
    }
}
