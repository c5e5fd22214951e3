/*
 * Drives one sale at the scale. The constructor builds the sub-models (scale, users, document,
 * lot, cash count, card entry and electronic payment) and subscribes to their events and to the
 * connection and active-document singletons. Initialize creates the Proceso that matches the sale
 * mode, and most user actions (article, units, price, barcode, subtotal, total) are forwarded to
 * it. The anchor fields remember change-tracking values, so the vendor and payment-method lists
 * are reloaded only when the data changed. Before subtotal or total, the vendor's document is
 * locked for this scale number on the server. Notifications and exceptions from Proceso, the scale
 * and the document are raised again with this model as sender.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using Strings = DRADEVO.Recursos.Strings;

namespace DRADEVO.Model
{
	public class ModelVenta : NotifyPropertyClass, IModelVenta
	{
		#region Atributos

		/// <summary>
		/// Set by Initialize and ChangeTipoVenta; the sale methods read IdTipoVenta from it.
		/// </summary>
		private TipoVenta tipoVenta;
		/// <summary>
		/// Null until Initialize runs, so every method that forwards to Proceso needs Initialize to
		/// have been called first.
		/// </summary>
		private IProcesoVenta procesoVenta;

		/// <summary>
		/// Resolved from the container on every access; nothing is cached.
		/// </summary>
		private IViewManager ViewManager
		{
			get
			{
				return Container.Instance.Get<IViewManager>();
			}
		}

		private Usuario currentVendedor;
		private Articulo currentArticulo;
		private FichaTrazabilidad currentFichaTrazabilidad;
		private bool isArticuloConTrazabilidad;
		private Tarifa tarifaDefecto;
		/// <summary>
		/// Anchor for the vendor list and system data. Zero means unknown and forces a reload on
		/// the next LoadVendedores.
		/// </summary>
		private long anclaLocal;
		/// <summary>
		/// Anchor for the active entry registrations, used only with attendance control. It is
		/// reset to zero on every connection change.
		/// </summary>
		private long anclaShared;
        private long anclaMediosPago;
		private bool isUsingControlPresencia;
		private string inicialesMonedaDefecto;
		/// <summary>
		/// Holds the price ranges of the current article only when it has more than one price. Null
		/// means a single price, so weight and unit changes do not recompute the price.
		/// </summary>
		private PrecioArticulo preciosCurrentArticulo;
		/// <summary>
		/// Placeholder article with id 0 and sale type 0, built once and reused on each generic
		/// selection.
		/// </summary>
		private Articulo articulosVarios;

		#endregion

		#region Constructores

		/// <summary>
		/// Every sub-model is created here, but Proceso is not. It is only created by Initialize.
		/// </summary>
		public ModelVenta()
		{
			InfoArticulo = new ModelInfoArticulo();

			ModelScale = new ModelScale();
			ModelScale.OnNotificacion += ModelScale_OnNotificacion;
			ModelScale.OnPesoChanged += ModelScale_OnPesoChanged;

			ModelUsuario = new ModelUsuario();
			ModelUsuario.SourceUsuario.SourceChanged += SourceUsuario_SourceChanged;

			var factoryConnection = Container.Instance.Get<ISharedConnectionFactory>().GetSharedConnectionString();

			ModelDocumento = new ModelDocumentoVenta();
			ModelDocumento.ModelCobro.OnNotificacion += Documento_OnNotificacion;
			ModelDocumento.OnNotificacion += Documento_OnNotificacion;
			// With no default currency the initials stay null, and selected articles get null
			// InicialesMoneda.
			if (ModelDocumento.ValoresDefecto.Moneda != null)
				this.inicialesMonedaDefecto = ModelDocumento.ValoresDefecto.Moneda.Iniciales;

			ModelLote = new ModelLoteOrden();
			ModelArqueo = new ModelArqueo();
			ModelArqueo.LoadCurrentArqueo();
			ModelEntradaNumeroTarjeta = new ModelEntradaNumeroTarjeta();
			ModelCobroElectronico = new ModelCobroElectronico();

			articulosVarios = new Articulo();
			articulosVarios.IdArticulo = 0;
			articulosVarios.Descripcion = Strings.Get("sArticulosVarios");
			articulosVarios.TipoVenta = 0;
			articulosVarios.TaraEnvasado = 0;

			ControlConexion.Instance.OnConnectionChanged += Instance_OnConnectionChanged;
			ControlDocumentosActivos.Instance.OnDocumentoActivoChanged += Instance_OnDocumentoActivoChanged;
			ControlDocumentosActivos.Instance.OnVendedoresChanged += Instance_OnVendedorRegistradoChanged;
			ControlDocumentosActivos.Instance.OnArticulosChanged += Instance_OnArticulosChanged;
		}

		/// <summary>
		/// Resets the scale display and any numeric tare, then replaces the current process with
		/// one built for the mode. Sale and mixed modes share the scale process. Packing gets the
		/// lot model. Supermarket, packing and self-service processes get no document model.
		/// </summary>
		public void Initialize(TipoVenta tipoVenta)
		{
			this.tipoVenta = tipoVenta;

			ModelScale.Scale.ClearDisplay();
			if (ModelScale.HayTaraNumerica || ModelScale.HayTaraNumericaArticulo)
				ModelScale.RemoveNumericTare();

			// Handlers are detached before Free so the discarded process can no longer reach this
			// model's events.
			if (Proceso != null)
			{
				//Da error el charlar con la báscula, cuando ya no se usa
				Proceso.OnEstadoVentaChanged -= procesoVenta_OnEstadoVentaChanged;
				Proceso.OnNotificacion -= procesoVenta_OnNotificacion;
				Proceso.OnException -= Proceso_OnException;
				Proceso.Free();
			}

			switch (tipoVenta.IdTipoVenta)
			{
				case Entities.TipoVenta.MODO_VENTA:
				case Entities.TipoVenta.MODO_MIXTO:
					Proceso = new ProcesoVentaBalanza(ModelScale, this.tipoVenta, ModelDocumento, ModelArqueo);
					break;
				case Entities.TipoVenta.MODO_SUPER:
					Proceso = new ProcesoSuper(ModelScale, this.tipoVenta, ModelArqueo);
					break;
				case Entities.TipoVenta.MODO_TPV:
					Proceso = new ProcesoVentaTPV(ModelScale, this.tipoVenta, ModelDocumento, ModelArqueo);
					break;
				case Entities.TipoVenta.MODO_ENVASADO:
					Proceso = new ProcesoEnvasado(ModelScale, ModelLote, this.tipoVenta, ModelArqueo);
					break;
				case Entities.TipoVenta.MODO_AUTOSERVICIO:
					Proceso = new ProcesoAutoServicio(ModelScale, this.tipoVenta, ModelArqueo);
					break;
			}

			// The scale number is copied once here; later changes to NumeroBalanza are not passed
			// to this Proceso.
			Proceso.NumeroBalanza = NumeroBalanza;
			Proceso.OnEstadoVentaChanged += procesoVenta_OnEstadoVentaChanged;
			Proceso.OnNotificacion += procesoVenta_OnNotificacion;
			Proceso.OnException += Proceso_OnException;
		}

		/// <summary>
		/// Zero anchors make the next LoadVendedores and LoadMediosPago treat their data as
		/// changed.
		/// </summary>
		public void ResetAnclas()
		{
			anclaLocal = 0;
			anclaShared = 0;
            anclaMediosPago = 0;
		}

		public void LoadTarifaDefecto()
		{
			var dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
			tarifaDefecto = dataServiceSistema.GetTarifaDefectoMostrador();
		}

		public void LoadVendedores()
		{
			LoadVendedores(false);
		}

		/// <summary>
		/// With cargarSiempre, the anchor checks are skipped and the anchors are left unchanged.
		/// Otherwise each dirty or zero anchor is renewed and triggers a reload. Example: on the
		/// first call anclaLocal is 0, so a new anchor is taken and the users are loaded.
		/// RefreshUsuariosConVentas runs on every call, whether or not the list was reloaded.
		/// </summary>
		public void LoadVendedores(bool cargarSiempre)
		{
			try
			{
				bool isOnline = ControlConexion.Instance.IsOnLine;
				var dataServiceUsuario = Container.Instance.Get<IDataServiceUsuario>();
				var dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
				var dataServiceReistro = Container.Instance.Get<IDataServiceRegistroEntrada>();

				var sistema = dataServiceSistema.GetSistema();
				isUsingControlPresencia = (sistema != null && sistema.UsarControlPresencia);

				bool reloadUsers = false;
				if (! cargarSiempre)
				{
					if (isUsingControlPresencia)
					{
						// Shared registrations are only checked when the system uses attendance
						// control.
						if (anclaShared == 0 || dataServiceReistro.IsRegistroEntradaActivosDirty(anclaShared, isOnline))
						{
							anclaShared = dataServiceReistro.GetNewAnchor(isOnline);
							reloadUsers = true;
						}
					}

					if (anclaLocal == 0 || dataServiceUsuario.IsListaVendedoresDirty(anclaLocal)
						|| dataServiceSistema.IsSistemaDirty(anclaLocal))
					{
						anclaLocal = dataServiceUsuario.GetNewAnchor();
						reloadUsers = true;
					}
				}

				if (cargarSiempre || reloadUsers)
				{
					ModelUsuario.SourceUsuario.LoadUsuarios();
				}

				ModelUsuario.SourceUsuario.RefreshUsuariosConVentas(ControlConexion.Instance.IsOnLine);
			}
			catch (Exception ex)
			{
				// Connection errors are dropped without notice; any other error reaches
				// OnException.
				if (!SqlExceptionHelper.IsConnectionException(ex))
				{
					SendException(ex, ex.Message);
				}
			}
		}

        /// <summary>
        /// Does not load anything itself. When the list changed or no anchor exists, it marks the
        /// available payment methods as not loaded and stores a new anchor.
        /// </summary>
        public void LoadMediosPago()
        {
            var dataServiceMP = Container.Instance.Get<IDataServiceMedioPago>();
            if (this.anclaMediosPago == 0 || dataServiceMP.IsListaMediosPagoDirty(anclaMediosPago))
            {
                this.ModelDocumento.ModelCobro.MediosPagoDisponibles.AreLoaded = false;
                anclaMediosPago = dataServiceMP.GetNewAnchor();
            }
        }

		public void LoadValoresDefectoDocumento()
		{
			ModelDocumento.ValoresDefecto.LoadValoresDefecto();
		}

		/// <summary>
		/// Only the mode value changes. The process class chosen by Initialize is kept.
		/// </summary>
		public void ChangeTipoVenta(TipoVenta tipoVenta)
		{
			this.tipoVenta = tipoVenta;
			Proceso.TipoVenta = tipoVenta;
		}

		void SourceUsuario_SourceChanged(object sender, SourceChangedEventArgs e)
		{
			ModelUsuario.SourceUsuario.RefreshUsuariosConVentas(ControlConexion.Instance.IsOnLine);
		}

		#endregion

		#region Propiedades

		public IProcesoVenta Proceso
		{
			get
			{
				return procesoVenta;
			}
			set
			{
				procesoVenta = value;
				SendPropertyChanged("Proceso");
			}
		}

		public TipoVenta TipoVenta
		{
			get { return tipoVenta; }
		}

		public Usuario CurrentVendedor
		{
			get { return currentVendedor; }
			set
			{
				currentVendedor = value;
				SendPropertyChanged("CurrentVendedor");
			}
		}

		public Articulo CurrentArticulo
		{
			get { return currentArticulo; }
			set
			{
				currentArticulo = value;
				SendPropertyChanged("CurrentArticulo");
			}
		}

		public TipoFichaTrazabilidad TipoFichaTrazabilidad { get; set; }

		public bool IsArticuloConTrazabilidad
		{
			get { return isArticuloConTrazabilidad; }
			set
			{
				isArticuloConTrazabilidad = value;
				SendPropertyChanged("IsArticuloConTrazabilidad");
			}
		}

		public FichaTrazabilidad CurrentFichaTrazabilidad
		{
			get
			{
				return currentFichaTrazabilidad;
			}
			set
			{
				currentFichaTrazabilidad = value;
				SendPropertyChanged("CurrentFichaTrazabilidad");
			}
		}

		public IModelScale ModelScale { get; private set; }

		public IModelUsuario ModelUsuario { get; private set; }

		public IModelInfoArticulo InfoArticulo { get; set; }

		public IModelDocumentoVenta ModelDocumento { get; set; }

		public IModelLoteOrden ModelLote { get; set; }

		public IModelArqueo ModelArqueo { get; set; }

		public IModelEntradaNumeroTarjeta ModelEntradaNumeroTarjeta { get; set; }

		public IModelCobroElectronico ModelCobroElectronico { get; set; }

		public int NumeroBalanza { get; set; }

		/// <summary>
		/// True when the payment method of the current document payment line names an electronic
		/// payment device.
		/// </summary>
		public bool IsMedioPagoCobroElectronico
		{
			get
			{
				if (!(String.IsNullOrEmpty((((VirtualSource)ModelDocumento.ModelCobro.MediosPagoDocumento).Current as MedioPagoDocumento).MedioPago.DispositivoCobroElectronico)))
				{
					return true;
				}
				return false;
			}
		}
		#endregion

		#region Eventos

		/// <summary>
		/// Clearing anclaShared forces the shared registrations to be rechecked. Going online tests
		/// the shared connection. Going offline in TPV mode sends the process back to vendor
		/// selection. The vendor list is then refreshed in both cases.
		/// </summary>
		private void Instance_OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
		{
			anclaShared = 0;
			if (e.NewValue)
			{
				var dataService = Container.Instance.Get<IDataServiceDocumento>();
				dataService.TestSharedConnection();
			}
			else
				if (tipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_TPV)
					Proceso.Estado = EstadoVenta.SeleccionVendedor;
			
			LoadVendedores();
		}

		/// <summary>
		/// CurrentVendedor is set before any check, so it holds the vendor even when the vendor
		/// turns out to be deleted.
		/// </summary>
		public void VendedorSeleccionado(Usuario vendedor)
		{
			CurrentVendedor = vendedor;

			bool vendedorEncontradoBBDD = true;
			//el hashtable de vendedores no se actualiza si se ha borrado el usuario por lo que esta comprobación es necesaria
			try
			{
				ModelUsuario.SourceUsuario.RefreshUsuariosConVentas(ControlConexion.Instance.IsOnLine);
				//Cobertura del borrado en modo offline
				if (ControlConexion.Instance.IsOnLine)
				{
					var dataService = Container.Instance.Get<IDataServiceDocumento>();
					vendedorEncontradoBBDD = dataService.ExisteUsuario(vendedor.IdUsuario, ControlConexion.Instance.IsOnLine);
				}
							
				if (isUsingControlPresencia)
				{
					var dataService = Container.Instance.Get<IDataServiceRegistroEntrada>();
					CurrentVendedor.RegistroEntradaActivo = dataService.GetRegistroEntradaActivo(CurrentVendedor.IdUsuario, ControlConexion.Instance.IsOnLine);
				}
			}
			catch (Exception ex)
			{
				// A connection failure while online switches to offline and runs the method once
				// more. On that second pass IsOnLine is false, so the retry cannot recurse again
				// and any further error goes to SendException.
				if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
				{
					ControlConexion.Instance.IsOnLine = false;
					VendedorSeleccionado(vendedor);
					return;
				}

				SendException(ex, ex.Message);
				return;
			}
			// A vendor missing from the database is not passed to Proceso. The user is told, and
			// the vendor list is reloaded instead.
			if (vendedorEncontradoBBDD)
				procesoVenta.VendedorSeleccionado(vendedor);
			else
			{
				//hay que avisar al usuario y refrescar la lista de usuarios y sus documentos
				SendNotificacion(TipoNotificacionVenta.UsuarioBorrado, "");
				LoadVendedores();
			}
		}

		/// <summary>
		/// Unknown ids are ignored. The article gets the default currency initials and the generic
		/// description when its own is empty.
		/// </summary>
		public void ArticuloSeleccionado(int idArticulo)
		{
			Articulo articuloSeleccionado = InfoArticulo.GetArticulo(idArticulo);
			if (articuloSeleccionado != null)
			{
				if (String.IsNullOrEmpty(articuloSeleccionado.Descripcion))
				{
					articuloSeleccionado.Descripcion = Strings.Get("sArticulosVarios");
				}

				CurrentArticulo = articuloSeleccionado;
				CurrentArticulo.InicialesMoneda = inicialesMonedaDefecto;

				// Needs LoadTarifaDefecto to have run, because the default tariff id is read here.
				PrecioArticulo precios = InfoArticulo.GetPrecioArticulo(idArticulo, tarifaDefecto.IdTarifa);
				// One price means a fixed price. Two or more are kept as ranges for the weight and
				// unit handlers.
				if (precios.Precios.Count > 1)
				{
					preciosCurrentArticulo = precios;
				}
				else
				{
					preciosCurrentArticulo = null;
				}

				var dataService = Container.Instance.Get<IDataServiceTrazabilidad>();
				TipoFichaTrazabilidad = dataService.GetTipoFichabyArticulo(articuloSeleccionado.IdArticulo);
				IsArticuloConTrazabilidad = TipoFichaTrazabilidad != null;
				// Any previously chosen traceability sheet is cleared, which also tells Proceso,
				// before the new article is passed on.
				FichaTrazabilidadSeleccionada(null);

				procesoVenta.ArticuloSeleccionado(articuloSeleccionado, precios, IsArticuloConTrazabilidad);
			}
		}

		public void ArticulosVariosSeleccionado()
		{
			CurrentArticulo = articulosVarios;
			CurrentArticulo.InicialesMoneda = inicialesMonedaDefecto;
			TipoFichaTrazabilidad = null;
			IsArticuloConTrazabilidad = false;
			Proceso.ArticulosVariosSeleccionado(articulosVarios);
		}

		public void PrecioSeleccionado(int precio)
		{
			Proceso.PrecioSeleccionado(precio);
		}

		/// <summary>
		/// With price ranges, the price for the given units is sent before the units themselves.
		/// </summary>
		public void UnidadesSeleccionadas(int unidades)
		{
			if (CurrentArticulo != null && ModelScale.Scale.CurrentItem != null && preciosCurrentArticulo != null)
			{
				decimal precio = preciosCurrentArticulo.GetPrecio(unidades);
				// Converts the decimal price into the scale's integer units. Example: 2.555 with 2
				// decimals gives 255.5, which truncates to 255.
				int precioEntero = (int)(precio * (int)Math.Pow(10, ModelScale.DecimalesBalanza));
				Proceso.PrecioPorRangoChanged(precioEntero);
			}

			procesoVenta.UnidadesSeleccionadas(unidades);
		}

		public void ClearSeleccionado()
		{
			procesoVenta.ClearSeleccionado();
		}

		public void KSeleccionada()
		{
			procesoVenta.KSeleccionada();
		}

		public void SignoCambiado()
		{
			ModelScale.ChangeSign();
		}

		public void ArticuloFijado()
		{
			procesoVenta.ArticuloFijado();
		}

		/// <summary>
		/// Fails with no vendor or when the lock cannot be taken. A local document is always loaded
		/// offline; otherwise the current connection state decides.
		/// </summary>
		public bool SubTotalSeleccionado()
		{
			if (currentVendedor != null)
			{
				if (BloquearCurrentVenta(currentVendedor.HasDocumentLocal))
				{
					Proceso.SubTotalSeleccionado();
					if (currentVendedor.HasDocumentLocal)
					{
						ModelDocumento.LoadDocumentoActivo(currentVendedor, false);
					}
					else
					{
						ModelDocumento.LoadDocumentoActivo(currentVendedor, ControlConexion.Instance.IsOnLine);
					}
					return true;
				}

				return false;
			}
			else
			{
				return false;
			}
		}

		public bool TotalSeleccionado(bool isEjecutadoDesdeSubTotal)
		{
			if (currentVendedor != null)
			{
				// A subtotal document that was loaded online on a network client cannot be closed
				// once the connection is lost.
				if (isEjecutadoDesdeSubTotal &&
					ControlConexion.Instance.IsClienteRed &&
					ModelDocumento.Documento.IsLoadedOnLine &&
					!ControlConexion.Instance.IsOnLine)
				{
					SendNotificacion(TipoNotificacionVenta.AccionNoPermitidaSinConexion);
					return false;
				}

				// When coming from the subtotal, the lock was already taken there, so it is only
				// taken here for a direct total.
				if (!isEjecutadoDesdeSubTotal && !BloquearCurrentVenta(currentVendedor.HasDocumentLocal))
				{
					return false;
				}

                // The cash drawer opens before the empty-document check, so it can open even when
                // the total is then refused.
                if (TipoVenta.AbrirCajon)
                {
                    ModelScale.Scale.OpenCashDrawer();
                }

				// Only sale and mixed modes reload the active document on a direct total.
				if (!isEjecutadoDesdeSubTotal)
				{
					if (tipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_VENTA || tipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_MIXTO)
					{
						if (currentVendedor.HasDocumentLocal)
						{
							ModelDocumento.LoadDocumentoActivo(currentVendedor, false);
						}
						else
						{
							try
							{
								ModelDocumento.LoadDocumentoActivo(currentVendedor, ControlConexion.Instance.IsOnLine);
							}
							catch (Exception ex)
							{
								// A connection failure switches to offline and continues with the
								// document already held. Any other error aborts the total.
								if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
								{
									ControlConexion.Instance.IsOnLine = false;
								}
								else
								{
									SendException(ex, "");
									return false;
								}
							}
						}
					}
				}

				// An empty or missing document releases the lock and refuses the total.
				if (ModelDocumento.Documento == null || ModelDocumento.Documento.IsEmpty)
				{
					SendNotificacion(TipoNotificacionVenta.DocumentIsEmpty);
					DesbloquearCurrentVenta();
					return false;
				}

				Proceso.TotalSeleccionado();
				//Si hemos insertado un vendedor, ahora está disponible 
				ModelUsuario.SourceUsuario.RefreshUsuariosConVentas(ControlConexion.Instance.IsOnLine);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns whether the sale may continue. No lock is needed for a local document or when
		/// there is no connection.
		/// </summary>
		private bool BloquearCurrentVenta(bool isDocumentoLocal)
		{
			if (isDocumentoLocal || ControlConexion.Instance.IsSinConexion || !ControlConexion.Instance.IsOnLine)
				return true;

			var dataService = Container.Instance.Get<IDataServiceDocumento>();
			try
			{
				BloqueoBalanza bloqueo = dataService.GetBloqueoDocumento(currentVendedor.IdUsuario);

				// A lock held by another scale blocks the sale, and the message shows that scale's
				// number.
				if (bloqueo.IsBloqueado && bloqueo.NumeroBalanza != NumeroBalanza)
				{
					SendNotificacion(TipoNotificacionVenta.DocumentoBloqueado,
					String.Format(Strings.Get("sDocumentoBloqueado"), bloqueo.NumeroBalanza));
					return false;
				}

				// A lock already held by this scale is accepted without locking again.
				if (!bloqueo.IsBloqueado)
					dataService.BloquearDocumentoActivo(currentVendedor.IdUsuario, NumeroBalanza, true);
				return true;
			}
			catch (Exception ex)
			{
				// Any failure denies the lock; connection failures also switch to offline.
				if (SqlExceptionHelper.IsConnectionException(ex) && ControlConexion.Instance.IsOnLine)
				{
					ControlConexion.Instance.IsOnLine = false;
				}
				return false;
			}
		}

		/// <summary>
		/// Releases the lock by storing scale 0 and false for the current vendor. Does nothing
		/// while offline, and connection errors switch to offline.
		/// </summary>
		public void DesbloquearCurrentVenta()
		{
			if (ControlConexion.Instance.IsSinConexion || !ControlConexion.Instance.IsOnLine)
				return;

			var dataService = Container.Instance.Get<IDataServiceDocumento>();
			try
			{
				dataService.BloquearDocumentoActivo(CurrentVendedor.IdUsuario, 0, false);
			}
			catch (Exception ex)
			{
				if (SqlExceptionHelper.IsConnectionException(ex) && ControlConexion.Instance.IsOnLine)
				{
					ControlConexion.Instance.IsOnLine = false;
				}
			}
		}

		/// <summary>
		/// Proceso is told even when the sheet is null, which is how a selection is cleared.
		/// </summary>
		public void FichaTrazabilidadSeleccionada(FichaTrazabilidad ficha)
		{
			CurrentFichaTrazabilidad = ficha;
			Proceso.FichaTrazabilidadSeleccionada(ficha);
		}

		/// <summary>
		/// A code the decoder does not recognise and a recognised code whose article is missing (id
		/// -1) send different notifications.
		/// </summary>
		public void CodigoBarrasCapturado(string text)
		{
			var codigoBarrasDecoder = new ModelCodigoBarrasDecoder();
			var result = codigoBarrasDecoder.Decode(text);
			if (!result.IsFound)
			{
				SendNotificacion(TipoNotificacionVenta.CodigoBarrasNoEncontrado, text);
				return;
			}

			if (result.IdArticulo == -1)
			{
				SendNotificacion(TipoNotificacionVenta.ArticuloNoEncontrado, text);
				return;
			}

			switch (result.TipoContenido)
			{
				case TipoContenidoCodBarras.SoloArticulo:
					ArticuloSeleccionado(result.IdArticulo);
					break;

				case TipoContenidoCodBarras.MultiplesCampos:
					// The price from the label is used in sale, mixed and supermarket modes. TPV
					// hands the whole result to Proceso, and other modes ignore multi-field codes.
					if (TipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_VENTA || tipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_MIXTO || tipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_SUPER)
					{
						// An article carried in the result takes precedence over the decoded id.
						int idArticulo = result.Articulo != null ? result.Articulo.IdArticulo : result.IdArticulo;

						// A missing article only shows a warning. Read errors are ignored so the
						// rest of the label is still applied.
						try
						{
							var dataService = Container.Instance.Get<IDataServiceArticulo>();
							if (!dataService.ExisteIdArticulo(idArticulo))
							{
								ViewManager.ShowMessagePopup(Strings.Get("sArticuloNoEncontrado"), MessagePopupType.Warning);
							}
						}
						catch
						{
							// En caso de error de lectura, que lea lo más posible de la etiqueta.
						}

						ArticuloSeleccionado(idArticulo);
						// An amount is sold as one unit at that price; otherwise any decoded unit
						// count is used.
						if (result.Importe > 0)
						{
							Proceso.UnidadesSeleccionadas(1);
							// Example: an amount of 3.40 with 2 scale decimals gives 340.
							int precio = (int)(result.Importe * (int)Math.Pow(10, ModelScale.DecimalesBalanza));
							Proceso.PrecioSeleccionado(precio);
						}
						else if (result.Unidades > 0)
						{
							Proceso.UnidadesSeleccionadas(result.Unidades);
						}
					}
					else if (TipoVenta.IdTipoVenta == Entities.TipoVenta.MODO_TPV)
					{
						// The default tariff must be loaded for TPV barcodes.
						Proceso.CodigoBarrasCapturado(result, tarifaDefecto.IdTarifa);
					}
					break;
			}
		}

		/// <summary>
		/// With no article, or an item id of -1, the ranges are dropped and only a new article
		/// selection restores them.
		/// </summary>
		private void ModelScale_OnPesoChanged(object sender, EventArgs e)
		{
			if (CurrentArticulo == null || ModelScale.Scale.CurrentItem == null || ModelScale.Scale.CurrentItem.IdItem == -1 )
			{
				preciosCurrentArticulo = null;
				return;
			}

			// The range price is looked up by the current weight and scaled like the unit price.
			if (preciosCurrentArticulo != null)
			{
				decimal precio = preciosCurrentArticulo.GetPrecio(ModelScale.CurrentWeight);
				int precioEntero = (int)(precio * (int)Math.Pow(10, ModelScale.DecimalesBalanza));
				Proceso.PrecioPorRangoChanged(precioEntero);
			}
		}

		void Instance_OnDocumentoActivoChanged(object sender, EventArgs e)
		{
			ModelUsuario.SourceUsuario.RefreshUsuariosConVentas(ControlConexion.Instance.IsOnLine);
		}

		void Instance_OnVendedorRegistradoChanged(object sender, EventArgs e)
		{
			// A change in registered vendors forces a full reload that ignores the anchors.
			LoadVendedores(true);
		}

		public void NumeroCopiasEnvasadoSeleccionado(int numeroCopias)
		{
			Proceso.NumeroCopiasEnvasadoSeleccionado(numeroCopias);
		}

		/// <summary>
		/// Opens the drawer on request and reports the scale's error message when it fails.
		/// </summary>
		public void AbrirCajon()
		{
			EPELSA.ResultFunction resultado = ModelScale.Scale.OpenCashDrawer();
			if (!resultado.Ok)
			{
				SendNotificacion(TipoNotificacionVenta.ErrorAperturaCajon, resultado.ErrorMessage);
			}
		}

		private void Instance_OnArticulosChanged(object sender, EventArgs e)
		{
			SendNotificacion(TipoNotificacionVenta.RefrescarFamilias);
		}

		#endregion

		#region Eventos Externos

		public event EstadoVentaChangedEventHandler OnEstadoVentaChanged;

		/// <summary>
		/// Proceso events are raised again with this model as sender; with no subscriber they are
		/// dropped.
		/// </summary>
		void procesoVenta_OnEstadoVentaChanged(object sender, EstadoVentaChangedEventArgs e)
		{
			if (OnEstadoVentaChanged != null)
			{
				OnEstadoVentaChanged(this, e);
			}
		}

		public event NotificacionVentaEventHandler OnNotificacion;

		private void procesoVenta_OnNotificacion(object sender, NotificacionVentaEventArgs e)
		{
			if (OnNotificacion != null)
			{
				OnNotificacion(this, e);
			}
		}

		/// <summary>
		/// Scale notifications are turned into scale-error notifications.
		/// </summary>
		void ModelScale_OnNotificacion(object sender, NotificacionVentaEventArgs e)
		{
			SendNotificacion(e.TipoErrorBalanza);
		}

		void Documento_OnNotificacion(object sender, NotificacionVentaEventArgs e)
		{
			if (OnNotificacion != null)
			{
				OnNotificacion(this, e);
			}
		}

		void SendNotificacion(TipoNotificacionVenta tipo)
		{
			if (OnNotificacion != null)
			{
				OnNotificacion(this, new NotificacionVentaEventArgs(tipo));
			}
		}

		void SendNotificacion(TipoNotificacionVenta tipo, string message)
		{
			if (OnNotificacion != null)
			{
				OnNotificacion(this, new NotificacionVentaEventArgs(tipo, message));
			}
		}

		void SendNotificacion(EPELSA.TypeScaleError scaleError)
		{
			if (OnNotificacion != null)
			{
				OnNotificacion(this, new NotificacionVentaEventArgs(scaleError));
			}
		}

		void SendNotificacionDataException(DataServiceException exception)
		{
			if (OnNotificacion != null)
			{
				OnNotificacion(this, new NotificacionVentaEventArgs(exception));
			}
		}

		public event EventHandler<ExceptionEventArgs> OnException;

		void Proceso_OnException(object sender, ExceptionEventArgs e)
		{
			SendException(e.Exception, e.Titulo);
		}

		/// <summary>
		/// With no subscriber, the exception is discarded.
		/// </summary>
		public void SendException(Exception exception, string titulo)
		{
			if (OnException != null)
			{
				OnException(this, new ExceptionEventArgs(exception, titulo));
			}
		}

		#endregion
	}
}
