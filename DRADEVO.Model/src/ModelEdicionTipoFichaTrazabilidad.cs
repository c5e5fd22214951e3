/*
 * Edits one trace-record template and its ordered fields. Changes are saved to
 * IDataServiceTrazabilidad as the user moves between fields rather than on an explicit save.
 * Editar loads the template's fields when needed, hooks each field's type-changing event and fills
 * SourceCampos; that source's CurrentChanging and CurrentChanged handlers discard unnamed new
 * fields and save the template. Three actions first show a confirmation box whose id is stored and
 * matched when ViewManager reports it closed: deleting the template, deleting a used field, and
 * switching a used field to an image or value-table type. Finalizar saves what remains, unhooks
 * everything, clears SourceCampos and Current and raises OnEdicionFinalizada, so the next Editar
 * starts with a new source.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.ComponentModel;

namespace DRADEVO.Model
{
    public class ModelEdicionTipoFichaTrazabilidad : NotifyPropertyClass, IModelEdicionTipoFichaTrazabilidad
    {
        private TipoFichaTrazabilidad current;
        private IList<TablaValoresTrazabilidad> tablasValoresTrazabilidad;
        /// <summary>
        /// Holds the type requested by a cancelled change until the user answers the confirmation
        /// box.
        /// </summary>
        private short tipoCampoPendienteConfirmacion;
        /// <summary>
        /// Ids returned by ShowMessageBox for the three confirmations. The closed handler compares
        /// the closed box's id with these to decide which action to take.
        /// </summary>
        private Guid idMsgBoxConfirmacionBorradoTipoFicha;
        private Guid idMsgBoxConfirmacionBorradoCampo;
        private Guid idMsgBoxConfirmacionCambioTipoCampo;

        #region Constructores

        /// <summary>
        /// Hooks the source's current-item events that drive autosaving. Editar repeats this after
        /// Finalizar has cleared the source.
        /// </summary>
        public ModelEdicionTipoFichaTrazabilidad()
            : base()
        {
            this.SourceCampos = new GenericVirtualSource<CampoTipoFichaTrazabilidad>();
            this.SourceCampos.CurrentChanging += new EventHandler<CurrentChangingEventArgs>(SourceCampos_CurrentChanging);
            this.SourceCampos.CurrentChanged += new EventHandler(SourceCampos_CurrentChanged);
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// The setter raises the change notification only when a different instance is assigned.
        /// </summary>
        public TipoFichaTrazabilidad Current
        {
            get
            {
                return this.current;
            }
            private set
            {
                if (this.current != value)
                {
                    this.current = value;
                    SendPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// ViewManager and Service are both resolved from the container on every access rather than
        /// cached.
        /// </summary>
        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public IDataServiceTrazabilidad Service
        {
            get { return Container.Instance.Get<IDataServiceTrazabilidad>(); }
        }

        public GenericVirtualSource<CampoTipoFichaTrazabilidad> SourceCampos { get; private set; }

        /// <summary>
        /// Loaded lazily on first use. On failure the error is shown and an empty list is cached,
        /// so the service is not asked again until RefreshTablaValores clears the cache.
        /// </summary>
        private IList<TablaValoresTrazabilidad> TablasValoresTrazabilidad
        {
            get
            {
                if (this.tablasValoresTrazabilidad == null)
                {
                    try
                    {
                        this.tablasValoresTrazabilidad = this.Service.GetTablasValores();
                    }
                    catch (Exception ex)
                    {
                        ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                        this.tablasValoresTrazabilidad = new List<TablaValoresTrazabilidad>();
                    }
                }

                return this.tablasValoresTrazabilidad;
            }
        }

        #endregion

        #region Métodos públicos

        public void Editar(TipoFichaTrazabilidad tipoFichaTrazabilidad)
        {
            try
            {
                // SourceCampos is null after a previous Finalizar, so the source and its handlers
                // are rebuilt here.
                if (this.SourceCampos == null)
                {
                    this.SourceCampos = new GenericVirtualSource<CampoTipoFichaTrazabilidad>();
                    this.SourceCampos.CurrentChanging += new EventHandler<CurrentChangingEventArgs>(SourceCampos_CurrentChanging);
                    this.SourceCampos.CurrentChanged += new EventHandler(SourceCampos_CurrentChanged);
                }

                // Unhooks the previous template's fields first. Otherwise += would add a second
                // handler and each type change would be handled twice.
                InscribirseEventosTipoCampoChanging(Current, false);

                // Only a stored template that arrives with no fields is filled from the service.
                // ClearState afterwards keeps the added fields from counting as unsaved changes
                // for Guardar.
                if (tipoFichaTrazabilidad != null && !tipoFichaTrazabilidad.IsNew && tipoFichaTrazabilidad.Campos.Count == 0)
                {
                    // Rellenar campos del tipo de ficha
                    TipoFichaTrazabilidad tipoFichaRellena = this.Service.GetTipoFicha(tipoFichaTrazabilidad.IdTipoFicha);

                    foreach (CampoTipoFichaTrazabilidad campo in tipoFichaRellena.Campos)
                    {
                        tipoFichaTrazabilidad.Campos.Add(campo);
                    }
                    tipoFichaTrazabilidad.ClearState();
                }

                this.Current = tipoFichaTrazabilidad;
                // Resets the cached value tables and gives every field of the new template the
                // freshly loaded list.
                this.RefreshTablaValores();

                if (this.Current != null)
                {
                    InscribirseEventosTipoCampoChanging(Current, true);
                    this.SourceCampos.SetValues(this.Current.Campos);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// A null or unsaved template is only marked deleted and closed through Finalizar, with no
        /// service call. A stored template is deleted only after confirmation, and only when no
        /// records use it. Otherwise a popup explains why and editing continues.
        /// </summary>
        public void Borrar()
        {
            try
            {
                if (this.Current == null || this.Current.IsNew)
                {
                    if (this.Current != null)
                    {
                        Current.ClearState();
                        Current.IsDeleted = true;
                    }
                    Finalizar();
                }
                else
                {
                    bool empresaTieneFichas = this.Service.ExistenFichasTrazabilidad(this.Current.IdTipoFicha);
                    if (!empresaTieneFichas)
                    {
                        // The closed handler unhooks itself on the first box that closes, so it is
                        // attached again for each confirmation.
                        ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                        idMsgBoxConfirmacionBorradoTipoFicha = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"), MessageBoxColorButton.Red, Strings.Get("sDeseaBorrarTipoFichaTrazabilidad"));
                    }
                    else
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sTipoFichaTieneFichasCreadas"), 3);
                    }
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Reached after confirmation. Finalizar runs in finally, so editing ends even when the
        /// service delete fails.
        /// </summary>
        private void BorrarTipoFichaEdicion()
        {
            try
            {
                if (this.Current != null)
                {
                    this.Current.IsDeleted = true;
                    this.Service.DeleteTipoFicha(this.Current.IdTipoFicha);
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                Finalizar();
            }
        }

        /// <summary>
        /// A new template that is still empty is discarded without saving. Otherwise a trailing new
        /// field with no description is deleted first, so an unnamed field is never saved, and then
        /// the template is saved.
        /// </summary>
        public void Finalizar()
        {
            try
            {
                if (this.Current != null)
                {
                    if (!this.Current.IsNew || !this.Current.IsEmpty)
                    {
                        CampoTipoFichaTrazabilidad lastCampo = this.SourceCampos.Current as CampoTipoFichaTrazabilidad;
                        if (lastCampo != null && lastCampo.IsNew && String.IsNullOrEmpty(lastCampo.Descripcion))
                        {
                            BorrarCampoEdicion();
                        }

                        Guardar(this.Current);
                    }
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                // Runs even when saving fails. Fields are unhooked while Current still refers to
                // the template, and only then are both cleared. Editar must be called again before
                // SourceCampos is used.
                InscribirseEventosTipoCampoChanging(Current, false);
                this.SourceCampos = null;
                this.Current = null;
                this.SendOnEdicionFinalizada();
            }
        }

        /// <summary>
        /// Adds a field only when the list is empty or the last field has a description; otherwise
        /// the unnamed last field is reselected and null is returned. The new field takes the next
        /// position: after a last field at position 3 it gets 4, and it gets 0 when there is no
        /// last field. It starts as a text field sharing the cached value tables.
        /// </summary>
        public CampoTipoFichaTrazabilidad NuevoCampo()
        {
            CampoTipoFichaTrazabilidad nuevoCampo = null;
            CampoTipoFichaTrazabilidad lastCampo = GetLastCampo();

            if (lastCampo == null || !String.IsNullOrEmpty(lastCampo.Descripcion))
            {
                nuevoCampo = new CampoTipoFichaTrazabilidad();
                nuevoCampo.IsNew = true;
                nuevoCampo.TipoCampo = (short)TiposCampoTrazabilidad.Cadena;
                nuevoCampo.TablaValores = this.TablasValoresTrazabilidad;
                nuevoCampo.Posicion = (lastCampo == null ? (short)0 : (short)(lastCampo.Posicion + 1));
                this.SourceCampos.Add(nuevoCampo, nuevoCampo.Posicion);
            }
            else
            {
                this.SourceCampos.Current = lastCampo;
            }

            return nuevoCampo;
        }

        public void BorrarCampo(CampoTipoFichaTrazabilidad campo)
        {
            // Nothing happens when no field or no template is given.
            if (campo == null || Current == null)
            {
                return;
            }

            try
            {
                // The field must be selected first, because BorrarCampoEdicion deletes whatever
                // SourceCampos.Current is.
                SourceCampos.Current = campo;

                // Mostrar confirmación de borrado campo
                bool campoAsociadoFicha = this.Service.ExisteTipoCampoAsociadoFicha(campo.IdCampoTipoFicha);
                // A field already used by records needs confirmation; an unused field is deleted
                // straight away.
                if (campoAsociadoFicha)
                {
                    this.ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                    idMsgBoxConfirmacionBorradoCampo = this.ViewManager.ShowMessageBox(
                        MessageType.Error, Strings.Get("sBorrar"), MessageBoxColorButton.Red, Strings.Get("sCancelar"), MessageBoxColorButton.Grey,
                        Strings.Get("sCampoAsociadoFicha"), Strings.Get("sDeseaBorrarCampoTipoFicha"));
                }
                else
                {
                    BorrarCampoEdicion();
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Deletes the source's current field: from the database only if it was stored, and always
        /// from the list. It then shifts later fields down one position and saves the template.
        /// </summary>
        private void BorrarCampoEdicion()
        {
            try
            {
                CampoTipoFichaTrazabilidad campoBorrar = null;
                if (this.SourceCampos != null)
                {
                    campoBorrar = this.SourceCampos.Current as CampoTipoFichaTrazabilidad;
                }

                if (campoBorrar != null)
                {
                    // Borrar de la bd
                    if (!campoBorrar.IsNew)
                    {
                        this.Service.DeleteCampoTipoFicha(campoBorrar.IdCampoTipoFicha);
                    }

                    // Borrar del origen de datos en pantalla
                    campoBorrar.ClearState();
                    this.SourceCampos.Remove(campoBorrar);

                    // Re-ordenar el resto de campos
                    for (int position = campoBorrar.Posicion; position < this.SourceCampos.NumeroTotalRegistros; position++)
                    {
                        CampoTipoFichaTrazabilidad campoSiguiente = this.SourceCampos.GetElementAt(position);
                        if (campoSiguiente != null)
                        {
                            campoSiguiente.Posicion = (short)(campoSiguiente.Posicion - 1);
                        }
                    }

                    Guardar(this.Current);
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Returns null when the source is null; otherwise it returns whatever the source gives for
        /// the last index.
        /// </summary>
        private CampoTipoFichaTrazabilidad GetLastCampo()
        {
            CampoTipoFichaTrazabilidad lastCampo = null;

            if (this.SourceCampos != null)
            {
                int totalCampos = this.SourceCampos.NumeroTotalRegistros;
                lastCampo = this.SourceCampos.GetElementAt(totalCampos - 1);
            }

            return lastCampo;
        }

        /// <summary>
        /// Clearing the cache forces the getter to reload the tables, and every field of Current
        /// receives that same new list.
        /// </summary>
        public void RefreshTablaValores()
        {
            this.tablasValoresTrazabilidad = null;
            if (this.Current != null)
            {
                foreach (CampoTipoFichaTrazabilidad campo in this.Current.Campos)
                {
                    campo.TablaValores = this.TablasValoresTrazabilidad;
                }
            }
        }

        /// <summary>
        /// Only one kind of change is stopped: a switch to an image or value-table type on a field
        /// already used by records. That change is cancelled, the requested type is kept and a
        /// confirmation box is shown. All other changes go through untouched.
        /// </summary>
        private void Campo_TipoCampoChanging(object sender, TipoCampoChangingEventArgs e)
        {
            CampoTipoFichaTrazabilidad campo = sender as CampoTipoFichaTrazabilidad;

            if (campo == null || Current == null)
            {
                return;
            }

            try
            {
                if (this.IsCambioTipoCampoConfirmacionRequiered(e.CurrentTipoCampo, e.NewTipoCampo))
                {
                    // Mostrar confirmación cambio tipo campo
                    bool campoAsociadoFicha = this.Service.ExisteTipoCampoAsociadoFicha(campo.IdCampoTipoFicha);
                    if (campoAsociadoFicha)
                    {
                        e.Cancel = true;
                        this.tipoCampoPendienteConfirmacion = e.NewTipoCampo;
                        // This text is fixed in the code rather than taken from Strings.
                        string confirmationMessage = "El cambio de tipo de campo puede afectar a los valores de las fichas";
                        this.ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                        this.idMsgBoxConfirmacionCambioTipoCampo = this.ViewManager.ShowMessageBox(
                            MessageType.Question, Strings.Get("sCambiar"), MessageBoxColorButton.Red, confirmationMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        // Establece si es necesaria la confirmación de cambio de tipo de campo
        private bool IsCambioTipoCampoConfirmacionRequiered(int currentTipoCampo, int newTipoCampo)
        {
            // The decision depends only on the new type; the current type is not used.
            switch (newTipoCampo)
            {
                case (int)TiposCampoTrazabilidad.EsImagen:
                case (int)TiposCampoTrazabilidad.TablaValores:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Acts on the source's current field, which is expected to still be the field whose change
        /// was cancelled. The handler is detached so that applying the pending type does not raise
        /// the confirmation again, and it is reattached in finally.
        /// </summary>
        private void ForzarCambioTipoCampo(bool aplicarCambioPendiente)
        {
            CampoTipoFichaTrazabilidad currentCampo = this.SourceCampos.Current as CampoTipoFichaTrazabilidad;

            if (currentCampo != null)
            {
                try
                {
                    currentCampo.TipoCampoChanging -= new EventHandler<TipoCampoChangingEventArgs>(Campo_TipoCampoChanging);
                    if (!aplicarCambioPendiente)
                    {
                        // Forzar refresco de la pantalla
                        this.SourceCampos.Current = null;
                        // Setting the field back after clearing it makes the view reread the field
                        // and show its unchanged type.
                        this.SourceCampos.Current = currentCampo;
                    }
                    else
                    {
                        currentCampo.TipoCampo = this.tipoCampoPendienteConfirmacion;
                    }
                }
                catch (Exception ex)
                {
                    this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
                finally
                {
                    currentCampo.TipoCampoChanging += new EventHandler<TipoCampoChangingEventArgs>(Campo_TipoCampoChanging);
                }
            }
        }

        /// <summary>
        /// Removing with a new delegate instance works because delegates compare equal when they
        /// share the same target and method.
        /// </summary>
        private void InscribirseEventosTipoCampoChanging(TipoFichaTrazabilidad tipoFicha, bool inscribirse)
        {
            if (tipoFicha != null && tipoFicha.Campos != null)
            {
                foreach (CampoTipoFichaTrazabilidad campo in tipoFicha.Campos)
                {
                    if (inscribirse)
                    {
                        campo.TipoCampoChanging += new EventHandler<TipoCampoChangingEventArgs>(Campo_TipoCampoChanging);
                    }
                    else
                    {
                        campo.TipoCampoChanging -= new EventHandler<TipoCampoChangingEventArgs>(Campo_TipoCampoChanging);
                    }
                }
            }
        }
        #endregion

        #region Eventos

        public event EventHandler<EventArgs> OnEdicionFinalizada;
        /// <summary>
        /// Raised synchronously on the calling thread.
        /// </summary>
        private void SendOnEdicionFinalizada()
        {
            if (this.OnEdicionFinalizada != null)
            {
                this.OnEdicionFinalizada(this, new EventArgs());
            }
        }

        /// <summary>
        /// When leaving a new field, an unnamed one is deleted and a named one triggers a save of
        /// the template. Existing fields are saved on arrival, in CurrentChanged, instead.
        /// </summary>
        private void SourceCampos_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            CampoTipoFichaTrazabilidad lastCampo = this.SourceCampos.Current as CampoTipoFichaTrazabilidad;
            if (lastCampo != null && lastCampo.IsNew)
            {
                if (String.IsNullOrEmpty(lastCampo.Descripcion))
                {
                    // Borrar el nuevo campo, ya que nunca se ha asignado un nombre al mismo
                    BorrarCampoEdicion();
                }
                else
                {
                    Guardar(this.Current);
                }
            }
        }

        /// <summary>
        /// Guardar does nothing unless the template is new or modified, so moving between stored
        /// fields causes no service call when nothing changed.
        /// </summary>
        private void SourceCampos_CurrentChanged(object sender, EventArgs e)
        {
            CampoTipoFichaTrazabilidad lastCampo = this.SourceCampos.Current as CampoTipoFichaTrazabilidad;
            if (lastCampo != null && !lastCampo.IsNew)
            {
                Guardar(this.Current);
            }
        }

        /// <summary>
        /// Only new or modified templates are sent. State is cleared only once the save succeeds, so
        /// a failed change stays pending and is sent again by the next save.
        /// </summary>
        public void Guardar(TipoFichaTrazabilidad tipoFichaTrazabilidad)
        {
            if (tipoFichaTrazabilidad == null)
            {
                return;
            }

            try
            {
                if (tipoFichaTrazabilidad.IsNew || tipoFichaTrazabilidad.IsModified)
                {
                    this.Service.SaveTipoFicha(tipoFichaTrazabilidad);
                    tipoFichaTrazabilidad.ClearState();
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }
        #endregion

        #region Eventos MessageBox

        /// <summary>
        /// Unhooks first, so the handler runs once per confirmation shown. Deletions happen only
        /// when the box was not cancelled. A type change is applied on accept, and on cancel the
        /// screen is refreshed to the old type.
        /// </summary>
        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            this.ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);

            if (e.IdMessageBox == this.idMsgBoxConfirmacionBorradoTipoFicha)
            {
                if (!e.IsCancelled)
                {
                    BorrarTipoFichaEdicion();
                }
            }
            else if (e.IdMessageBox == this.idMsgBoxConfirmacionBorradoCampo)
            {
                if (!e.IsCancelled)
                {
                    BorrarCampoEdicion();
                }
            }
            else if (e.IdMessageBox == this.idMsgBoxConfirmacionCambioTipoCampo)
            {
                ForzarCambioTipoCampo(!e.IsCancelled);
            }
        }
        #endregion
    }
}
