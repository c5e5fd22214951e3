/*
 * Prints the tickets and invoices of a date range on the ticket printer, either as one summary
 * list or one ticket per document. Initialize must run first. It loads default template ids,
 * currencies and users, then hooks the printer's print-end event. In per-document mode, each
 * print-end event triggers the next document until the pending queue empties.
 * FinalizarImpresionTiquets ends every run by clearing the queue, resetting IsPrintingTiquets and
 * raising OnImpresionTiquetsFinalizada. Dispose unhooks the printer events.
 */
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using DRADEVO.Model.Estadistica;
using DRADEVO.Model.Informes;
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;

namespace DRADEVO.Model
{
	public class ModelListadoTiquets : NotifyPropertyClass, IModelListadoTiquets
	{
		private DateTime fechaInicio;

		private DateTime fechaFin;

		private bool isImpresionSimpleSeleccionada;

		private IList<Documento> cabeceraDocumentos;

		/// <summary>
		/// Queue of document ids still to print in per-document mode. Ids are taken from the end of
		/// the list.
		/// </summary>
		private List<int> idsDocumentosPendientesImpresion;

		private Impresora impresora;

		private int idPlantillaTiquetDefecto;

		private int idPlantillaEtiquetaDefecto;

		private Dictionary<int, Moneda> monedas;

		private Dictionary<int, Usuario> usuarios;

		/// <summary>
		/// Cache of ticket templates by id. It also holds null for ids whose load failed or
		/// returned nothing, so those ids are not requested again.
		/// </summary>
		private Dictionary<int, PlantillaTiquet> plantillasTiquet = new Dictionary<int, PlantillaTiquet>();

		private bool isPrintingTiquets;

		/// <summary>
		/// Both date setters also notify LabelPeriodo, because that label is computed from the two
		/// dates.
		/// </summary>
		public DateTime FechaInicio
		{
			get
			{
				return fechaInicio;
			}
			set
			{
				if (fechaInicio != value)
				{
					fechaInicio = value;
					SendPropertyChanged("LabelPeriodo");
					SendPropertyChanged("FechaInicio");
				}
			}
		}

		public DateTime FechaFin
		{
			get
			{
				return fechaFin;
			}
			set
			{
				if (fechaFin != value)
				{
					fechaFin = value;
					SendPropertyChanged("LabelPeriodo");
					SendPropertyChanged("FechaFin");
				}
			}
		}

		public string LabelPeriodo
		{
			get
			{
				string periodoAsString = HelperDateTime.GetPeriodoAsString(fechaInicio, fechaFin);
				return periodoAsString;
			}
		}

		/// <summary>
		/// When true, the whole range prints as a single list report. Otherwise each document
		/// prints as its own ticket.
		/// </summary>
		public bool IsImpresionSimpleSeleccionada
		{
			get
			{
				return isImpresionSimpleSeleccionada;
			}
			set
			{
				if (isImpresionSimpleSeleccionada != value)
				{
					isImpresionSimpleSeleccionada = value;
					SendPropertyChanged("IsImpresionSimpleSeleccionada");
				}
			}
		}

		/// <summary>
		/// Resolved from the container on every access rather than cached.
		/// </summary>
		private IViewManager ViewManager
		{
			get
			{
				return Container.Instance.Get<IViewManager>();
			}
		}

		/// <summary>
		/// Guards against starting a second run while one is in progress. FinalizarImpresionTiquets
		/// is what resets it.
		/// </summary>
		public bool IsPrintingTiquets
		{
			get
			{
				return isPrintingTiquets;
			}
			set
			{
				if (isPrintingTiquets != value)
				{
					isPrintingTiquets = value;
					SendPropertyChanged("IsPrintingTiquets");
				}
			}
		}

		public event EventHandler<EventArgs> OnImpresionTiquetsFinalizada;

