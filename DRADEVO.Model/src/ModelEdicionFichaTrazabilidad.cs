/*
 * Drives editing of one traceability record (FichaTrazabilidad) at a time. Nueva or Editar make a
 * record Current, load its type definition, rebuild its field list to match that type and expose
 * the fields through SourceCampos. Guardar persists changes, and it runs when Current is replaced,
 * when the selected field changes after an edit, and in Finalizar. The delete and copy-from-last
 * questions are asynchronous: a message box is shown, ViewManager_OnMessageBoxClosed is attached,
 * and the stored box id decides which action runs when it closes. Finalizar raises
 * OnEdicionFinalizada and then drops both Current and SourceCampos.
 */
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace DRADEVO.Model {
	public class ModelEdicionFichaTrazabilidad: NotifyPropertyClass, IModelEdicionFichaTrazabilidad {
		#region < Variables >
		
		/// <summary>
		/// Backing field for Current. BorrarFichaPendienteBorrado and Finalizar write it directly,
		/// so clearing it skips the setter's save.
		/// </summary>
		private FichaTrazabilidad current;
		private GenericVirtualSource<CampoFichaTrazabilidad> sourceCampos;
		/// <summary>
		/// Lookup tables already fetched. GetLookUp searches them by id before asking the service,
		/// and entries are only added, never removed.
		/// </summary>
		private List<TablaValoresTrazabilidad> cacheLookUpValues;
		/// <summary>
		/// Captured when Borrar asks for confirmation, so the deletion that runs later from the
		/// message box handler acts on this record.
		/// </summary>
		private int idFichaTrazabilidadPendienteBorrar;
		/// <summary>
		/// Ids returned by ShowMessageBox. ViewManager_OnMessageBoxClosed compares them to tell
		/// which question was answered.
		/// </summary>
		private Guid idMsgBoxConfirmacionBorradoFicha;
		private Guid idMsgBoxConfirmacionCopiaDatosFicha;
		
		#endregion

		#region < Events >
		
		/// <summary>
		/// Raised by Finalizar in every case, including after a failed save or a deletion.
		/// </summary>
		public event EventHandler<EventArgs> OnEdicionFinalizada;
		public event EventHandler<EventArgs> OnConfirmacionCopiaDatosRealizada;
		
		#endregion

		#region < constructores >
		
		public ModelEdicionFichaTrazabilidad() {
			cacheLookUpValues = new List<TablaValoresTrazabilidad>();
			this.SourceCampos = new GenericVirtualSource<CampoFichaTrazabilidad>();
			// Saving when the selection leaves an edited field persists each field edit without
			// waiting for Finalizar.
			this.SourceCampos.CurrentChanging += SourceCampos_CurrentChanging;
		}
		#endregion
		
		#region < properties >

		public IViewManager ViewManager {
			get {
				return Container.Instance.Get<IViewManager>();
			}
		}
		
		public IDataServiceTrazabilidad Service {
			get {
				return Container.Instance.Get<IDataServiceTrazabilidad>();
			}
		}

		public FichaTrazabilidad Current {
			get {
				return current;
			}
			// The outgoing record is saved before it is replaced. Guardar's result is not checked
			// here, so the switch also happens when that save fails.
			private set {
				if(current != value) {
					Guardar(current);
					current = value;
					SendPropertyChanged("Current");
				}
			}
		}
		
		public TipoFichaTrazabilidad TipoFicha {
			get;
			private set;
		}
		

		public GenericVirtualSource<CampoFichaTrazabilidad> SourceCampos {
			get {
				return sourceCampos;
			}
			
			private set {
				if(sourceCampos != value) {
					sourceCampos = value;
					SendPropertyChanged("SourceCampos");
				}
			}
		}
		#endregion
		
		#region < functions >
		public void Nueva(int idTipoFicha) {
			try {
				// A new record with nothing entered is already open, so no second one is created
				// and GetNextNumeroFicha is not called.
				if(Current != null && Current.IsNew && Current.IsEmpty) {
					return;
				}
				
				// The current record is replaced only when it saved, or when there is none. If the
				// save fails, Guardar has already shown the error and the current record stays
				// open.
				if(Guardar(Current)) {
					FichaTrazabilidad fichaTrazabilidad = new FichaTrazabilidad();
					fichaTrazabilidad.IsNew = true;
					fichaTrazabilidad.IdFicha = 0;
					fichaTrazabilidad.IdTipoFicha = idTipoFicha;
					fichaTrazabilidad.NumeroFicha = Service.GetNextNumeroFicha(idTipoFicha);
					
					Editar(fichaTrazabilidad);
					/*Mirar si hay plantillas. Si hay, lanzar pantalla de confirmación para preguntar 
					 * si se desean usar los datos de una plantilla */
					if(Service.ExistenFichasTrazabilidad(idTipoFicha)) {
						// The handler detaches itself when the first box closes, so it has to be
						// attached again before each box is shown.
						ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
						idMsgBoxConfirmacionCopiaDatosFicha = ViewManager.ShowMessageBox(
																MessageType.INFO,
																Strings.Get("sCopiar"),
																MessageBoxColorButton.YELLOW,
																Strings.Get("sNoCopiar"),
																MessageBoxColorButton.RED,
																Strings.Get("sDeseaCopiarDatosUltimaFichaModificada"));
					}
				}
			} catch(Exception ex) {
				ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
			}
		}

		public void Editar(FichaTrazabilidad fichaTrazabilidad) {
			try {
				this.Current = fichaTrazabilidad;
				if(Current != null) {
					/*Si no hay tipoficha o el del objeto fichaTrazabilidad es diferente, volvemos a cargar*/
					if(TipoFicha == null || TipoFicha.IdTipoFicha != fichaTrazabilidad.IdTipoFicha) {
						// The loaded type is reused while consecutive records share a type id. A
						// different id reloads it.
						TipoFicha = Service.GetTipoFicha(fichaTrazabilidad.IdTipoFicha);
					}
					
					if(TipoFicha != null) {
						// The fields are rebuilt from the type before SetValues, so the view
						// receives the complete list.
						AsignarCamposFichaTrazabilidad(Current);
						SourceCampos.SetValues(Current.Campos);
					}
				}
			} catch(Exception ex) {
				ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
			}
		}

		/// <summary>
		/// Rebuilds Campos with exactly one entry per field of TipoFicha, in the type's order.
		/// Stored values are reused by IdCampoTipoFicha. Missing ones are created as new fields,
		/// copying the description, lookup and field kind from the type. Stored values whose type
		/// field no longer exists are left out. TipoFicha must already be loaded.
		/// </summary>
		private void AsignarCamposFichaTrazabilidad(FichaTrazabilidad fichaTrazabilidad) {
			if(fichaTrazabilidad == null) {
				return;
			}
			
			IList<CampoFichaTrazabilidad> campos = Service.GetCamposFicha(fichaTrazabilidad.IdFicha);
			// Captured before the rebuild. If the record was unmodified, the flag is reset
			// afterwards, so the rebuild alone does not cause a save.
			bool isModified = fichaTrazabilidad.IsModified;
			
			fichaTrazabilidad.Campos.Clear();
			CampoFichaTrazabilidad campoTypeFicha;
			foreach(CampoTipoFichaTrazabilidad campoTipoFicha in this.TipoFicha.Campos) {
				campoTypeFicha = GetCampoFromIdCampoTipoFicha(campos, campoTipoFicha.IdCampoTipoFicha);
				if(campoTypeFicha == null) {
					campoTypeFicha = new CampoFichaTrazabilidad();
					campoTypeFicha.IsNew = true;
					campoTypeFicha.IdFicha = fichaTrazabilidad.IdFicha;
					campoTypeFicha.IdCampoTipoFicha = campoTipoFicha.IdCampoTipoFicha;
					campoTypeFicha.Descripcion = campoTipoFicha.Descripcion;
					campoTypeFicha.IdLookUp = campoTipoFicha.IdLookUp;
					campoTypeFicha.TipoCampo = campoTipoFicha.TipoCampo;
				}
				
				fichaTrazabilidad.Campos.Add(campoTypeFicha);
			}
			
			if(!isModified) {
				fichaTrazabilidad.IsModified = false;
			}
			
		}
		
		
		
		public void Borrar() {
			if(Current == null) {
				return;
			}
			
			/*Si no se ha insertado borramos, si no, borramos de base de datos con el boton de aceptar y cancelar para confirmar*/
			if(Current.IsNew && Current.IsEmpty) {
				// The record was never stored and has no data, so it is closed without asking.
				Finalizar();
				return;
			}
			
			idFichaTrazabilidadPendienteBorrar = Current.IdFicha;
			/*Controlamos el cierre del msgbox*/
			ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
			this.idMsgBoxConfirmacionBorradoFicha = ViewManager.ShowMessageBox(
														MessageType.QUESTION,
														Strings.Get("sBorrar"),
														MessageBoxColorButton.RED,
														Strings.Get("sDeseaBorrarFichaTrazabilidad"));
		}
		
		private void BorrarFichaPendienteBorrado() {
			try {
				Service.DeleteFicha(idFichaTrazabilidadPendienteBorrar);
				// The field is cleared directly rather than through the setter, so the deleted
				// record is not saved again, and Finalizar then finds nothing to save.
				this.current = null;
			} catch(Exception ex) {
				ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
			} finally {
				// Runs even when the delete fails, so the editor always closes.
				Finalizar();
			}
		}
		
		public void Finalizar() {
			try {
				if(current != null) {
					/*Guardamos el registro*/
					if(!current.IsNew || !current.IsEmpty) {
						// A new record with no data is skipped, so opening and closing an empty
						// record writes nothing.
						Guardar(current);
					}
				}
			} catch(Exception ex) {
				ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
			} finally {
				// Listeners are notified before SourceCampos and current are cleared.
				SendOnEdicionFinalizada();
				try {	//En Windows CE hay excepciones al destruir el objeto
					this.SourceCampos = null;
					this.current = null;
				} catch {
				}
			}
		}
		
		private void CopiarDatosFromUltimaFichaModificada() {
			if(this.Current == null || this.TipoFicha == null) {
				return;
			}
			
			try {
				int idFichaUltimaModificada = Service.GetUltimaFichaModificada(this.TipoFicha.IdTipoFicha);
				IList<CampoFichaTrazabilidad> campos = Service.GetCamposFicha(idFichaUltimaModificada);
				if(campos == null) {
					return;
				}
				CampoFichaTrazabilidad campoFichaCopiar;
				// Values are matched by IdCampoTipoFicha. Fields of the current record with no
				// match in the last modified record keep their own value.
				foreach(CampoFichaTrazabilidad campoFicha in this.Current.Campos) {
					campoFichaCopiar = GetCampoFromIdCampoTipoFicha(campos, campoFicha.IdCampoTipoFicha);
					if(campoFichaCopiar != null) {
						campoFicha.Valor = campoFichaCopiar.Valor;
						campoFicha.ConvertValorToTipoCampo();	/*Aseguramos que es del tipo correcto*/
					}
				}
				
				// Saved at once, so the copied values persist even if the user closes without
				// editing.
				Guardar(this.Current);
			} catch(Exception ex) {
				ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
			}
		}
		
		/// <summary>
		/// Linear search that returns the first field with the given type-field id. It returns null
		/// when the list is null or has no match.
		/// </summary>
		private CampoFichaTrazabilidad GetCampoFromIdCampoTipoFicha(IList<CampoFichaTrazabilidad> campos, int idCampoTipoFicha) {
			if(campos != null) {
				foreach(CampoFichaTrazabilidad campo in campos) {
					if(campo.IdCampoTipoFicha == idCampoTipoFicha) {
						return campo;
					}
				}
			}
			return null;
		}
		
		public TablaValoresTrazabilidad GetLookUp(int idLookUp, string filtroValues) {
			TablaValoresTrazabilidad tablaLookUp = null;
			try {
				// The cache is checked first, and the table is fetched and cached only on a miss.
				foreach(TablaValoresTrazabilidad tabla in this.cacheLookUpValues) {
					if(tabla.IdTablaValoresTrazabilidad == idLookUp) {
						tablaLookUp = tabla;
						break;
					}
				}
				if(tablaLookUp == null) { //No estaba en la cache
					tablaLookUp = Service.GetTablaValores(idLookUp);
					this.cacheLookUpValues.Add(tablaLookUp);
				}
				
				//Aplicar el filtro a los valores
				foreach(ValorTablaValoresTrazabilidad valor in tablaLookUp.Valores) {
					// IsVisible is set on the cached values themselves, so each call overwrites
					// the visibility left by the previous call for that table. The match is a
					// case-insensitive prefix: with filter "ab", "Abeto" is shown and "Cabra" is
					// hidden. An empty or null filter shows every value.
					if(!string.IsNullOrEmpty(filtroValues)) {
						if(!string.IsNullOrEmpty(valor.Valor) && valor.Valor.ToLower().StartsWith(filtroValues.ToLower())) {
							valor.IsVisible = true;
						} else {
							valor.IsVisible = false;
						}
					} else {
						valor.IsVisible = true;
					}
				}
			} catch(Exception ex) {
				ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
			}
			// After an error, which has already been shown, whatever table was found so far is
			// returned, and it may be null.
			return tablaLookUp;
		}
		
		/// <summary>
		/// Stores in the field the first value, in table order, that passes its FiltroLookUp. With
		/// no filter, or with no visible match, the field's value is left unchanged.
		/// </summary>
		public void SetLookUpFirstValueCumpleFiltro(CampoFichaTrazabilidad campoFicha) {
			if(campoFicha == null || string.IsNullOrEmpty(campoFicha.FiltroLookUp)) {
				return;
			}
			
			TablaValoresTrazabilidad tablaLookUp = GetLookUp(campoFicha.IdLookUp, campoFicha.FiltroLookUp);
			if(tablaLookUp != null) {
				foreach(ValorTablaValoresTrazabilidad valor in tablaLookUp.Valores) {
					if(valor.IsVisible) {
						campoFicha.Valor = valor.Valor;
						break;
					}
				}				
			}
		}

		private void SourceCampos_CurrentChanging(object sender, CurrentChangingEventArgs e) {
			CampoFichaTrazabilidad campoFichaTrazabilidadSel = this.SourceCampos.Current as CampoFichaTrazabilidad;
			// Only a modified selected field triggers a save, and a record with no data is not
			// saved this way.
			if(campoFichaTrazabilidadSel != null && campoFichaTrazabilidadSel.IsModified) {
				if(Current != null && !Current.IsEmpty) {
					Guardar(Current);
				}
			}
		}

		public bool Guardar(FichaTrazabilidad fichaTrazabilidad) {
			if(fichaTrazabilidad == null) {
				return  true;   //Todo correcto al no existir nada que guardar
			}
			
			try {
				// Unchanged existing records skip the service call but still go through
				// ClearState.
				if(fichaTrazabilidad.IsModified || fichaTrazabilidad.IsNew) {
					fichaTrazabilidad.FechaModificado = DateTime.Now;
					Service.SaveFicha(fichaTrazabilidad);
				}
				
				// State is cleared only once the save succeeds.
				fichaTrazabilidad.ClearState();
				return true;
			} catch(Exception ex) {
				ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
				return false;
			}
		}

		private void SendOnEdicionFinalizada() {
			if(this.OnEdicionFinalizada != null) {
				this.OnEdicionFinalizada(this, new EventArgs());
			}
		}
		private void SendOnConfirmacionCopiaDatosRealizada() {
			if(this.OnConfirmacionCopiaDatosRealizada != null) {
				this.OnConfirmacionCopiaDatosRealizada(this, new EventArgs());
			}
		}

		private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e) {
			// Detached first, so each box is handled once. The same handler serves both questions.
			this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
			
			/*Pregunta para el borrado de la ficha*/
			if(e.IdMessageBox == this.idMsgBoxConfirmacionBorradoFicha) {
				// A cancelled delete leaves the record open and unchanged.
				if(!e.IsCancelled) {
					BorrarFichaPendienteBorrado();
				}
			} else if(e.IdMessageBox == this.idMsgBoxConfirmacionCopiaDatosFicha) {
				/*Confirmación para copiar datos de una ficha por defecto. Se lanza al crear una nueva ficha*/
				if(!e.IsCancelled) {
					/*Copiar datos de la ultima ficha modificada*/
					CopiarDatosFromUltimaFichaModificada();
				}
				SendOnConfirmacionCopiaDatosRealizada();	/*Se lanza siempre (aceptar/cancelar)*/
			}
		}
		#endregion

	}
}
