using System;
using System.Collections.Generic;
using DRADEVO.Base;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
	/// <summary>
	/// Clock-in and clock-out panel: keeps each user's open clock-in, their image, and a per-user
	/// cache of their latest records.
	/// </summary>
	public class ModelControlPresencia : IModelControlPresencia
	{
		#region Propiedades privadas
		/// <summary>
		/// Upper limit on how many records are fetched per user.
		/// </summary>
		private const int MAX_REGISTROS_ENTRADA = 100;
		private Dictionary<int, RegistroEntradaActivo> registroEntradaActivos;
		private Dictionary<int, UsuarioImagen> usuariosImagen;
		private Dictionary<int, IList<RegistroEntrada>> cacheRegistrosEntrada;
		/// <summary>
		/// Remembers the selected user across a new search so the selection can be restored when
		/// the results arrive.
		/// </summary>
		private int idUsuarioAntesAplicarNuevoFiltro = 0;

		public IViewManager ViewManager
		{
			get { return Container.Instance.Get<IViewManager>(); }
		}

		private BusquedaUsuario BusquedaUsuario { get; set; }
		#endregion

		#region Propiedades públicas

		#region Source Registros Entrada
		public GenericVirtualSource<RegistroEntrada> SourceRegistrosEntrada { get; private set; }
		#endregion


		#region Source Usuarios
		public GenericVirtualSource<Usuario> SourceUsuarios { get; private set; }
		#endregion
		#endregion

		#region Constructor
		public ModelControlPresencia()
		{
			this.registroEntradaActivos = new Dictionary<int, RegistroEntradaActivo>();
			this.cacheRegistrosEntrada = new Dictionary<int, IList<RegistroEntrada>>();
			this.usuariosImagen = new Dictionary<int, UsuarioImagen>();

			this.SourceRegistrosEntrada = new GenericVirtualSource<RegistroEntrada>();
			this.SourceUsuarios = new GenericVirtualSource<Usuario>();
		}
		#endregion


		#region Métodos Públicos
		/// <summary>
		/// Ejecutar al iniciar el módulo.
		/// </summary>
		public void Inicializar()
		{
			try
			{
				IDataServiceRegistroEntrada serviceRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
				List<RegistroEntradaActivo> registros = serviceRegistroEntrada.GetRegistroEntradaActivos(ControlConexion.Instance.IsOnLine);

				foreach (RegistroEntradaActivo re in registros)
				{
					// Dictionary.Add throws on a duplicate user id, so two open records for one
					// user abort the rest of start-up into the error message.
					this.registroEntradaActivos.Add(re.IdUsuario, re);
				}

				IDataServiceUsuario serviceUsuario = Container.Instance.Get<IDataServiceUsuario>();
				IList<UsuarioImagen> usuariosImagen = serviceUsuario.GetUsuariosImagen();

				foreach (UsuarioImagen ui in usuariosImagen)
				{
					this.usuariosImagen.Add(ui.IdUsuario, ui);
				}

				BusquedaUsuario = new BusquedaUsuario();
				BusquedaUsuario.OnBusquedaFinalizada += new EventHandler<BusquedaEntidadFinalizadaEventArgs>(BusquedaUsuario_OnBusquedaFinalizada);
				// An empty filter loads the full user list; the result arrives through
				// BusquedaUsuario_OnBusquedaFinalizada.
				BusquedaUsuario.Buscar("");
			}
			catch (Exception e)
			{
				ViewManager.ShowMessageBox(MessageType.Error, e.Message);
			}
		}

		/// <summary>
		/// Ejecutar para filtrar la lista de usuarios.
		/// </summary>
		public void Filtrar(string filtro)
		{
			Usuario current = this.SourceUsuarios.Current as Usuario;
			// 0 means no user was selected.
			this.idUsuarioAntesAplicarNuevoFiltro = current != null ? current.IdUsuario : 0;
			BusquedaUsuario.Buscar(filtro);
		}

		/// <summary>
		/// Cargar los registros de entrada del usuario seleccionado.
		/// También fijará el usuario activo a 'registroEntrada'.
		/// </summary>
		/// <param name="idUsuario">Id del usuario.</param>
		public void LoadRegistrosEntrada(int idUsuario)
		{
			// Records are loaded only once per user; later calls serve the cached list, so changes
			// made elsewhere are not seen until the model is recreated.
			if (!this.cacheRegistrosEntrada.ContainsKey(idUsuario))
			{
				IDataServiceRegistroEntrada serviceRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
				IList<RegistroEntrada> regEntradaList = serviceRegistroEntrada.GetRegistrosEntrada(idUsuario, MAX_REGISTROS_ENTRADA, ControlConexion.Instance.IsOnLine);

				foreach (RegistroEntrada re in regEntradaList)
				{
					// Records of a user with no open clock-in keep whatever IsRegistroActivo they
					// were loaded with.
					if (this.registroEntradaActivos.ContainsKey(re.IdUsuario))
					{
						RegistroEntradaActivo activo = this.registroEntradaActivos[re.IdUsuario];
						if (activo != null && activo.IdRegistroEntrada == re.IdRegistroEntrada)
						{
							re.IsRegistroActivo = true;
						}
						else
						{
							re.IsRegistroActivo = false;
						}
					}
				}

				this.cacheRegistrosEntrada.Add(idUsuario, regEntradaList);
			}
			// A copy is handed to the source so it never shares the cached list instance.
			var l = new List<RegistroEntrada>(this.cacheRegistrosEntrada[idUsuario]);
			this.SourceRegistrosEntrada.SetValues(l);
		}

		/// <summary>
		/// Se ejecutará al realizar el registro de salida del registro indicado.
		/// También eliminará del registro de entradas activadas.
		/// </summary>
		/// <param name="registroEntrada">RegistroEntrada.</param>
		/// <param name="fechaSalida">Fecha de la salida.</param>
		public void RegistrarSalida(RegistroEntrada registroEntrada, DateTime fechaSalida)
		{
			try
			{
				// A null record or an unset exit time is ignored without any message.
				if (registroEntrada == null || fechaSalida == DateTime.MinValue)
				{
					return;
				}

				// An exit earlier than the entry is rejected; an exit equal to the entry is
				// accepted.
				if (registroEntrada.FechaEntrada.CompareTo(fechaSalida) > 0)
				{
					this.ViewManager.ShowMessagePopup(Strings.Get("sHoraSalidaDebeSerMasGrandeHoraEntrada"), 3);
					return;
				}

				registroEntrada.RegistrarSalida(fechaSalida);
				IDataServiceRegistroEntrada serviceRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
				serviceRegistroEntrada.UpdateRegistroEntrada(registroEntrada, ControlConexion.Instance.IsOnLine);
				// State is cleared only after the update succeeds; if it throws, the record keeps
				// its pending changes.
				registroEntrada.ClearState();

				// The open clock-in is dropped only when it is this same record, so closing an
				// older record leaves the current one open.
				RemoveRegistroEntradaActivo(registroEntrada.IdUsuario, registroEntrada.IdRegistroEntrada);
			}
			catch (Exception e)
			{
				this.ViewManager.ShowMessageBox(MessageType.Error, e.Message);
			}
		}
		#endregion


		#region Métodos Privados
		private void BusquedaUsuario_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
		{
			// Publishes the list first, then fills in open clock-ins and images on the same user
			// objects.
			List<Usuario> usuarios = e.Result.OfType<Usuario>().ToList();
			this.SourceUsuarios.SetValues(usuarios);

			bool usuarioPlenamenteEncontrado = false;

			foreach (Usuario usuario in usuarios)
			{
				if (this.registroEntradaActivos.ContainsKey(usuario.IdUsuario))
				{
					usuario.RegistroEntradaActivo = this.registroEntradaActivos[usuario.IdUsuario];
				}

				if (this.usuariosImagen.ContainsKey(usuario.IdUsuario))
				{
					usuario.UsuarioImagen = this.usuariosImagen[usuario.IdUsuario];
				}
				else
				{
					// Users without a stored image get an empty one, so bindings never see null.
					usuario.UsuarioImagen = new UsuarioImagen();
				}

				if (this.idUsuarioAntesAplicarNuevoFiltro == usuario.IdUsuario)
				{
					this.SourceUsuarios.Current = usuario;
					LoadRegistrosEntrada(usuario.IdUsuario);
					usuarioPlenamenteEncontrado = true;
				}
			}

			// With no previous selection found, a single result is auto-selected; otherwise the
			// record list is cleared.
			if (usuarioPlenamenteEncontrado == false)
			{
				if (usuarios.Count == 1)
				{
					this.SourceUsuarios.Current = usuarios[0];
					LoadRegistrosEntrada(usuarios[0].IdUsuario);
				}
				else
				{
					List<RegistroEntrada> l = new List<RegistroEntrada>();
					this.SourceRegistrosEntrada.SetValues(l);
				}
			}			
		}	
		
		private void RemoveRegistroEntradaActivo(int idUsuario, Guid idRegistroEntrada)
		{
			if (!this.registroEntradaActivos.ContainsKey(idUsuario))
			{
				return;
			}

			RegistroEntradaActivo activo = this.registroEntradaActivos[idUsuario];
            if (activo != null && activo.IdRegistroEntrada == idRegistroEntrada)
			{
				this.registroEntradaActivos.Remove(idUsuario);

				// Actualizar vista usuarios
				for (int i = 0; i < this.SourceUsuarios.NumeroTotalRegistros; i++)
				{
					Usuario usuario = this.SourceUsuarios.GetElementAt(i);
					if (usuario.IdUsuario == idUsuario)
					{
						usuario.RegistroEntradaActivo = null;
						break;
					}
				}
			}
		}
		#endregion
	}
}
