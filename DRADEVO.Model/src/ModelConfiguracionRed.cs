/*
 * Holds the network settings a view binds to: the connection type, this scale's number and its
 * server's number. Each setter raises change notifications only when the value differs.
 * Inicializar resets the connection type and scale number, then builds the scale tree once. Any
 * exception it meets is shown in an error message box instead of being thrown. The number
 * properties have string forms that a view can show directly. The file also declares event
 * arguments that carry a presentation validation error.
 */
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System;
using System.ComponentModel;

namespace DRADEVO.Model {
	/// <summary>
	/// Builds a fixed demo network: server 1 with clients 2, 3 and 4 linked to it by the server's
	/// Guid.
	/// </summary>
	public class ModelConfiguracionRed : NotifyPropertyClass, IModelConfiguracionRed, INotifyPropertyChanged {
		#region < Variables >

		/// <summary>
		/// Null until the first Inicializar builds it; CargarArbolBalanzas reads it through the
		/// property to tell whether the tree is already loaded.
		/// </summary>
		private TreeSourceBalanzas treeSourceBalanzas;

		private short tipoConexion;

		private int numeroBalanza;
		private int numeroBalanzaServidor;
		
		#endregion

		#region < propiedades >

		public short TipoConexion {
			get {
				return tipoConexion;
			}
			
			set {
				if(tipoConexion != value) {
					tipoConexion = value;
					SendPropertyChanged("TipoConexion");
				}
			}
		}

		public TreeSourceBalanzas TreeSourceBalanzas {
			get {
				return treeSourceBalanzas;
			}
			
			set {
				if(treeSourceBalanzas != value) {
					treeSourceBalanzas = value;
					SendPropertyChanged("TreeSourceBalanzas");
				}
			}
		}

		public int NumeroBalanza {
			get {
				return numeroBalanza;
			}
			
			set {
				if(numeroBalanza != value) {
					// Negative numbers are stored as 0, and the string form shows 0 as empty.
					numeroBalanza = Math.Max(0, value);
					SendPropertyChanged("NumeroBalanza");
					// The string form has no setter and is derived from the number, so its change
					// is announced here too.
					SendPropertyChanged("NumeroBalanzaString");
				}
			}
		}

		public string NumeroBalanzaString {
			get {
				string retVal = "";
				if(numeroBalanza > 0) {
					retVal = numeroBalanza.ToString();
				}
				return retVal;
			}
		}

		public int NumeroBalanzaServidor {
			get {
				return numeroBalanzaServidor;
			}
			
			set {
				if(numeroBalanzaServidor != value) {
					// Clamped like NumeroBalanza: setting -5 stores 0, and
					// NumeroBalanzaServidorString then returns an empty string.
					numeroBalanzaServidor = Math.Max(0, value);
					SendPropertyChanged("NumeroBalanzaServidor");
					SendPropertyChanged("NumeroBalanzaServidorString");
				}
			}
		}

		public string NumeroBalanzaServidorString {
			get {
				string retVal = "";
				if(numeroBalanzaServidor > 0) {
					retVal = numeroBalanzaServidor.ToString();
				}
				return retVal;
			}
		}

		#endregion

		#region < functions >
		public void Inicializar() {
			try {
				// The connection type value 2 and scale number 1 are the defaults applied each
				// time this is called; the tree is only built once.
				TipoConexion = 2;
				NumeroBalanza = 1;
				CargarArbolBalanzas();
			} catch(Exception ex) {
				// The view manager is resolved from the container only when an error needs
				// showing.
				IViewManager viewManager = Container.Instance.Get<IViewManager>();
				viewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
			}
		}

		private void CargarArbolBalanzas() {
			// Keeps the existing tree so calling Inicializar again does not create new Guids for
			// the same scales.
			if(TreeSourceBalanzas != null) { //ya está cargado el árbol de balanzas
				return;
			}
			TreeSourceBalanzas = new TreeSourceBalanzas();
			// Each node's name is this localized label followed by a space and the node's number.
			string sTerminal = Strings.Get("sTerminal");
			// Kept so each client below can point to the server through GuidServidor.
			Guid guidBalanza = System.Guid.NewGuid();
			TreeSourceBalanzas.AddServer(new InfoBalanza() {
				GuidBalanza = guidBalanza,
				NumeroBalanza = 1,
				NombreTerminal = sTerminal + " 1"

			});

			Guid guidBalanzaCliente = System.Guid.NewGuid();
			TreeSourceBalanzas.AddClient(new InfoBalanza() {
				GuidBalanza = guidBalanzaCliente,
				NumeroBalanza = 2,
				GuidServidor = guidBalanza,
				NumeroServidor = 1,
				NombreTerminal = sTerminal + " 2"
			});
			// The variable is reused, but each client gets its own new Guid.
			guidBalanzaCliente = System.Guid.NewGuid();
			TreeSourceBalanzas.AddClient(new InfoBalanza() {
				GuidBalanza = guidBalanzaCliente,
				NumeroBalanza = 3,
				GuidServidor = guidBalanza,
				NumeroServidor = 1,
				NombreTerminal = sTerminal + " 3"
			});
			guidBalanzaCliente = System.Guid.NewGuid();
			TreeSourceBalanzas.AddClient(new InfoBalanza() {
				GuidBalanza = guidBalanzaCliente,
				NumeroBalanza = 4,
				GuidServidor = guidBalanza,
				NumeroServidor = 1,
				NombreTerminal = sTerminal + " 4"
			});
		}

		#endregion
	}
	
	/// <summary>
	/// Passes a presentation validation error to event handlers; the error can only be set through
	/// the constructor.
	/// </summary>
	public class ErrorValidacionPresentacionEventArgs : EventArgs {
		
		public ErrorValidacionPresentacionEventArgs(ModelEdicionPresentacion.ErrorValidacion errorValidacion) {
			ErrorValidacion = errorValidacion;
		}

		public ModelEdicionPresentacion.ErrorValidacion ErrorValidacion {
			get;
			private set;
		}
	}
	
}
