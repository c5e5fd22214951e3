/*
 * Base for sale processes on a scale. It holds the scale model, the cash-count model, the sale
 * type and the sale permissions. Subclasses must handle seller, article, price and unit selection;
 * the other input handlers are virtual and mostly empty. It chooses printers and label templates
 * from the sale type settings, with fallbacks, prints tickets and labels, and reports problems
 * through OnNotificacion instead of throwing. Setting Estado adjusts the scale's minimum weight
 * before raising OnEstadoVentaChanged. The locking methods keep a seller's document on the server
 * tied to one scale (NumeroBalanza), and skip the server when the document is local or the
 * connection is down.
 */
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Base.Informes;
using DRADEVO.Model.Informes;
using System.ComponentModel;
using System;
using DRADEVO.Entities;
using System.Printing;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public abstract class ProcesoVentaBase : IProcesoVenta, INotifyPropertyChanged
    {
        public abstract void VendedorSeleccionado(Usuario vendedor);
        public abstract void ArticuloSeleccionado(Articulo articulo, PrecioArticulo precio, bool tieneTrazabilidad);
        public abstract void PrecioSeleccionado(int precio);
        public abstract void UnidadesSeleccionadas(int unidades);



        /// <summary>
        /// Permissions are loaded during construction, so ModelPermisos is ready before any handler
        /// runs.
        /// </summary>
        public ProcesoVentaBase(IModelScale modelScale, TipoVenta tipoVenta, IModelArqueo modelArqueo)
        {
            this.ModelScale = modelScale;
            this.ModelArqueo = modelArqueo;
            this.TipoVenta = tipoVenta;
            this.ModelPermisos = new ModelPermisosVenta();
            this.ModelPermisos.Load();
        }

        public ModelPermisosVenta ModelPermisos { get; set; }
        public IModelScale ModelScale { get; set; }
        public IModelArqueo ModelArqueo { get; set; }
        public TipoVenta TipoVenta { get; set; }

        private EstadoVenta estado;
        public EstadoVenta Estado
        {
            get { return estado; }
            // The scale's minimum weight is the configured value only in the Envasado state and 0
            // in every other state. Scale errors are swallowed, so the state still changes and the
            // event is still raised.
            set
            {
                estado = value;
                try
                {
                    if (this.ModelScale != null)
                    {
                        int minimumWeight = 0;
                        if (value == EstadoVenta.Envasado)
                        {
                            minimumWeight = this.ModelScale.Scale.Configuration.GetMinimumWeight();
                        }

                        this.ModelScale.Scale.MinimumWeight = minimumWeight;
                    }
                }
                catch
                {
                }

                // Raised after the field is stored, so handlers that read Estado see the new
                // value.
                SendEstadoVentaChanged();
            }
        }

        public bool IsImpresionCancelada { get; set; }

        private bool isModoAutoEnvasado;
        public bool IsModoAutoEnvasado
        {
            get { return this.isModoAutoEnvasado; }
            set
            {
                // The value is stored before the hook runs, so overrides of
                // ModoAutoEnvasadoChanged that read the property see the new value.
                this.isModoAutoEnvasado = value;
                ModoAutoEnvasadoChanged(value);
                SendPropertyChanged("IsModoAutoEnvasado");
            }
        }

        /// <summary>
        /// Identifies this scale when checking or taking a document lock.
        /// </summary>
        public int NumeroBalanza { get; set; }

        /// <summary>
        /// By default, a price chosen from a range is handled as a plain price selection.
        /// </summary>
        public virtual void PrecioPorRangoChanged(int precio)
        {
            PrecioSeleccionado(precio);
        }

        public virtual void ModoAutoEnvasadoChanged(bool value)
        {
        }
        public virtual void ArticulosVariosSeleccionado(Articulo articuloVarios)
        {
        }
        public virtual void SubTotalSeleccionado()
        {
        }
        public virtual void TotalSeleccionado()
        {
        }
        public virtual void FichaTrazabilidadSeleccionada(FichaTrazabilidad ficha)
        {
        }
        public virtual void NumeroCopiasEnvasadoSeleccionado(int numeroCopias)
        {
        }

        public virtual void ClearSeleccionado()
        {
            this.ModelScale.Scale.ClearDisplay();
            // Any tare present on the scale is removed along with the display contents.
            if (ModelScale.Scale.State.HayTara)
            {
                this.ModelScale.Scale.RemoveTare(true);
            }
        }
        /// <summary>
        /// Switches the current item's sale type. For an assigned item, switching from Pre needs
        /// VenderNoPesadosComoPesados and switching from Free needs VenderPesadosComoNoPesados;
        /// without the permission it notifies and stops. Unassigned items skip the permission
        /// check.
        /// </summary>
        public virtual void KSeleccionada()
        {
            if (ModelScale.Scale.CurrentItem.IsAssigned)
            {
                if (ModelScale.Scale.CurrentItem.SaleType == EPELSA.SaleType.Pre)
                {
                    if (!ModelPermisos.GetPermiso(ModelPermisosVenta.VenderNoPesadosComoPesados))
                    {
                        SendNotificacion(TipoNotificacionVenta.ActionNotAuthorized, "");
                        return;
                    }
                }
                else if (ModelScale.Scale.CurrentItem.SaleType == EPELSA.SaleType.Free)
                {
                    if (!ModelPermisos.GetPermiso(ModelPermisosVenta.VenderPesadosComoNoPesados))
                    {
                        SendNotificacion(TipoNotificacionVenta.ActionNotAuthorized, "");
                        return;
                    }
                }
            }

            //Borramos tara num
            if (ModelScale.Scale.CurrentItem.SaleType == EPELSA.SaleType.Free && ModelScale.HayTaraNumericaArticulo || ModelScale.HayTaraNumerica)
            {
                // Reached when the item is Free and has a numeric article tare, or whenever any
                // numeric tare exists, since && binds tighter than ||.
                ModelScale.RemoveTare();
            }

            ModelScale.ChangeSaleType();
        }

        public virtual void ArticuloFijado()
        {
            ModelScale.Scale.IsItemFixed = !ModelScale.Scale.IsItemFixed;
        }

        public virtual void GenerarEtiquetaArticulo()
        { }

        public virtual void CancelarEtiquetaArticulo()
        { }

        public virtual void CodigoBarrasCapturado(ResultCodigoBarrasDecoder codBarras, int idTarifa)
        { }

        /// <summary>
        /// Limpiar recursos
        /// </summary>
        public virtual void Free()
        {
            // After Free, the members that reach ModelScale, ModelArqueo or ModelPermisos can no
            // longer be used.
            this.ModelScale = null;
            this.ModelArqueo = null;
            this.ModelPermisos = null;
        }

        public virtual bool FinalizarVenta()
        {
            return false;
        }

        /// <summary>
        /// A device id of 1 selects the ticket printer and 2 selects the label printer, whatever
        /// the print type. Any other id falls back by type: a ticket goes to the ticket printer and
        /// both label kinds go to the label printer. For example, EtiquetaLinea with
        /// Venta_ImpresoraEtiqueta = 1 prints labels on the ticket printer. The result is null when
        /// the chosen printer is null or the type is none of the three.
        /// </summary>
        public Impresora GetImpresoraConfigurada(TipoImpresion tipo)
        {
            Impresora impresoraConfigurada = null;

            int impresoraConfigurada_IdDispositivo = 0;
            switch (tipo)
            {
                case TipoImpresion.Tiquet: // Impresora de tiquets
                    impresoraConfigurada_IdDispositivo = TipoVenta.Total_ImpresoraTiquet;
                    break;
                case TipoImpresion.EtiquetaLinea:
                    impresoraConfigurada_IdDispositivo = TipoVenta.Venta_ImpresoraEtiqueta;
                    break;
                case TipoImpresion.EtiquetaTotal:
                    impresoraConfigurada_IdDispositivo = TipoVenta.Total_ImpresoraEtiqueta;
                    break;
            }

            if (impresoraConfigurada_IdDispositivo == 1)
            {
                impresoraConfigurada = ServidorImpresion.ImpresoraTiquets;
            }
            else if (impresoraConfigurada_IdDispositivo == 2)
            {
                impresoraConfigurada = ServidorImpresion.ImpresoraEtiquetas;
            }
            else
            {
                switch (tipo)
                {
                    case TipoImpresion.Tiquet:
                        impresoraConfigurada = ServidorImpresion.ImpresoraTiquets;
                        break;
                    case TipoImpresion.EtiquetaLinea:
                    case TipoImpresion.EtiquetaTotal:
                        impresoraConfigurada = ServidorImpresion.ImpresoraEtiquetas;
                        break;
                }
            }

            return impresoraConfigurada;
        }

        /// <summary>
        /// Zero means "not set" at each level. Priority is the article's template, then the family
        /// template (looked up only when idArticulo is nonzero), then the sale type's template,
        /// then the system default. For example, (0, 7, 42) with a family template of 0 gives 7.
        /// </summary>
        public int GetPlantillaEtiqueta(int idPlantillaArticulo, int idPlantillaTipoVenta, int idArticulo)
        {
            int idEtiqueta = 0;
            if (idPlantillaArticulo != 0)
                idEtiqueta = idPlantillaArticulo;
            else if (idArticulo != 0)
            {
                IDataServiceArticulo dsArticulo = Container.Instance.Get<IDataServiceArticulo>();
                idEtiqueta = dsArticulo.GetIdPlantillaEtiquetaFamilia(idArticulo);
            }

            if (idEtiqueta == 0 && idPlantillaTipoVenta != 0)
                idEtiqueta = idPlantillaTipoVenta;

            if (idEtiqueta == 0)
            {
                IDataServiceSistema dsSistema = Container.Instance.Get<IDataServiceSistema>();
                Sistema sistema = dsSistema.GetSistema();
                idEtiqueta = sistema.IdEtiquetaDefecto;
            }

            return idEtiqueta;
        }

        /// <summary>
        /// Returns false, after notifying, when no printer is configured. An EPELSA printer fails
        /// the check when its print control reports an error.
        /// </summary>
        public bool ComprobarImpresora(TipoImpresion tipo)
        {
            Impresora impresoraConfigurada = GetImpresoraConfigurada(tipo);
            if (impresoraConfigurada == null)
            {
                SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured, "");
                return false;
            }
            else
            {
                if (impresoraConfigurada.IsImpresoraEpelsa)
                {
                    ControlImpresion controlImpresion = impresoraConfigurada.ControlImpresion;
                    return !controlImpresion.IsInError;
                }
                else
                {
                    // Si no es EPELSA no comprobamos ningún error ya que no tenemos ningún método para obtener dicho error.
                    return true;
                }
            }
        }

        public virtual void ImprimirTiquet(Documento documento)
        {
            // The printer is checked first, so taxes and payment methods are attached to the
            // document only when there is somewhere to print.
            Impresora impresoraConfigurada = GetImpresoraConfigurada(TipoImpresion.Tiquet);
            if (impresoraConfigurada != null)
            {
                IDataServiceDocumento dsDocumento = Container.Instance.Get<IDataServiceDocumento>();
                dsDocumento.AsociarImpuestosYMediosPago(documento);

                IDataServicePlantillasTiquet dsPlantilla = Container.Instance.Get<IDataServicePlantillasTiquet>();
                // The sale type's ticket template is tried first, then the default template. If
                // neither exists, it notifies TiquetNotConfigured and prints nothing.
                PlantillaTiquet plantilla = dsPlantilla.GetPlantillaById(TipoVenta.Total_FormatoTiquet);

                if (plantilla == null)
                {
                    plantilla = dsPlantilla.GetPlantillaPorDefecto();
                }

                if (plantilla == null)
                {
                    SendNotificacion(TipoNotificacionVenta.TiquetNotConfigured, "");
                    return;
                }

                Informe informe = new InformeTiquet(documento, plantilla);

                impresoraConfigurada.Imprimir(informe);
            }
            else
            {
                SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured, "");
            }
        }

        public virtual void ImprimirEtiqueta(LineaDocumento linea, int idFormatoEtiqueta)
        {
            // A zero format id is rejected before any printer lookup. Printing uses the line's
            // stored id, and print exceptions become ErrorImpresion notifications carrying the
            // message.
            if (idFormatoEtiqueta == 0)
            {
                SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured, "");
                return;
            }
            Impresora impresoraConfigurada = GetImpresoraConfigurada(TipoImpresion.EtiquetaLinea);
            if (impresoraConfigurada != null)
            {
                ImpresorEtiqueta impresor = new ImpresorEtiqueta();
                try
                {
                    impresor.ImprimirEtiquetaArticulo(idFormatoEtiqueta, linea.IdLineaDocumento, impresoraConfigurada);
                }
                catch (Exception ex)
                {
                    SendNotificacion(TipoNotificacionVenta.ErrorImpresion, ex.Message);
                }
            }
            else
            {
                SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured, "");
            }
        }
        public virtual void ImprimirEtiquetaTotal(Documento documento, int idFormatoEtiqueta)
        {
            if (idFormatoEtiqueta == 0)
            {
                SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured, "");
                return;
            }

            Impresora impresoraConfigurada = GetImpresoraConfigurada(TipoImpresion.EtiquetaTotal);
            if (impresoraConfigurada != null)
            {
                ImpresorEtiqueta impresor = new ImpresorEtiqueta();
                try
                {
                    // A false result is reported as PrinterNotConfigured, and exceptions as
                    // ErrorImpresion with their message.
                    bool result = impresor.ImprimirEtiquetaTotal(idFormatoEtiqueta, documento.IdDocumento, impresoraConfigurada);
                    if (!result)
                        SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured, "");
                }
                catch (Exception ex)
                {
                    SendNotificacion(TipoNotificacionVenta.ErrorImpresion, ex.Message);
                }
            }
            else
            {
                SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured, "");
            }
        }
        /// <summary>
        /// Same checks and reporting as ImprimirEtiquetaTotal, but it prints from a packaged-total
        /// label object rather than a document id.
        /// </summary>
        public virtual void ImprimirEtiquetaTotalEnvasado(EtiquetaTotal etiquetaTotal, int idFormatoEtiqueta)
        {
            if (idFormatoEtiqueta == 0)
            {
                SendNotificacion(TipoNotificacionVenta.EtiquetaNotConfigured, "");
                return;
            }

            Impresora impresoraConfigurada = GetImpresoraConfigurada(TipoImpresion.EtiquetaTotal);
            if (impresoraConfigurada != null)
            {
                ImpresorEtiqueta impresor = new ImpresorEtiqueta();
                try
                {
                    bool result = impresor.ImprimirEtiquetaTotalEnvasado(idFormatoEtiqueta, etiquetaTotal, impresoraConfigurada);
                    if (!result)
                        SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured, "");
                }
                catch (Exception ex)
                {
                    SendNotificacion(TipoNotificacionVenta.ErrorImpresion, ex.Message);
                }
            }
            else
            {
                SendNotificacion(TipoNotificacionVenta.PrinterNotConfigured, "");
            }
        }

        /// <summary>
        /// Sends the line count (0 when Lineas is null) and the net total label ("" when null) for
        /// the given duration. A null document sends nothing.
        /// </summary>
        protected virtual void SendInformacionTotal(Documento documento, int duracion)
        {
            if (documento != null)
            {
                int count = documento.Lineas != null ? documento.Lineas.Count : 0;
                string total = documento.LabelTotalNeto != null ? documento.LabelTotalNeto : "";
                this.ModelScale.SendInformacionTotal(count, total, duracion);
            }
        }

        #region Eventos
        public event EstadoVentaChangedEventHandler OnEstadoVentaChanged;
        public void SendEstadoVentaChanged()
        {
            if (OnEstadoVentaChanged != null)
            {
                // Carries the current Estado and TipoVenta. Nothing is raised when no handler is
                // attached.
                OnEstadoVentaChanged(this, new EstadoVentaChangedEventArgs(Estado, TipoVenta));
            }
        }

        public event NotificacionVentaEventHandler OnNotificacion;
        public void SendNotificacion(TipoNotificacionVenta tipoNotificacion, string message = "")
        {
            if (OnNotificacion != null)
            {
                // Nothing is raised when no handler is attached; the message defaults to an empty
                // string.
                OnNotificacion(this, new NotificacionVentaEventArgs(tipoNotificacion, message));
            }
        }

        public event EventHandler<ExceptionEventArgs> OnException;
        public void SendException(Exception exception, string titulo = null)
        {
            if (OnException != null)
                OnException(this, new ExceptionEventArgs(exception, titulo));
        }
        #endregion

        #region ProcesoVenta bloqueado
        /// <summary>
        /// Returns true only when the server reports the seller's document locked by a different
        /// scale, and then notifies with that scale's number. Local documents, offline mode and any
        /// exception give false. A connection error also marks the connection as offline, so later
        /// lock calls skip the server.
        /// </summary>
        public bool IsDocumentoBloqueado(int idVendedor, bool isDocumentLocal)
        {
            if (isDocumentLocal || ControlConexion.Instance.IsSinConexion || !ControlConexion.Instance.IsOnLine)
                return false;

            IDataServiceDocumento service = Container.Instance.Get<IDataServiceDocumento>();
            try
            {
                BloqueoBalanza bloqueo = service.GetBloqueoDocumento(idVendedor);
                if (bloqueo.IsBloqueado && bloqueo.NumeroBalanza != NumeroBalanza)
                {
                    SendNotificacion(TipoNotificacionVenta.DocumentoBloqueado, string.Format(Strings.Get("sDocumentoBloqueado"), bloqueo.NumeroBalanza));
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                if (SqlExceptionHelper.IsConnectionException(ex) && ControlConexion.Instance.IsOnLine)
                    ControlConexion.Instance.IsOnLine = false;
                return false;
            }
        }

        public void DesbloquearDocumento(int idVendedor, bool isDocumentLocal)
        {
            if (isDocumentLocal || ControlConexion.Instance.IsSinConexion || !ControlConexion.Instance.IsOnLine)
                return;

            IDataServiceDocumento service = Container.Instance.Get<IDataServiceDocumento>();
            try
            {
                // Releases the lock by storing scale 0 with the lock flag off.
                service.BloquearDocumentoActivo(idVendedor, 0, false);
            }
            catch (Exception ex)
            {
                if (SqlExceptionHelper.IsConnectionException(ex) && ControlConexion.Instance.IsOnLine)
                    ControlConexion.Instance.IsOnLine = false;
            }
        }

        /// <summary>
        /// Returns true when locking is not needed (local or offline), when the lock is taken, or
        /// when this scale already holds it. Returns false when another scale holds it; for
        /// example, if scale 3 holds it and this is scale 2, it notifies with 3. Unlike
        /// IsDocumentoBloqueado, any exception here returns false.
        /// </summary>
        public bool BloquearDocumento(int idVendedor, bool isDocumentLocal)
        {
            if (isDocumentLocal || ControlConexion.Instance.IsSinConexion || !ControlConexion.Instance.IsOnLine)
                return true;
            
            IDataServiceDocumento service = Container.Instance.Get<IDataServiceDocumento>();
            try
            {
                BloqueoBalanza bloqueo = service.GetBloqueoDocumento(idVendedor);
                if (bloqueo.IsBloqueado && bloqueo.NumeroBalanza != NumeroBalanza)
                {
                    SendNotificacion(TipoNotificacionVenta.DocumentoBloqueado, string.Format(Strings.Get("sDocumentoBloqueado"), bloqueo.NumeroBalanza));
                    return false;
                }
                else if (!bloqueo.IsBloqueado)
                {
                    service.BloquearDocumentoActivo(idVendedor, this.NumeroBalanza, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (SqlExceptionHelper.IsConnectionException(ex) && ControlConexion.Instance.IsOnLine)
                    ControlConexion.Instance.IsOnLine = false;
                return false;
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        protected void SendPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
