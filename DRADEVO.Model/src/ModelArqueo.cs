using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
	public class ArqueoFinalizadoEventArgs : EventArgs
	{
		public ArqueoFinalizadoEventArgs(bool isOk)
		{
			this.IsOk = isOk;
		}
		public bool IsOk { get; set; }
	}

	/// <summary>
	/// Manages the terminal's open cash-register session: loads or opens it, builds its summary and
	/// closes it, then opens the next.
	/// </summary>
	public class ModelArqueo : NotifyPropertyClass, IModelArqueo
	{
		Arqueo currentArqueo;
		InfoArqueo infoArqueo;

		public Arqueo CurrentArqueo
		{
			get
			{
				// Stays null after a failed load, so each later read retries and may show the
				// error again.
				if (this.currentArqueo == null)
				{
					this.LoadCurrentArqueo();
				}
				return this.currentArqueo;
			}
		}

		public void LoadCurrentArqueo()
		{
			IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
			IDataServiceArqueo serviceArqueo = Container.Instance.Get<IDataServiceArqueo>();

			Arqueo arqueo = serviceSistema.GetCurrentArqueo();

			if (arqueo == null)
			{
				IViewManager viewManager = Container.Instance.Get<IViewManager>();
				viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sNoSeHaEncontradoTerminal"));
				return;
			}

			// An empty id or number 0 means the terminal has no open session, so a new one is
			// started and stored as current.
			if (arqueo.IdArqueo == Guid.Empty || arqueo.Numero == 0)
			{
				// Crear arqueo nuevo.
				try
				{					
					arqueo = serviceArqueo.IniciarArqueo(arqueo.IdBalanza);
					serviceSistema.SetCurrentArqueo(arqueo);
					this.currentArqueo = arqueo;					
				}
				catch
				{
					IViewManager viewManager = Container.Instance.Get<IViewManager>();
					viewManager.ShowMessageBox(MessageType.Error, Strings.Get("sArqueoZ"), Strings.Get("sErrorAccesoDatos"));
				}
			}
			else
			{
				this.currentArqueo = arqueo;
			}
		}

		public void LoadInfoArqueo()
		{
			// Reloads the session each time so the summary belongs to the session that is open
			// now.
			this.LoadCurrentArqueo();
			if (this.currentArqueo != null)
			{
				IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
				IDataServiceArqueo serviceArqueo = Container.Instance.Get<IDataServiceArqueo>();

				Terminal terminal = serviceSistema.GetTerminal();
				InfoArqueo resultado = serviceArqueo.GetInfoArqueo(this.currentArqueo.IdArqueo);
				resultado.NumeroBalanza = terminal.Numero.ToString();
				resultado.IsVentasEnvasadasIncluidasArqueo = terminal.IncluirVentasEnvasadoEnArqueo;

				var culture = Strings.Cultura.DateTimeFormat;
				string fechaFormatoPersonalizado = currentArqueo.FechaInicio.ToString("dd MMM yyyy", culture);
				// Example: "05 Mar 2024  14:30", with two spaces; only the date part uses the app
				// culture.
				resultado.FechaHoraInicio = fechaFormatoPersonalizado + "  " + currentArqueo.FechaInicio.ToString("HH:mm");
				resultado.NumeroArqueo = this.currentArqueo.Numero.ToString();

				this.InfoArqueo = resultado;
			}
		}

		#region Propiedades privadas
		IViewManager ViewManager
		{
			get { return Container.Instance.Get<IViewManager>(); }
		}
		#endregion

		public void CerrarArqueo()
		{
			// Uses the field directly, so InfoArqueo must have been loaded before this call.
			if (this.infoArqueo.HayDocumentos == false)
			{
				this.ViewManager.ShowMessageBox(MessageType.Info, Strings.Get("sNoHayDocumentosArqueo"));
				this.SendArqueoFinalizado(false);
				return;
			}

			if (this.infoArqueo.HayVentasAbiertas)
			{
				// The handler removes itself once the box closes, so each call that asks answers
				// only once.
				this.ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
				this.ViewManager.ShowMessageBox(MessageType.Info, Strings.Get("sContinuar"), MessageBoxColorButton.Green, Strings.Get("sCancelar"),
					MessageBoxColorButton.Red, Strings.Get("sExistenVentasNoFinalizadas"));
			}
			else
			{
				this.FinalizarArqueo();
			}
		}

		private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
		{
			this.ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
			if (e.IsCancelled == false)
			{
				this.FinalizarArqueo();
			}
			else
			{
				this.SendArqueoFinalizado(false);
			}
		}

		private void FinalizarArqueo()
		{
			try
			{
				IDataServiceArqueo serviceArqueo = Container.Instance.Get<IDataServiceArqueo>();
				// Finishing and then opening the next session are separate calls; if opening
				// fails, the old one is already finished.
				serviceArqueo.FinalizarArqueo(this.currentArqueo.IdArqueo);
				Arqueo current = serviceArqueo.IniciarArqueo(this.currentArqueo.IdBalanza);
				IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
				serviceSistema.SetCurrentArqueo(current);

				// currentArqueo and infoArqueo still hold the closed session; only LoadInfoArqueo
				// or LoadCurrentArqueo refresh them.
				this.SendArqueoFinalizado(true);
			}
			catch (Exception e)
			{
				if (SqlExceptionHelper.IsConnectionException(e))
				{
					ControlConexion.Instance.IsOnLine = false;
					this.ViewManager.ShowMessageBox(MessageType.Info, Strings.Get("sNoPuedeRealizarseAccionSinConexion"));
				}
				else
				{
					this.ViewManager.ShowMessageBox(MessageType.Error, e.Message);
				}

				this.SendArqueoFinalizado(false);
			}			
		}

		#region Propiedades públicas
		public InfoArqueo InfoArqueo
		{
			get
			{
				if (this.infoArqueo == null)
				{					
					this.LoadInfoArqueo();
				}
				return this.infoArqueo;
			}
			set
			{
				this.infoArqueo = value;
				// Notifies bindings; assigning null makes the next read load it again.
				this.SendPropertyChanged("InfoArqueo");
			}
		}
		#endregion

		#region Eventos públicos
		public event EventHandler<ArqueoFinalizadoEventArgs> OnArqueoFinalizado;
		private void SendArqueoFinalizado(bool isOk)
		{
			if (this.OnArqueoFinalizado != null)
			{
				this.OnArqueoFinalizado(this, new ArqueoFinalizadoEventArgs(isOk));
			}
		}
		#endregion

		public bool HayVentasSinSincronizar()
		{
			IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
			Terminal terminal = serviceSistema.GetTerminal();

			IDataServiceArqueo serviceArqueo = Container.Instance.Get<IDataServiceArqueo>();
			return serviceArqueo.HayVentasSinSincronizar(terminal.IdBalanza);
		}
	}
}
