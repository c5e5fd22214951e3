/*
 * Backs the sales configuration screen. Inicializar loads the system and terminal settings, the
 * default presentation, the counter sections, the active series and the document counters; most
 * Set methods then only edit those objects in memory until Finalizar saves them. Changing the
 * ticket numbering type, or switching off attendance control while entry records exist, first
 * shows a question box, and ViewManager_OnMessageBoxClosed applies the held value when the user
 * accepts. Connection changes can reload the counters, and OnRefreshRequiered tells the view to
 * reread the model. Dispose detaches both event handlers.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace DRADEVO.Model
{
    public class ModelConfiguracionVenta:NotifyPropertyClass, IModelConfiguracionVenta
    {
        /// <summary>
        /// Ids returned by ShowMessageBox for the two kinds of question.
        /// ViewManager_OnMessageBoxClosed compares the closed box's id with them to decide which
        /// change to apply; an id matching neither is ignored.
        /// </summary>
        private Guid idMsgBoxConfirmacionControlPresencia;
        private Guid idMsgBoxConfirmacionTipoNumeracion;

        /// <summary>
        /// The only counters object this class exposes. LoadNumeracion copies fresh values into it
        /// instead of replacing it, so a reference obtained through Numeracion keeps seeing the
        /// current numbers.
        /// </summary>
        private NumeracionDocumentos numeracion = new NumeracionDocumentos();
        /// <summary>
        /// Numbering type chosen in SetTipoNumeracionTiquets and held until the question is
        /// answered; Sistema gets it only after the data service accepts the change.
        /// </summary>
        private short idTipoNumeracionPendienteConfirmacion;
        /// <summary>
        /// Passed to every numbering data-service call to choose which source is read and written.
        /// LoadNumeracion, SetNumeracion and the numbering-type change all use it.
        /// </summary>
        private bool isNumeracionServidor;

        public IViewManager ViewManager
        {
            // Resolved from the container on every access, not cached in a field.
            get { return Container.Instance.Get<IViewManager>(); }
        }       

        public SerieDocumento SerieActiva
        {
            get;
            private set;           
        }

        public bool IsOnLine
        { 
            get; 
            private set; 
        }

        public Presentacion PresentacionDefecto 
        {
            get;
            private set;
        }

        public ModelSistema ModelSistema
        {
            get;
            private set;
        }

        public IList<Seccion> Mostradores
        {
            get; 
            private set;
        }

        public bool UsarModoTraining
        {
            get
            {
                // Not stored here: each read asks HelperConfigManager, which is where
                // SetUsarModoTraining writes.
                return HelperConfigManager.UseTrainingMode;
            }
        }

        public bool HasModeTrainingStock 
        {
            get { return HelperConfigManager.HasModeTrainingStock; }
        }

        /// <summary>
        /// Order matters: LoadNumeracion reads the numbering type, section and terminal number from
        /// ModelSistema, so ModelSistema is loaded before it. Any exception goes to
        /// HandleException, and the properties not yet assigned stay as they were.
        /// </summary>
        public void Inicializar()
        {
            try
            {
                // Subscribed before anything loads; Dispose removes this subscription.
                ControlConexion.Instance.OnConnectionChanged += this.Instance_OnConnectionChanged; 
                this.IsOnLine = ControlConexion.Instance.IsOnLine;
                
                ModelSistema = new ModelSistema();
                ModelSistema.Load();

                IDataServicePresentacion dataServicePresentacion = Container.Instance.Get<IDataServicePresentacion>();
                this.PresentacionDefecto = dataServicePresentacion.GetPresentacionDefecto(false);

                //#15509 La numeración sólo se cambiara en la interfaz si el puesto es cliente de la base de datos.
                if (ControlConexion.Instance.IsClienteRed)
                {
                    // A network client follows the current connection: online uses the server
                    // counters, offline the other source.
                    this.IsNumeracionServidor = ControlConexion.Instance.IsOnLine;
                }
                //Si no es cliente de la base de datos esta variable no será true nunca 
                else
                {
                    // Not a network client, so it starts true; the connection-loss handler can
                    // still set it false later.
                    this.IsNumeracionServidor = true;
                }

                this.LoadNumeracion(this.IsNumeracionServidor);

                IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
                // This list is what SetPresentacionDefecto edits and what Finalizar saves in
                // Mostrador mode.
                this.Mostradores = dataServiceArticulo.GetSecciones(new FiltroSeccion(true));

                // Assigned last, so if an earlier step throws, SerieActiva stays null.
                this.SerieActiva = new ModelSerieDocumento().GetSerieActiva();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        

        /// <summary>
        /// Always mirrors the new connection state and asks the view to refresh. Only a drop from
        /// online to offline changes the numbering source, and it writes the field directly, so no
        /// IsNumeracionServidor property-change notice is sent. Reconnecting does not switch back
        /// to the server counters here.
        /// </summary>
        void Instance_OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            this.IsOnLine = e.NewValue;

            //Si se estaba en línea y se ha cortado la línea cambiaremos la visualización del
            //número de documentos que se cambiarán en el balance al actualizar la base de datos
            //local.
            if (e.OldValue == true && e.NewValue == false)
            {
                this.isNumeracionServidor = false;
                this.LoadNumeracion(this.isNumeracionServidor);
            }

            this.SendOnRefreshRequiered();
        }

        /// <summary>
        /// Detaches from the connection monitor and the view manager and drops ModelSistema. After
        /// this, Finalizar does nothing. Any exception is swallowed.
        /// </summary>
        public void Dispose() 
        {
            try
            {
                ControlConexion.Instance.OnConnectionChanged -= this.Instance_OnConnectionChanged; 
                this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
                this.ModelSistema = null;
            }
            catch { }
        }

        /// <summary>
        /// Does nothing when ModelSistema is null, for example before Inicializar or after Dispose.
        /// The idle-video path is cleared before the save so it is not stored for a terminal that
        /// does not show the video. Exceptions go to HandleException.
        /// </summary>
        public void Finalizar()
        {
            try
            {
                if (this.ModelSistema != null)
                {
                    //Si el terminal no está configurado para mostrar el video vacío la ruta del video.
                    if (this.ModelSistema.FichaTerminal != null && this.ModelSistema.FichaTerminal.Terminal != null && this.ModelSistema.FichaTerminal.Terminal.MostrarVideoModoInactivo == false)
                    {
                        this.ModelSistema.FichaTerminal.Terminal.RutaVideoModoInactivo = null;
                    }

                    this.ModelSistema.Save();

                    IDataServicePresentacion dataServicePresentacion = Container.Instance.Get<IDataServicePresentacion>();
                    // The stored destination picks where the default goes. Mostrador saves the
                    // per-section values kept in Mostradores, while Terminal and Sistema save the
                    // id of PresentacionDefecto, or Guid.Empty when there is none. Any other value
                    // saves nothing.
                    switch ((DestinoPresentacion)this.ModelSistema.Sistema.DestinoPresentacion)
                    {
                        case DestinoPresentacion.Mostrador:
                            dataServicePresentacion.SetPresentacionDefectoMostrador(this.Mostradores);
                            break;
                        case DestinoPresentacion.Terminal:
                            dataServicePresentacion.SetPresentacionDefectoTerminal(this.PresentacionDefecto == null ? Guid.Empty : this.PresentacionDefecto.IdPresentacion);
                            break;
                        case DestinoPresentacion.Sistema:
                            dataServicePresentacion.SetPresentacionDefectoSistema(this.PresentacionDefecto == null ? Guid.Empty : this.PresentacionDefecto.IdPresentacion);
                            break;
                        default:
                            break;
                    }

                    IControllerPresentacion controllerPresentacion = Container.Instance.Get<IControllerPresentacion>();
                    // Runs after the presentation defaults are written.
                    controllerPresentacion.Reset(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Copies both the id and the name of the section. Nothing happens when the section,
        /// ModelSistema, FichaTerminal or Terminal is null.
        /// </summary>
        public void SetMostradorDefecto(Seccion seccion)
        {
            if (seccion != null
             && this.ModelSistema != null
             && this.ModelSistema.FichaTerminal != null
             && this.ModelSistema.FichaTerminal.Terminal != null)
            {
                this.ModelSistema.FichaTerminal.Terminal.IdSeccion = seccion.IdSeccion;
                this.ModelSistema.FichaTerminal.Terminal.DescripcionMostrador = seccion.Descripcion;
            }
        }

        public void SetTiquetDefecto(PlantillaTiquet tiquet)
        {
            if (tiquet != null
             && this.ModelSistema != null
             && this.ModelSistema.Sistema != null)
            {
                this.ModelSistema.Sistema.IdTiquetDefecto = tiquet.IdPlantillaTiquet;
                this.ModelSistema.Sistema.DescripcionTiquetDefecto = tiquet.Descripcion;
            }
        }

        public void SetEtiquetaDefecto(PlantillaEtiqueta etiqueta)
        {
            this.ModelSistema.Sistema.IdEtiquetaDefecto = etiqueta.Id;
            this.ModelSistema.Sistema.DescripcionEtiquetaDefecto = etiqueta.Descripcion;
        }

        /// <summary>
        /// Only a real change asks anything: choosing the current type returns without a question.
        /// The new type is applied, and the counters are reset, only when the user accepts in
        /// ViewManager_OnMessageBoxClosed.
        /// </summary>
        public void SetTipoNumeracionTiquets(short idTipoNumeracion)
        {
            if (this.ModelSistema == null || this.ModelSistema.Sistema == null) return;

            //Comprobamos si cambio de tipo de numeración para avisar.
            if (this.ModelSistema.Sistema.TipoNumeracionTiquets != idTipoNumeracion)
            {
                //Marcamos para cuando se confirme la operación a qué ha cambiado el tipo de numeración.
                idTipoNumeracionPendienteConfirmacion = idTipoNumeracion;

                StringBuilder str = new StringBuilder();
                str.AppendLine(Strings.Get("sSeReiniciaraNumeracionDocumentos"));
                str.AppendLine(Strings.Get("sDeseaCambiarTipoNumeracion"));

                //Marco el método que realizará el cambio al pulsar la tecla de aceptar.
                this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
                // Removing before adding leaves this instance with exactly one subscription, even
                // when an earlier question was left unanswered.
                this.ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                // The returned id is kept so the close handler can tell this question from the
                // attendance-control one.
                idMsgBoxConfirmacionTipoNumeracion = this.ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sAceptar"), MessageBoxColorButton.Blue, str.ToString());
            }
        }

        public void SetImpuestosIncluidos(bool areImpuestosIncluidos)
        {
            if (this.ModelSistema != null && this.ModelSistema.Sistema != null)
            {
                this.ModelSistema.Sistema.ImpuestosIncluidos = areImpuestosIncluidos;
            }
        }

        public void SetImpuestoDefecto(Impuesto impuesto)
        {
            if (this.ModelSistema != null && this.ModelSistema.Sistema != null && impuesto != null)
            {
                this.ModelSistema.Sistema.IdImpuestoDefecto = impuesto.IdImpuesto;
                this.ModelSistema.Sistema.DescripcionImpuestoDefecto = impuesto.Descripcion;
            }
        }

        /// <summary>
        /// Turning attendance control off asks first only when active entry records exist, because
        /// accepting deletes them. With none, it is switched off at once. Turning it on applies
        /// immediately, and a failing records check goes to HandleException.
        /// </summary>
        public void SetUsarControlPresencia(bool usarControlPresencia)
        {
            if (this.ModelSistema == null || this.ModelSistema.Sistema == null) return;

            //Si se intenta desactivar el control de presencia con el cambio se eliminarán todos los registros de entrada
            if (!usarControlPresencia)
            {
                try
                {
                    // Both the records check and the later deletion use the current connection
                    // state to choose their source.
                    IDataServiceRegistroEntrada dataServiceRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
                    
                    //Sólo preguntará si existen registros de entrada que se borrarán en caso de cambiar los valores.
                    if(dataServiceRegistroEntrada.ExistenRegistrosActivos(ControlConexion.Instance.IsOnLine))
                    {
                        // Sistema is left unchanged here; the value changes only when the close
                        // handler sees the answer.
                        StringBuilder str = new StringBuilder();
                        str.AppendLine(Strings.Get("sSeBorraranRegistrosEntradaActivos"));
                        str.AppendLine(Strings.Get("sDeseaDesactivarControlPresencia"));

                        //Marco el método que realizará el cambio al pulsar la tecla de aceptar.
                        this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
                        this.ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                        idMsgBoxConfirmacionControlPresencia = this.ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sAceptar"), MessageBoxColorButton.Blue, str.ToString());   
                    }
                    else
                    {
                        // No records would be lost, so the change applies without a question.
                        this.ModelSistema.Sistema.UsarControlPresencia = false;
                        this.SendOnRefreshRequiered();
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
            else
            {
                //Si se ha pulsado el botón de cancelar el control de presencia en primer lugar se mandará
                //la notificación para que pase a true y se desactive el progress.
                //Después en el código de actualización de la interfaz vuelve a ponerse a false para aplicar el cambio.
                this.ModelSistema.Sistema.UsarControlPresencia = true;
                this.SendOnRefreshRequiered();
            }
        }

        /// <summary>
        /// In Sistema or Terminal mode only PresentacionDefecto changes, and Finalizar saves it
        /// later. In Mostrador mode the presentation goes to the first selected section in
        /// Mostradores; when no section is selected, nothing changes.
        /// </summary>
        public void SetPresentacionDefecto(Presentacion presentacion)
        {
            if (this.ModelSistema == null || this.ModelSistema.Sistema == null) return;

            switch ((DestinoPresentacion)this.ModelSistema.Sistema.DestinoPresentacion)
            {
                case DestinoPresentacion.Sistema:
                case DestinoPresentacion.Terminal:
                    this.PresentacionDefecto = presentacion;
                    break;
                case DestinoPresentacion.Mostrador:
                    foreach (Seccion s in this.Mostradores)
                    {
                        if (s.IsSelected)
                        {
                            s.IdPresentacion = presentacion.IdPresentacion;
                            s.DescripcionPresentacion = presentacion.Descripcion;
                            break;
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        public void ChangeDestinoPresentacion(DestinoPresentacion newDestino)
        {
            if (this.ModelSistema == null || this.ModelSistema.Sistema == null) return;
            // Only records the destination. Finalizar reads it to choose where the default is
            // saved, and SetPresentacionDefecto reads it to choose what to edit.
            this.ModelSistema.Sistema.DestinoPresentacion = (short)newDestino;
        }

        public void SetRutaVideo(string rutaVideo)
        {
            if (this.ModelSistema != null 
             && this.ModelSistema.FichaTerminal != null 
             && this.ModelSistema.FichaTerminal.Terminal != null)
            {
                this.ModelSistema.FichaTerminal.Terminal.RutaVideoModoInactivo = rutaVideo;
            }
        }

        /// <summary>
        /// Writes straight to the configuration helper, not to ModelSistema, so Finalizar plays no
        /// part. Turning training mode off also turns off applying training sales to stock. Errors
        /// are shown as a message and do not go through HandleException.
        /// </summary>
        public void SetUsarModoTraining(bool usarModoTraining)
        {
            try
            {
                HelperConfigManager.SetUseTrainingMode(usarModoTraining);    
                
                if (usarModoTraining == false)
                {
                    this.SetRepercutirVentasModoTrainingEnStock(false);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void SetRepercutirVentasModoTrainingEnStock(bool repercutirModoTrainingStock)
        {
            try
            {
                // Also written straight to the configuration helper; an error becomes an error
                // message box.
                HelperConfigManager.SetHasModeTrainingStock(repercutirModoTrainingStock);       
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void SetRepercutirVentasModoEnvasadoEnStock(bool repercutirStockVentasEnvasado)
        {
            if (this.ModelSistema != null
             && this.ModelSistema.FichaTerminal != null
             && this.ModelSistema.FichaTerminal.Terminal != null)
            {
                this.ModelSistema.FichaTerminal.Terminal.RepercutirStockVentasEnvasado = repercutirStockVentasEnvasado;
            }
        }

        /// <summary>
        /// Null or empty input is ignored, and SerieActiva keeps its value. Otherwise the code is
        /// sent in upper case, so "ab" becomes "AB", and SerieActiva takes whatever SetSerieActiva
        /// returns.
        /// </summary>
        public void ChangeSerieActiva(String serie)
        {
            try
            {
                if (String.IsNullOrEmpty(serie) == false)
                {
                    String serieUpper = serie.ToUpper();
                    this.SerieActiva = new ModelSerieDocumento().SetSerieActiva(serieUpper);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void SetIncluirVentasEnvasadoEnArqueo(Boolean incluirVentasEnvasadoEnArqueo)
        {
            if (this.ModelSistema != null
             && this.ModelSistema.FichaTerminal != null
             && this.ModelSistema.FichaTerminal.Terminal != null)
            {
                this.ModelSistema.FichaTerminal.Terminal.IncluirVentasEnvasadoEnArqueo = incluirVentasEnvasadoEnArqueo;
            }
        }

        void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {   
            // Each question subscribes again, so the handler runs once per box.
            this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
            //Caso de pulsar el botón aceptar para desactivar el control de presencia.
            if (e.IdMessageBox == idMsgBoxConfirmacionControlPresencia)
            {
                if (e.IsCancelled == false)
                {
                    // Acceptance switches the flag off and refreshes the view before the records
                    // are deleted.
                    this.ModelSistema.Sistema.UsarControlPresencia = false;
                    this.SendOnRefreshRequiered();

                    if (e.IsCancelled == false)
                    {
                        try
                        {
                            IDataServiceRegistroEntrada dataServiceRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
                            // If the deletion throws, the setting has already been switched off.
                            // The error goes to HandleException.
                            dataServiceRegistroEntrada.DeleteRegistrosEntrada(ControlConexion.Instance.IsOnLine);
                        }
                        catch (Exception ex)
                        {
                            HandleException(ex);
                        }
                    }
                }
                else
                {
                    // Cancelling restores true and refreshes the view, so the screen shows
                    // attendance control on again.
                    this.ModelSistema.Sistema.UsarControlPresencia = true;
                    this.SendOnRefreshRequiered();
                    return; 
                }
            }//Caso de pulsar el botón aceptar para cambiar el tipo de numeración.
            else if (e.IdMessageBox == idMsgBoxConfirmacionTipoNumeracion)
            {
                if (e.IsCancelled == false)
                {
                    try
                    {
                        IDataServiceDocumento dataServiceDocumento= Container.Instance.Get<IDataServiceDocumento>();

                        // Uses the same section, terminal number and source that LoadNumeracion
                        // reads, so the reset and the reload refer to the same counters.
                        dataServiceDocumento.CambiarTipoNumeracionDocumentos(this.idTipoNumeracionPendienteConfirmacion, this.ModelSistema.FichaTerminal.Terminal.IdSeccion, this.ModelSistema.FichaTerminal.Terminal.Numero, this.isNumeracionServidor);
                        // Reached only if the data-service change did not throw. On an exception
                        // Sistema keeps the old type, and the pending value stays in the field.
                        this.ModelSistema.Sistema.TipoNumeracionTiquets = this.idTipoNumeracionPendienteConfirmacion;

                        // Reloads the counters for the newly applied type.
                        this.LoadNumeracion(this.isNumeracionServidor);

                        this.SendOnRefreshRequiered();
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }
            }
        }

        public NumeracionDocumentos Numeracion
        {
            get { return this.numeracion; }
        }

        /// <summary>
        /// The setter raises PropertyChanged. Inicializar goes through it; the connection handler
        /// writes the field and skips it.
        /// </summary>
        public bool IsNumeracionServidor
        {
            get
            {
                return this.isNumeracionServidor;
            }
            set
            {
                this.isNumeracionServidor = value;
                this.SendPropertyChanged("IsNumeracionServidor");
            }
        }

        /// <summary>
        /// Uses the parameter, not the field, to choose the source. It fetches all four counters
        /// for the current numbering type, section and terminal number. A null ModelSistema,
        /// Sistema, FichaTerminal or Terminal raises an exception inside the try, and that
        /// exception reaches HandleException.
        /// </summary>
        public void LoadNumeracion(bool isNumeracionServidor)
        {
            try
            {
                Int16 idTipoNumeracion = this.ModelSistema.Sistema.TipoNumeracionTiquets;
                Int32 idSeccion = this.ModelSistema.FichaTerminal.Terminal.IdSeccion;
                Int32 numTerminal = this.ModelSistema.FichaTerminal.Terminal.Numero;

                IDataServiceDocumento dataServiceDocumento = Container.Instance.Get<IDataServiceDocumento>();

                NumeracionDocumentos numeracion = dataServiceDocumento.GetNumeracionDocumentos(idTipoNumeracion, idSeccion, numTerminal, isNumeracionServidor);

                // Copies field by field into the shared object rather than assigning the returned
                // one.
                this.Numeracion.NumeroFactura = numeracion.NumeroFactura;
                this.Numeracion.NumeroTiquet = numeracion.NumeroTiquet;
                this.Numeracion.NumeroEnvasado = numeracion.NumeroEnvasado;
                this.Numeracion.NumeroAutoServicio = numeracion.NumeroAutoServicio;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Updates the in-memory counter first, then writes it through the data service. A
        /// TipoDocumento outside the four cases changes nothing locally but is still sent. If the
        /// write fails, the local value keeps the new number.
        /// </summary>
        public void SetNumeracion(TipoDocumento tipoDocumento, int nuevoNumero)
        {
            switch (tipoDocumento)
            {
                case TipoDocumento.Factura:
                    this.Numeracion.NumeroFactura = nuevoNumero;
                    break;
                case TipoDocumento.Tiquet:
                    this.Numeracion.NumeroTiquet = nuevoNumero;
                    break;
                case TipoDocumento.Envasado:
                    this.Numeracion.NumeroEnvasado = nuevoNumero;
                    break;
                //#15509
                case TipoDocumento.AutoServicio:
                    this.Numeracion.NumeroAutoServicio = nuevoNumero;
                    break;
            }

            // These reads sit outside the try, so a missing ModelSistema or Terminal throws to the
            // caller.
            Int16 idTipoNumeracion = this.ModelSistema.Sistema.TipoNumeracionTiquets;
            Int32 idSeccion = this.ModelSistema.FichaTerminal.Terminal.IdSeccion;
            Int32 numTerminal = this.ModelSistema.FichaTerminal.Terminal.Numero;
            
            try
            {
                IDataServiceDocumento dataServiceDocumento = Container.Instance.Get<IDataServiceDocumento>();
                dataServiceDocumento.SetNumeracionDocumentos(idTipoNumeracion, tipoDocumento, nuevoNumero, idSeccion, numTerminal, this.IsNumeracionServidor);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Connection errors are not shown; they only set the shared connection flag to offline.
        /// Every other exception appears as an error message box.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if (SqlExceptionHelper.IsConnectionException(ex))
            {
                ControlConexion.Instance.IsOnLine = false;
                return;
            }

            ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
        }

        #region OnRefreshRequiered
        /// <summary>
        /// Raised after changes made outside property setters (connection changes,
        /// attendance-control decisions, numbering reloads) so the view rereads the model.
        /// </summary>
        public event EventHandler<EventArgs> OnRefreshRequiered;

        private void SendOnRefreshRequiered()
        {
            if (this.OnRefreshRequiered != null)
            {
                this.OnRefreshRequiered(this, new EventArgs());
            }
        }

        #endregion
    }
}