		/// <summary>
		/// Defaults the period to today. Any exception here goes to HandleError, which may leave
		/// later fields unloaded.
		/// </summary>
		public void Initialize()
		{
			try
			{
				FechaInicio = DateTime.Today;
				FechaFin = DateTime.Today;
				CargarPlantillasDefecto();
				CargarMonedas();
				CargarUsuarios();
				impresora = ServidorImpresion.ImpresoraTiquets;
				if (impresora != null)
				{
					// The print-end subscription drives the per-document queue. Without it, only
					// the first ticket would print.
					impresora.ControlImpresion.OnPrintEnd += ControlImpresion_OnPrintEnd;
					if (impresora.IsImpresoraEpelsa)
					{
						((Dispositivo)impresora).OnError += impresora_OnError;
					}
				}
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
		}

		private void CargarUsuarios()
		{
			// The filter includes discontinued users, so documents by retired sellers can still
			// get a Vendedor.
			usuarios = new Dictionary<int, Usuario>();
			IDataServiceUsuario iDataServiceUsuario = Container.Instance.Get<IDataServiceUsuario>();
			FiltroUsuario filtroUsuario = new FiltroUsuario();
			filtroUsuario.IncluirImagen = false;
			filtroUsuario.VerDescatalogados = true;
			FiltroUsuario filtro = filtroUsuario;
			foreach (Usuario usuario in iDataServiceUsuario.GetUsuarios(filtro))
			{
				usuarios.Add(usuario.IdUsuario, usuario);
			}
		}

		private void CargarMonedas()
		{
			monedas = new Dictionary<int, Moneda>();
			IDataServiceMoneda iDataServiceMoneda = Container.Instance.Get<IDataServiceMoneda>();
			foreach (Moneda item in iDataServiceMoneda.GetMonedas(true))
			{
				monedas.Add(item.IdMoneda, item);
			}
		}

		private void CargarPlantillasDefecto()
		{
			IDataServiceSistema iDataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
			Sistema sistema = iDataServiceSistema.GetSistema();
			// A missing Sistema row leaves both default template ids at 0.
			idPlantillaTiquetDefecto = ((sistema != null) ? sistema.IdTiquetDefecto : 0);
			idPlantillaEtiquetaDefecto = ((sistema != null) ? sistema.IdEtiquetaDefecto : 0);
		}

		public void Dispose()
		{
			if (impresora != null)
			{
				impresora.ControlImpresion.OnPrintEnd -= ControlImpresion_OnPrintEnd;
				if (impresora.IsImpresoraEpelsa)
				{
					((Dispositivo)impresora).OnError -= impresora_OnError;
				}
				impresora = null;
			}
			if (plantillasTiquet != null)
			{
				plantillasTiquet.Clear();
				plantillasTiquet = null;
			}
		}

		/// <summary>
		/// No-op while a run is active. An empty document list shows a popup and ends the run at
		/// once.
		/// </summary>
		public void ImprimirTiquets()
		{
			if (!IsPrintingTiquets)
			{
				IsPrintingTiquets = true;
				cabeceraDocumentos = GetCabeceraDocumentos();
				if (cabeceraDocumentos.Count > 0)
				{
					try
					{
						if (IsImpresionSimpleSeleccionada)
						{
							InformeListadoTiquets informeListadoTiquets = new InformeListadoTiquets();
							informeListadoTiquets.GenerarInforme(cabeceraDocumentos);
							impresora.Imprimir(informeListadoTiquets);
							// The single list report is finished right after it is sent to the
							// printer, without waiting for print end.
							FinalizarImpresionTiquets();
						}
						else
						{
							idsDocumentosPendientesImpresion = new List<int>();
							foreach (Documento cabeceraDocumento in cabeceraDocumentos)
							{
								idsDocumentosPendientesImpresion.Add(cabeceraDocumento.IdDocumento);
							}
							// Prints only the first queued document. The rest follow from
							// ControlImpresion_OnPrintEnd.
							ImprimirSiguienteTiquet();
						}
					}
					catch (Exception ex)
					{
						HandleError(ex);
						FinalizarImpresionTiquets();
					}
				}
				else
				{
					ViewManager.ShowMessagePopup(Strings.Get("sNoHayDocumentos"), 3);
					FinalizarImpresionTiquets();
				}
			}
		}

		/// <summary>
		/// Fetches non-training tickets and invoices for the period, from the online or offline
		/// store depending on the connection state. It never returns null.
		/// </summary>
		private IList<Documento> GetCabeceraDocumentos()
		{
			IList<Documento> list = null;
			IDataServiceDocumento iDataServiceDocumento = Container.Instance.Get<IDataServiceDocumento>();
			FiltroDocumento filtroDocumento = new FiltroDocumento();
			filtroDocumento.FechaInicio = fechaInicio;
			filtroDocumento.FechaFin = fechaFin;
			filtroDocumento.ModoTraining = false;
			filtroDocumento.TiposDocumento.Add((int)TipoDocumento.Tiquet);
			filtroDocumento.TiposDocumento.Add((int)TipoDocumento.Factura);
			FiltroDocumento filtro = filtroDocumento;
			filtro.Ubicacion = (ControlConexion.Instance.IsOnLine ? UbicacionDocumento.OnLine : UbicacionDocumento.OffLine);
			try
			{
				return iDataServiceDocumento.GetDocumentos(filtro) ?? new List<Documento>();
			}
			catch (Exception ex)
			{
				// A connection failure while online switches the app offline and retries once
				// against the offline store. Any other failure is shown and yields an empty list.
				if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
				{
					try
					{
						ControlConexion.Instance.IsOnLine = false;
						filtro.Ubicacion = UbicacionDocumento.OffLine;
						list = iDataServiceDocumento.GetDocumentos(filtro);
					}
					catch (Exception ex2)
					{
						ViewManager.ShowMessageBox(MessageType.Error, ex2.Message);
					}
				}
				else
				{
					ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
				}
				return list ?? new List<Documento>();
			}
		}

		/// <summary>
		/// The finally block ends the run even when clearing the printer queue throws.
		/// </summary>
		public void CancelarImpresion()
		{
			if (IsPrintingTiquets)
			{
				try
				{
					impresora.EliminarTrabajosColaImpresion();
				}
				catch (Exception ex)
				{
					HandleError(ex);
				}
				finally
				{
					FinalizarImpresionTiquets();
				}
			}
		}

		/// <summary>
		/// Takes the last queued id, loads it with currency, seller, taxes and payment methods, and
		/// prints it. A document that cannot be found is dropped, and the next id is tried
		/// recursively.
		/// </summary>
		private void ImprimirSiguienteTiquet()
		{
			if (IsPrintingTiquets)
			{
				if (idsDocumentosPendientesImpresion.Count > 0)
				{
					int num = idsDocumentosPendientesImpresion.Count - 1;
					int idDocumento = idsDocumentosPendientesImpresion[num];
					IDataServiceDocumento iDataServiceDocumento = Container.Instance.Get<IDataServiceDocumento>();
					bool isOnLine = ControlConexion.Instance.IsOnLine;
					Documento documento = iDataServiceDocumento.GetDocumento(idDocumento, isOnLine);
					if (documento != null)
					{
						documento.IsLoadedOnLine = isOnLine;
						if (monedas.ContainsKey(documento.IdMoneda))
						{
							documento.Moneda = monedas[documento.IdMoneda];
						}
						if (usuarios.ContainsKey(documento.IdUsuario))
						{
							documento.Vendedor = usuarios[documento.IdUsuario];
						}
						iDataServiceDocumento.AsociarImpuestosYMediosPago(documento);
						PlantillaTiquet plantillaTiquet = GetPlantillaTiquet(documento);
						InformeTiquet informe = new InformeTiquet(documento, plantillaTiquet);
						// The id is removed before printing, so the print-end handler sees only
						// the remaining ids.
						idsDocumentosPendientesImpresion.RemoveAt(num);
						impresora.Imprimir(informe);
					}
					else
					{
						idsDocumentosPendientesImpresion.RemoveAt(num);
						ImprimirSiguienteTiquet();
					}
				}
				else
				{
					FinalizarImpresionTiquets();
				}
			}
		}

		public PlantillaTiquet GetPlantillaTiquet(Documento documento)
		{
			PlantillaTiquet result = null;
			// A document without its own template uses the system default id.
			int num = ((documento.IdPlantilla != 0) ? documento.IdPlantilla : idPlantillaTiquetDefecto);
			if (!plantillasTiquet.ContainsKey(num))
			{
				try
				{
					IDataServicePlantillasTiquet iDataServicePlantillasTiquet = Container.Instance.Get<IDataServicePlantillasTiquet>();
					result = iDataServicePlantillasTiquet.GetPlantillaById(num);
				}
				catch (Exception ex)
				{
					HandleError(ex);
				}
				plantillasTiquet.Add(num, result);
			}
			else
			{
				result = plantillasTiquet[num];
			}
			return result;
		}

		private void ControlImpresion_OnPrintEnd(object sender, PrintStatusEventArgs e)
		{
			try
			{
				ImprimirSiguienteTiquet();
			}
			catch (Exception ex)
			{
				HandleError(ex);
				FinalizarImpresionTiquets();
			}
		}

		/// <summary>
		/// Shows the device error. The run is ended unless the printer status reports end of paper,
		/// in which case the queue is kept.
		/// </summary>
		private void impresora_OnError(object sender, ErrorDispositivoEventArgs e)
		{
			if (impresora != null)
			{
				ViewManager.ShowMessageBox(MessageType.Error, e.Message);
				if (!((ApmPrinter)impresora.ControlImpresion).Status.IsEndOfPaper)
				{
					FinalizarImpresionTiquets();
				}
			}
		}

		private void FinalizarImpresionTiquets()
		{
			if (idsDocumentosPendientesImpresion != null)
			{
				idsDocumentosPendientesImpresion.Clear();
			}
			IsPrintingTiquets = false;
			SendOnImpresionTiquetsFinalizada();
		}

		/// <summary>
		/// A connection error while online only switches the app offline, silently. Any other error
		/// is shown in a message box.
		/// </summary>
		private void HandleError(Exception ex)
		{
			if (ControlConexion.Instance.IsOnLine && SqlExceptionHelper.IsConnectionException(ex))
			{
				ControlConexion.Instance.IsOnLine = false;
			}
			else
			{
				ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
			}
		}

		private void SendOnImpresionTiquetsFinalizada()
		{
			if (this.OnImpresionTiquetsFinalizada != null)
			{
				this.OnImpresionTiquetsFinalizada(this, new EventArgs());
			}
		}
	}
}
