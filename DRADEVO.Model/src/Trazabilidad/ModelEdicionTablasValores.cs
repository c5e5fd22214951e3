/*
 * Edits trazabilidad value tables and their values in two linked virtual sources:
 * SourceTablasValores lists the tables and SourceValoresTablaEdicion shows the values of the
 * selected table. Inicializar must run first; it wires CurrentChanging and CurrentChanged, so
 * leaving a table or a value tidies and saves it and selecting a table loads its values through
 * Editar. A new table with nothing in it, or an empty value at the end of the list, counts as a
 * placeholder and is dropped instead of saved. Deleting a stored table or value goes through a
 * confirmation box whose id is kept in a field and matched in ViewManager_OnMessageBoxClosed.
 * Finalizar runs the same tidy-and-save, raises OnEdicionFinalizada and detaches the source
 * handlers.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model.Trazabilidad
{
    public class ModelEdicionTablasValores : NotifyPropertyClass, IModelEdicionTablasValores
    {
        #region Variables

        private GenericVirtualSource<TablaValoresTrazabilidad> sourceTablasValores;
        private GenericVirtualSource<ValorTablaValoresTrazabilidad> sourceValoresTablaEdicion;

        /// <summary>
        /// Ids of the confirmation boxes currently shown, so the shared close handler can tell a
        /// table deletion from a value deletion.
        /// </summary>
        private Guid idMsgBoxConfirmacionBorradoTabla;
        private Guid idMsgBoxConfirmacionBorradoValorTabla;

        #endregion

        #region Propiedades
        public GenericVirtualSource<TablaValoresTrazabilidad> SourceTablasValores
        {
            get { return sourceTablasValores; }
            private set
            {
                if (sourceTablasValores != value)
                {
                    sourceTablasValores = value;
                    SendPropertyChanged("SourceTablasValores");
                }
            }
        }

        public GenericVirtualSource<ValorTablaValoresTrazabilidad> SourceValoresTablaEdicion
        {
            get { return sourceValoresTablaEdicion; }
            private set
            {
                if (sourceValoresTablaEdicion != value)
                {
                    sourceValoresTablaEdicion = value;
                    SendPropertyChanged("SourceValoresTablaEdicion");
                }
            }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public IDataServiceTrazabilidad Service
        {
            get { return Container.Instance.Get<IDataServiceTrazabilidad>(); }
        }

        /// <summary>
        /// Null when there is no source yet or the current item is not a TablaValoresTrazabilidad.
        /// </summary>
        private TablaValoresTrazabilidad CurrentTabla
        {
            get
            {
                TablaValoresTrazabilidad tabla = null;
                if (SourceTablasValores != null)
                {
                    tabla = SourceTablasValores.Current as TablaValoresTrazabilidad;
                }
                return tabla;
            }
        }

        private ValorTablaValoresTrazabilidad CurrentValor
        {
            get
            {
                ValorTablaValoresTrazabilidad valor = null;
                if (SourceValoresTablaEdicion != null)
                {
                    valor = SourceValoresTablaEdicion.Current as ValorTablaValoresTrazabilidad;
                }
                return valor;
            }
        }

        #endregion

        #region IModelEdicionTablasValores Members

        public void Inicializar()
        {
            try
            {
                SourceTablasValores = new GenericVirtualSource<TablaValoresTrazabilidad>();

                // Handlers are attached before the values are set and the first table is selected,
                // so that selection already runs Editar and fills the values source.
                SourceTablasValores.CurrentChanging += new EventHandler<System.ComponentModel.CurrentChangingEventArgs>(SourceTablasValores_CurrentChanging);
                SourceTablasValores.CurrentChanged += new EventHandler(SourceTablasValores_CurrentChanged);

                SourceValoresTablaEdicion = new GenericVirtualSource<ValorTablaValoresTrazabilidad>();
                // Only CurrentChanging is handled for values; a value selection needs no reload.
                SourceValoresTablaEdicion.CurrentChanging += new EventHandler<System.ComponentModel.CurrentChangingEventArgs>(SourceValoresTablaEdicion_CurrentChanging);

                SourceTablasValores.SetValues(Service.GetTablasValores());
                SourceTablasValores.Current = SourceTablasValores.NumeroTotalRegistros > 0 ? SourceTablasValores.GetElementAt(0) : null;
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                // On failure the table list is reset to empty, so the screen shows no tables
                // rather than stale data.
                SourceTablasValores.SetValues(new List<TablaValoresTrazabilidad>());
            }
        }

        public void Finalizar()
        {
            try
            {
                if (CurrentTabla != null)
                {
                    // Same tidy-up as SourceTablasValores_CurrentChanging: a new empty table is
                    // deleted; otherwise an empty trailing value is dropped, and the table is
                    // saved in either case.
                    if (CurrentTabla.IsNew && CurrentTabla.IsEmpty)
                    {
                        BorrarTablaEdicion();
                    }
                    else if (CurrentValor != null && CurrentValor == GetLastValorTabla() && CurrentValor.IsEmpty)
                    {
                        BorrarValorTablaEdicion();
                    }

                    Guardar();
                } 
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
            finally
            {
                // Raised in finally, so listeners learn the edit ended even when saving failed.
                SendOnEdicionFinalizada();

                // Dejamos de escuchar el evento CurrentChange
                try
                {
                    if (SourceValoresTablaEdicion != null)
                    {
                        SourceTablasValores.CurrentChanging -= new EventHandler<System.ComponentModel.CurrentChangingEventArgs>(SourceTablasValores_CurrentChanging);
                        SourceTablasValores.CurrentChanged -= new EventHandler(SourceTablasValores_CurrentChanged);
                        SourceValoresTablaEdicion.Clear();
                        SourceValoresTablaEdicion = null;
                    }

                    if (SourceValoresTablaEdicion != null)
                    {
                        SourceValoresTablaEdicion.CurrentChanging -= new EventHandler<System.ComponentModel.CurrentChangingEventArgs>(SourceValoresTablaEdicion_CurrentChanging);
                        SourceValoresTablaEdicion = null;
                    }
                }
                catch { }
            }
        }


        public void Editar(TablaValoresTrazabilidad tablaValores)
        {
            if (tablaValores != null)
            {
                // Values are loaded from the service only once, for a stored table whose list is
                // still empty; new tables have nothing stored to fetch.
                if (tablaValores.Valores.Count == 0 && !tablaValores.IsNew)
                {
                    try
                    {
                        // IsModified is saved and restored around the fill, so loading stored
                        // values does not leave the table flagged as changed.
                        bool isModified = tablaValores.IsModified;
                        IList<ValorTablaValoresTrazabilidad> ivalores = Service.GetValoresTablaValor(tablaValores.IdTablaValoresTrazabilidad);
                        foreach (ValorTablaValoresTrazabilidad valor in ivalores)
                        {
                            tablaValores.Valores.Add(valor);
                        }
                        tablaValores.IsModified = isModified;
                    }
                    catch (Exception ex)
                    {
                        ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                    }
                }
                // The values source is bound to the table's own Valores list; a null table shows
                // an empty list instead.
                SourceValoresTablaEdicion.SetValues(tablaValores.Valores);
            }
            else
            {
                SourceValoresTablaEdicion.SetValues(new List<ValorTablaValoresTrazabilidad>());
            }
        }

        public void Guardar()
        {
            bool guardado = false;
            try
            {
                if (CurrentTabla != null)
                {
                    // Unchanged stored tables are not sent to the service, yet guardado still
                    // becomes true so their state is cleared in finally.
                    if (CurrentTabla.IsModified || CurrentTabla.IsNew )
                    {
                        Service.SaveTablaValores(CurrentTabla);
                    }
                }
                guardado = true;
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
            finally
            {
                // State is cleared only when the save succeeds, so a failed change is retried on
                // the next save.
                if (guardado && CurrentTabla != null)
                {
                    CurrentTabla.ClearState();
                }
            }
        }

        public TablaValoresTrazabilidad Nuevo()
        {
            TablaValoresTrazabilidad tabla = null;

            // Index of the last table; the reuse check below looks at that entry.
            int lastIndex = (SourceTablasValores.NumeroTotalRegistros -1);

            // Si el último está vacío editamos ese directamente, así no dejamos registros nuevos añadidos.
            TablaValoresTrazabilidad lastEntidad = SourceTablasValores.GetElementAt(lastIndex) as TablaValoresTrazabilidad;                                                                                                                      
            // A new table is added only when the last one already has a description; otherwise the
            // existing blank table is selected again and null is returned.
            if (lastEntidad==null||!string.IsNullOrEmpty(lastEntidad.Descripcion))
            {
                tabla = new TablaValoresTrazabilidad() { IsNew = true };
                SourceTablasValores.Add(tabla);
            }

            else
            {
                SourceTablasValores.Current = lastEntidad;
            }

            return tabla;
        }

        public void Borrar()
        {
            if (CurrentTabla == null)
            {
                return;
            }

            try
            {
                // Stored tables are checked for a field that uses them; if there is one, the
                // delete is refused with a popup and no box is shown.
                if (!CurrentTabla.IsNew)
                {
                    int id = CurrentTabla.IdTablaValoresTrazabilidad;
                    bool existeRelacion = Service.ExisteCampoAsociadoTablaValores(id);

                    if (!existeRelacion)
                    {
                        ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                        idMsgBoxConfirmacionBorradoTabla = ViewManager.ShowMessageBox(MessageType.INPUT, Strings.Get("sBorrar"), MessageBoxColorButton.Green_Red, Strings.Get("sDeseaBorrarTablaValores"));
                    }
                    else
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sExisteCampoAsociadoTabla"), 3);
                    }
                }
                else
                {
                    // A table that was never saved is removed at once, without a service call or
                    // confirmation.
                    BorrarTablaEdicion();
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Deletes the current table from the service only when it is stored, clears its state and
        /// removes it from the list; callers decide whether confirmation was needed.
        /// </summary>
        private void BorrarTablaEdicion()
        {
            try
            {
                if (CurrentTabla != null)
                {
                    if (!CurrentTabla.IsNew)
                    {
                        Service.DeleteTablaValores(CurrentTabla.IdTablaValoresTrazabilidad);
                    }

                    CurrentTabla.ClearState();

                    if (SourceTablasValores != null)
                    {
                        SourceTablasValores.Remove(CurrentTabla);

                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        /// <summary>
        /// A new table selection reloads the values list for it.
        /// </summary>
        private void SourceTablasValores_CurrentChanged(object sender, EventArgs e)
        {
            Editar(CurrentTabla);
        }

        /// <summary>
        /// Runs on the table being left: an untouched new table is discarded, or an empty last
        /// value is dropped, and then the table is saved.
        /// </summary>
        private void SourceTablasValores_CurrentChanging(object sender, System.ComponentModel.CurrentChangingEventArgs e)
        {
            if (CurrentTabla != null)
            {
                try
                {
                    if (CurrentTabla.IsNew && CurrentTabla.IsEmpty)
                    {
                        BorrarTablaEdicion();
                    }
                    else if (CurrentValor != null && CurrentValor == GetLastValorTabla() && CurrentValor.IsEmpty)
                    {
                        BorrarValorTablaEdicion();
                    }

                    Guardar();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                }
            }
        }

        private void SourceValoresTablaEdicion_CurrentChanging(object sender, System.ComponentModel.CurrentChangingEventArgs e)
        {
            if (CurrentTabla != null)
            {
                try
                {
                    // Leaving an empty last value removes it; otherwise the table is saved unless
                    // it is new and empty, so that no blank table reaches the service.
                    if (CurrentValor != null && CurrentValor.IsEmpty && CurrentValor == GetLastValorTabla())
                    {
                        BorrarValorTablaEdicion();
                    }
                    else if (!CurrentTabla.IsNew || !CurrentTabla.IsEmpty)
                    {
                        Guardar();
                    }
                    
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                }
            }
        }

        #region UI Valores Tabla

        public ValorTablaValoresTrazabilidad NuevoValorTabla()
        {
            ValorTablaValoresTrazabilidad valorEdicion = null;
            if (CurrentTabla != null)
            {
                // An empty trailing value is reused instead of adding another one; in that case it
                // is selected and null is returned.
                ValorTablaValoresTrazabilidad valortabla = GetLastValorTabla();

                if (valortabla == null || !string.IsNullOrEmpty(valortabla.Valor))
                {
                    valorEdicion = new ValorTablaValoresTrazabilidad() 
                    { 
                        IsNew = true,
                        IdTablaValores = CurrentTabla.IdTablaValoresTrazabilidad
                    };
                    SourceValoresTablaEdicion.Add(valorEdicion);
                }
                else
                {
                    SourceValoresTablaEdicion.Current = valortabla;
                }
            }
            return valorEdicion;
        }


        public void BorrarValorTabla()
        {
            if (CurrentValor == null)
            {
                return;
            }

            // New values and an empty last value are removed without asking; any other stored
            // value needs confirmation first.
            if (CurrentValor.IsNew || (CurrentValor == GetLastValorTabla() && CurrentValor.IsEmpty))
            {
                BorrarValorTablaEdicion();
            }
            else
            {
            
                ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                idMsgBoxConfirmacionBorradoValorTabla = ViewManager.ShowMessageBox(MessageType.INPUT, Strings.Get("sBorrar"), MessageBoxColorButton.Green_Red, Strings.Get("sDeseaBorrarValorTablaValores"));
            }
        }

        private void BorrarValorTablaEdicion()
        {
            try
            {
                if (CurrentValor != null)
                {
                    // Only stored values are deleted in the service and have their state cleared;
                    // new ones are just removed from the list.
                    if (!CurrentValor.IsNew)
                    {
                        Service.DeleteValorTablaValores(CurrentValor.IdValorTablaValores);
                        CurrentValor.ClearState();
                    }
                    
                    SourceValoresTablaEdicion.Remove(CurrentValor);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

		
        /// <summary>
        /// Returns the element at count - 1 of the values source, or null when the source is
        /// missing or that element is not a value.
        /// </summary>
        private ValorTablaValoresTrazabilidad GetLastValorTabla() 
		{
			ValorTablaValoresTrazabilidad valor = null;

			if (SourceValoresTablaEdicion != null)
			{
				int lastIndex = SourceValoresTablaEdicion.NumeroTotalRegistros;
				valor =  SourceValoresTablaEdicion.GetElementAt(lastIndex-1) as ValorTablaValoresTrazabilidad;
			}
			return valor;
		}

        #endregion

        void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            // Detached on every close, before the id is checked, so each confirmation attaches its
            // own subscription again.
            ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);

            // The box id decides whether a table or a value is deleted; a cancelled box deletes
            // nothing.
            if (e.IdMessageBox == idMsgBoxConfirmacionBorradoTabla)
            {
                if (!e.IsCancelled)
                {
                    BorrarTablaEdicion();
                }
            }
            else if (e.IdMessageBox == idMsgBoxConfirmacionBorradoValorTabla)
            {
                if (!e.IsCancelled)
                {
                    BorrarValorTablaEdicion();
                }
            }
        }

        #endregion

        #region Eventos

        public event EventHandler<EventArgs> OnEdicionFinalizada;
        /// <summary>
        /// Copies nothing: checks the delegate for null, then raises it with this model as sender.
        /// </summary>
        private void SendOnEdicionFinalizada()
        {
            if (OnEdicionFinalizada != null)
            {
                OnEdicionFinalizada(this, new EventArgs());
            }
        }
        #endregion
    }
}
