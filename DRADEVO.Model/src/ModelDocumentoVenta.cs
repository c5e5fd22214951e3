using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model {
	public class ModelDocumentoVenta : ModelDocumento, IModelDocumentoVenta {
		private IModelCobro modelCobro;

		public ModelDocumentoVenta() {
			this.modelCobro = new ModelCobro(this);
		}
		
		public IModelCobro ModelCobro {
			get {
				return this.modelCobro;
			}
		}
		
		#region < Funciones >
		/// <summary>
		/// Comprueba que exista el documento activo del usuario que se pasa como parámetro. 
		/// Si existe lo carga y lo deja preparado en memoria en el objeto Documento.
		/// </summary>
		public void LoadDocumentoActivo(Usuario usuario, bool isOnLine) {
			// Users with local documents always load the offline document, whatever the connection
			// state.
			if(usuario.HasDocumentLocal) {	//Si el usuario no tiene permisos en multitienda, no puede operar con documentos online
				Documento = DataService.GetDocumentoActivo(usuario.IdUsuario, false);
			} else {
				Documento = DataService.GetDocumentoActivo(usuario.IdUsuario, isOnLine);	//Buscará los datos en función del estado online-offline
			}
			if(Documento != null) {
				//Indicamos vendedor basandonos en el usuario identificado
				Documento.Moneda = this.ValoresDefecto.Moneda;
				Documento.Vendedor = usuario;
				if(usuario.HasDocumentLocal) {
					Documento.IsLoadedOnLine = false;
				} else {
					Documento.IsLoadedOnLine = isOnLine;
				}

				CalcularImportesTotal(Documento);
			}
		}
		

		public new void AddLineaToDocumentoActivo(LineaDocumento linea, int idUsuario, bool isOnLine) {
			try {
				/*Calculamos toda la linea*/
				CalcularImportesLinea(linea);
				//Obtenemos la info del documento activo del usuario actual
				InfoDocumentoActivo infoDocumentoActivo = DataService.GetInfoDocumentoActivo(idUsuario, isOnLine);				
				if(!infoDocumentoActivo.ExisteDocumentoActivo) {
					//No existe el documento. Lo creamos
					CrearNuevoDocumento(linea, idUsuario, isOnLine);
				} else {
					linea.IdUsuario = idUsuario;
					DataService.AddLineaToDocumento(infoDocumentoActivo.IdDocumento, linea, isOnLine);
				}
			} catch(Exception ex) {
				// On a connection error while online, the app is switched to offline and the same
				// line is added again locally. The retry runs with isOnLine false, so a second
				// connection error is rethrown and not retried.
				if(SqlExceptionHelper.IsConnectionException(ex) && isOnLine) {
					ControlConexion.Instance.IsOnLine = false;
					//Llamamos de nuevo a la función ya que se ha de intentar guardar el documento en local (offline)
					AddLineaToDocumentoActivo(linea, idUsuario, false);
				} else {
					throw;
				}
			}
		}

		public void AddLineaToDocumento(Entities.Documento documento, Entities.LineaDocumento linea) {
			// The line is added to the document passed in, and its id and totals are taken
			// from that same document.
			documento.Lineas.Add(linea);
			linea.IdDocumento = documento.IdDocumento;
			linea.Documento = documento;

			this.CalcularImportesLinea(linea);
			this.CalcularImportesTotal(documento);
			this.DataService.UpdateDocumento(documento, documento.IsLoadedOnLine);			
		}

		
		// Crea un nuevo documento con las propiedades de la terminal y el usuario
		public new void CrearNuevoDocumento(LineaDocumento linea, int idUsuario, bool isOnLine) {
			Entities.Documento documento = new Entities.Documento();
			documento.Fecha								= DateTime.Today;
			documento.Hora								= HelperHora.TimeToIdHora(DateTime.Now);
			documento.IdGlobal							= System.Guid.NewGuid();
			documento.NumeroTerminal					= this.ValoresDefecto.Terminal.Numero;
			documento.IdSeccion							= this.ValoresDefecto.Terminal.IdSeccion;
			documento.IdUsuario							= idUsuario;
			documento.IdMoneda							= this.ValoresDefecto.Moneda.IdMoneda;
			documento.Moneda							= this.ValoresDefecto.Moneda;	//Asignamos también la moneda, para calcular importes directamente
			documento.ImpuestosIncluidos				= this.ValoresDefecto.ImpuestosIncluidos;
			documento.ImporteCambio						= 0;
			// The change currency starts as the document currency with a change amount of zero.
			documento.IdMonedaCambio					= documento.IdMoneda;
			documento.MonedaCambio						= documento.Moneda;				//Asignamos también la moneda, para calcular importes directamente
			// A document created offline is marked local.
			documento.IsLocal							= !isOnLine;
			documento.IsFinalizado						= false;

			if(linea != null) {
				documento.Lineas.Add(linea);
				linea.Documento = documento;
				/*Calculamos toda la linea*/
				this.CalcularImportesLinea(linea);
				/*Calcular importes documento*/
				this.CalcularImportesTotal(documento);
			}
			this.DataService.InsertDocumento(documento, isOnLine);

			/*Guardamos el documento en memoria*/
			Documento = documento;
		}
		#endregion
	}
}
