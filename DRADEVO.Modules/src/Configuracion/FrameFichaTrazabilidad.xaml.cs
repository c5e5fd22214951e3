using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;

namespace DRADEVO.Modules.Configuracion
{
	/// <summary>
	/// Interaction logic for FrameFichaTrazabilidad.xaml
	/// </summary>
	public partial class FrameFichaTrazabilidad : UserControl, IFrameFichaTrazabilidad
	{
		#region Construction

						/// <summary>
		/// Constructor por defecto
		/// </summary>
		public FrameFichaTrazabilidad()
		{
			InitializeComponent();

			ToolBarFichaTrazabilidad.Comandos = new ComandosFichaTrazabilidad();
			ToolBarFichaTrazabilidad.ComandoSelected += new ComandoSelectedEventHandler(ToolBarFichaTrazabilidad_ComandoSelected);
			BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
			ListBoxCampos.ItemSelelected += new ItemSelectedEventHandler(ListBoxCampos_ItemSelelected);
			selectorFecha.DateSelectionChanged += selectorFecha_DateSelectionChanged;
			ListBoxValoresLookUp.ItemSelected += new ItemSelectedEventHandler(ListBoxValoresLookUp_ItemSelected);
			inputFechaTeclado.OnEditionFinished += inputFechaTeclado_OnEditionFinished;
			tBoxAlias.OnExitPorTeclado += tBoxAlias_OnExitPorTeclado;
			tBoxAlias.GotFocus += tBoxAlias_GotFocus;
			ListBoxCampos.OnKeyPressed += new EventHandler<TeclaPulsadaEventArgs>(ListBoxCampos_OnKeyPressed);
			
			BarraTitulo.Titulo = Strings.Get("sFichaTrazabilidad");
			tbTituloEntradaManual.Text = Strings.Get("sTituloEntradaFechaManual");
			tbDescripcion.Text = Strings.Get("sDescripcion");
		}
		#endregion Construction

		#region Public Properties

					/// <summary>
		/// Modelo usado en este frame
		/// </summary>
		public IModelEdicionFichaTrazabilidad Model
		{
			get;
			private set;
		}

		/// <summary>
		/// Navegador de los campos de ficha de trazabilidad
		/// </summary>
		public FieldNavigatorFichaTrazabilidad FieldNavigator
		{
			get;
			private set;
		}

		/// <summary>
		/// Retorna el campo de ficha actual
		/// </summary>
		private CampoFichaTrazabilidad CurrentCampoFicha
		{
			get
			{
				CampoFichaTrazabilidad campoFicha = null;
				if (this.Model != null && this.Model.SourceCampos != null)
				{
					campoFicha = this.Model.SourceCampos.Current as CampoFichaTrazabilidad;
				}
				return campoFicha;
			}
		}
		#endregion Public Properties

		#region Initialize

						/// <summary>
		/// Inicializa este frame como nuevo
		/// </summary>
		public void Initialize(Int32 idTipoFichaTrazabilidad)
		{
			this.Model = new ModelEdicionFichaTrazabilidad();
			this.Model.OnEdicionFinalizada += Model_OnEdicionFinalizada;
			this.Model.OnConfirmacionCopiaDatosRealizada += Model_OnConfirmacionCopiaDatosRealizada;

			this.DataContext = this.Model;
			this.Model.Nueva(idTipoFichaTrazabilidad);

			if (this.Model.SourceCampos != null)
			{
				// The current field is tracked through these two events: CurrentChanging unhooks
				// the old field's filter event and CurrentChanged hooks the new one, so exactly
				// one field is hooked at a time.
				this.Model.SourceCampos.CurrentChanging += SourceCampos_CurrentChanging;
				this.Model.SourceCampos.CurrentChanged+= SourceCampos_CurrentChanged;
			}

			//Damos el foco al nombre de la ficha
			HelperView.SetFocus(this.tBoxAlias, true);
			// The navigator is built after Nueva/Editar because those calls create SourceCampos;
			// built earlier it would wrap the previous or no source.
			FieldNavigator = new FieldNavigatorFichaTrazabilidad(this.Model.SourceCampos);
			ListBoxCampos.FieldNavigator = FieldNavigator;
			RefreshVisibilitySelectors();
		}

		/// <summary>
		/// Inicializa esta ficha de trazabilidad con los valores de la ficha de trazabilidad pasada por parámetros
		/// </summary>
		/// <param name="fichaTrazabilidad">Ficha de trazabilidad</param>
		public void Initialize(FichaTrazabilidad fichaTrazabilidad)
		{
			this.Model = new ModelEdicionFichaTrazabilidad();
			this.Model.OnEdicionFinalizada += Model_OnEdicionFinalizada;
			this.Model.OnConfirmacionCopiaDatosRealizada += Model_OnConfirmacionCopiaDatosRealizada;

			this.DataContext = this.Model;
			// Unlike the new-record overload, the field-source handlers are attached after
			// focusing the name box; both overloads finish by refreshing the selectors for
			// whichever field is current.
			this.Model.Editar(fichaTrazabilidad);

			//Damos el foco al nombre de la ficha
			HelperView.SetFocus(this.tBoxAlias, true);

			if (this.Model.SourceCampos != null)
			{
				this.Model.SourceCampos.CurrentChanging += SourceCampos_CurrentChanging;
				this.Model.SourceCampos.CurrentChanged+= SourceCampos_CurrentChanged;
			}

			FieldNavigator = new FieldNavigatorFichaTrazabilidad(this.Model.SourceCampos);
			ListBoxCampos.FieldNavigator = FieldNavigator;
			RefreshVisibilitySelectors();
		}
		#endregion Initialize

		#region IFrameFichaTrazabilidad

						/// <summary>
		/// Evento que se lanza cuando este frame se cierra
		/// </summary>
		public event ClosedEventHandler OnClosed;
		#endregion IFrameFichaTrazabilidad

		#region BarraTitulo

						/// <summary>
		/// Gestiona el click en el boton cerrar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void BarraTitulo_OnClose(object sender, EventArgs e)
		{
			//Finalizamos la edición en caso de que exista un model para ello
			if (this.Model != null)
				this.Model.Finalizar();
		}
		#endregion BarraTitulo

		#region Model

								/// <summary>
		/// Gestiona el evento de finalizar la edicion de la ficha de trazabilidad
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Model_OnEdicionFinalizada(object sender, EventArgs e)
		{
			if (this.Model != null)
			{
				// Handlers are removed before the model is dropped so a later event from the same
				// model cannot reach a frame that has already closed.
				this.Model.OnEdicionFinalizada -= Model_OnEdicionFinalizada;
				this.Model.OnConfirmacionCopiaDatosRealizada -= Model_OnConfirmacionCopiaDatosRealizada;

				try
				{
					if (this.Model.SourceCampos != null)
					{
						// Clearing Current before unhooking lets CurrentChanging run once more and
						// detach the lookup filter handler from the selected field, so no field
						// keeps a reference to this frame.
						this.Model.SourceCampos.Current = null;
						this.Model.SourceCampos.CurrentChanged -= SourceCampos_CurrentChanged;
						this.Model.SourceCampos.CurrentChanging -= SourceCampos_CurrentChanging;
					}
				}
				catch { }
				this.Model = null;
			}

			this.DataContext = null;

			SendOnClosed();
		}

		/// <summary>
		/// Gestiona el evento de confirmación de copia de datos
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Model_OnConfirmacionCopiaDatosRealizada(object sender, EventArgs e)
		{
			//Damos el foco al nombre de la ficha
			HelperView.SetFocus(this.tBoxAlias, true);
			RefreshVisibilitySelectors();
		}
		#endregion Model

		#region SourceCampos

								/// <summary>
		/// Actualiza las visibilidades de los selectores
		/// </summary>
		private void RefreshVisibilitySelectors()
		{
			// Both selectors are always hidden first, so that at most one of them is visible: the
			// date selector for type 3 and the lookup list for type 4.
			this.HideSelectorLookUp();
			this.HideSelectorFecha();

			//Miramos el campo, para ver que visibilidad tiene que tener
			if (CurrentCampoFicha != null)
			{
				//Ahora miramos el tipo de campo
				switch (CurrentCampoFicha.TipoCampo)
				{
					//Selector por tipo Fecha
					case 3:
						ShowRegionSelectorFecha(CurrentCampoFicha.ValorFecha);
						break;

					//Selector por tipo LookUp
					case 4:
						ShowSelectorLookUp(this.CurrentCampoFicha);
						break;
					default:
						break;
				}
			}
		}
		#endregion SourceCampos

		#region ToolBarFichaTrazabilidad

								/// <summary>
		/// Gestiona la pulsación de comandos en la toolbar de ficha de trazabilidad
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ToolBarFichaTrazabilidad_ComandoSelected(object sender, ComandoSelectedEventArgs e)
		{
			if (this.Model == null)
				return;

			switch (e.Comando.Id)
			{
				//Nuevo
				case 1:
					if (this.Model.TipoFicha != null)
					{
						// A new record reuses the current type's id; with no loaded type the
						// command does nothing.
						this.Model.Nueva(this.Model.TipoFicha.IdTipoFicha);
						HelperView.SetFocus(this.tBoxAlias, true);
					}
					break;

				//Borrar
				case 2:
					this.Model.Borrar();
					break;

				default:
					break;
			}
		}
		#endregion ToolBarFichaTrazabilidad

		#region ListBoxCampos

						/// <summary>
		/// Gestiona la selección de un campo de ficha en el listbox
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ListBoxCampos_ItemSelelected(object sender, ItemSelectedEventArgs e)
		{
			SetFocus(e.Value as CampoFichaTrazabilidad);
		}

		/// <summary>
		/// Establece el foco en el campo de ficha pasado por parámetros
		/// </summary>
		/// <param name="campo">Campo de Ficha</param>
		private void SetFocus(CampoFichaTrazabilidad campo)
		{
			if (campo == null)
				return;

			// Focus is deferred to ApplicationIdle so the list has generated the item's containers
			// before the named text box is looked up; done synchronously, the item's text box may
			// not exist yet.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new ThreadStart(delegate()
			{
				String nameTextBoxFocus = FieldNavigator.GetTextBoxNameFromTipoCampo(campo.TipoCampo);
				if (nameTextBoxFocus != null)
				{
					object campoCurrent = HelperView.SetFocus(this.ListBoxCampos, campo, nameTextBoxFocus);
					System.Windows.Controls.TextBox textBox = campoCurrent as System.Windows.Controls.TextBox;
					if (textBox != null)
					{
						textBox.SelectAll();
					}
				}
			}
			));
		}
		#endregion ListBoxCampos

		#region Selector Fecha

								/// <summary>
		/// Muestra la región de selección de fecha en el campo de fechas
		/// </summary>
		/// <param name="dateTime">Fecha sobre el que se mostrará el selector de fechas</param>
		private void ShowRegionSelectorFecha(DateTime dateTime)
		{
			this.regionSelectorFecha.Visibility = Visibility.Visible;
			this.RegionInputFechaTeclado.Visibility = Visibility.Visible;


			// An unset date (DateTime.MinValue) opens the calendar on today, but the keyboard
			// input below still receives the raw value, so it can show the field as empty.
			DateTime fecha = dateTime == DateTime.MinValue ? DateTime.Now : dateTime;

			try
			{
				// The handler is detached while the calendar is positioned, so setting
				// VisibleMonth, SelectedDate and the range does not raise DateSelectionChanged,
				// which would write the date back into the field and jump to the next field.
				selectorFecha.DateSelectionChanged -= selectorFecha_DateSelectionChanged;
				this.selectorFecha.VisibleMonth = fecha;
				this.selectorFecha.SelectedDate = fecha;
				selectorFecha.SetFechaInicioToCalendario(fecha);
				selectorFecha.SetFechaFinToCalendario(fecha);
				this.inputFechaTeclado.SetFecha(dateTime);
			}
			finally
			{
				// Reattached in finally so a throw while positioning the calendar cannot leave the
				// calendar permanently deaf to user selections.
				selectorFecha.DateSelectionChanged += selectorFecha_DateSelectionChanged;
			}

		}

		void selectorFecha_DateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
		{
			//Miramos el campo seleccionado
			if (CurrentCampoFicha == null)
				return;

			//Miramos los diferentes tipos de campo
			switch (CurrentCampoFicha.TipoCampo)
			{
				//Si es de tipo fecha
				case 3:
					if (e.AddedDates != null && e.AddedDates.Count > 0)
					{
						//Establecemos la fecha al campo
						CurrentCampoFicha.ValorFecha = e.AddedDates[0];
						//Obtenemos el index del campo
						int index = this.Model.SourceCampos.GetNumeroRegistro(CurrentCampoFicha);
						//Seleccionamos el siguiente
						this.ListBoxCampos.SelectedItem = this.Model.SourceCampos.GetElementAt(index + 1);
						if (this.ListBoxCampos.SelectedItem != null)
						{
							this.ListBoxCampos.ScrollIntoView(this.ListBoxCampos.SelectedItem);
							// After a calendar pick the focus always goes to tBoxValorTexto,
							// whatever the type of the next field, unlike the keyboard and lookup
							// paths, which ask FieldNavigator for the name.
							this.ListBoxCampos.SetFocusToField("tBoxValorTexto");
						}
					}
				break;
			}
		}

		/// <summary>
		/// Gestiona el evento de finalizar la edición manual de una fecha
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void inputFechaTeclado_OnEditionFinished(object sender, InputFechaTecladoFinishedEventArgs e)
		{
			//Miramos el campo seleccionado
			if (CurrentCampoFicha == null)
				return;

			//Miramos los diferentes tipos de campo
			switch (CurrentCampoFicha.TipoCampo)
			{
				//Si es de tipo fecha
				case 3:
					// A date parsed as DateTime.MinValue is treated as no date: the field keeps
					// its value and the selection does not advance.
					if (e.Fecha.Date != DateTime.MinValue)
					{
						//Establecemos la fecha al campo
						CurrentCampoFicha.ValorFecha = e.Fecha.Date;
						//Obtenemos el index del campo
						int index = this.Model.SourceCampos.GetNumeroRegistro(CurrentCampoFicha);
						//Seleccionamos el siguiente
						var next = this.Model.SourceCampos.GetElementAt(index + 1);
						this.ListBoxCampos.SelectedItem = next;
						if (next != null)
						{
							this.ListBoxCampos.ScrollIntoView(next);
							String textBoxName = this.FieldNavigator.GetTextBoxNameFromTipoCampo(next.TipoCampo);
							this.ListBoxCampos.SetFocusToField(textBoxName);
						}
					}
				break;
			}
		}

		/// <summary>
		/// Oculta la región de selección de fecha en el campo de fechas
		/// </summary>
		private void HideSelectorFecha()
		{
			this.regionSelectorFecha.Visibility = Visibility.Collapsed;
			this.RegionInputFechaTeclado.Visibility = Visibility.Collapsed;
		}
		#endregion Selector Fecha

		#region Selector LookUp

						/// <summary>
		/// Muestra el selector de LookUp
		/// </summary>
		/// <param name="campoFicha">Campo sobre el que se mostrará el selector de LookUp</param>
		private void ShowSelectorLookUp(CampoFichaTrazabilidad campoFicha)
		{
			if (this.Model == null || campoFicha == null)
				return;

			//Hacemos visible el selector
			this.regionSelectorValorLookUp.Visibility = Visibility.Visible;
			
			//Actualizamos el filtro con el valor actual
			campoFicha.FiltroLookUp = campoFicha.Valor;

			//Filtramos por valor del campo
			var tablaValores = this.Model.GetLookUp(campoFicha.IdLookUp, null);
			if (tablaValores != null)
			{
				this.ListBoxValoresLookUp.ItemsSource = tablaValores.Valores;
				// The selection is cleared first so a value from a previously shown lookup field
				// is never left selected.
				this.ListBoxValoresLookUp.SelectedItem = null;

				if (tablaValores.Valores != null && !String.IsNullOrEmpty(campoFicha.Valor))
				{
					foreach (ValorTablaValoresTrazabilidad valorTtrazabilidad in tablaValores.Valores)
					{
						//Si el valor es igual al actual en el campo, lo seleccionamos
						if (!String.IsNullOrEmpty(valorTtrazabilidad.Valor) && valorTtrazabilidad.Valor.Equals(campoFicha.Valor))
						{
							this.ListBoxValoresLookUp.SelectedItem = valorTtrazabilidad;
							break;
						}
					}
				}
			}
			else
			{
				this.ListBoxValoresLookUp.ItemsSource = null;
			}
		}

		void ListBoxValoresLookUp_ItemSelected(object sender, ItemSelectedEventArgs e)
		{
			//Obtenemos el valor de la tabla de trazabilidad seleccionado
			ValorTablaValoresTrazabilidad valorSelected = e.Value as ValorTablaValoresTrazabilidad;
			if (CurrentCampoFicha != null && valorSelected != null)
			{
				switch (CurrentCampoFicha.TipoCampo)
				{
					//Si es de tipo LookUp
					case 4:

						//Establecemos el valor del valor al current campo de ficha
						CurrentCampoFicha.Valor = valorSelected.Valor;

						//Obtenemos el index del campo
						int index = this.Model.SourceCampos.GetNumeroRegistro(CurrentCampoFicha);
						//Seleccionamos el siguiente
						var next = this.Model.SourceCampos.GetElementAt(index + 1);
						this.ListBoxCampos.SelectedItem = next;
						if (next != null)
						{
							this.ListBoxCampos.ScrollIntoView(next);
							String textBoxName = this.FieldNavigator.GetTextBoxNameFromTipoCampo(next.TipoCampo);
							this.ListBoxCampos.SetFocusToField(textBoxName);
						}
					break;
				}
			}
		}

		/// <summary>
		/// Gestiona el cambio en el filtro por LookUp
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void campo_OnFiltroLookUpChanged(object sender, EventArgs e)
		{
			CampoFichaTrazabilidad campoFicha = sender as CampoFichaTrazabilidad;
			if (this.Model != null && campoFicha != null)
			{
				// The filtered table returned here is not assigned to ListBoxValoresLookUp, so the
				// list keeps the items loaded when the selector opened.
				this.Model.GetLookUp(campoFicha.IdLookUp, campoFicha.FiltroLookUp);
			}
		}

		/// <summary>
		/// Oculta el selector de LookUp
		/// </summary>
		private void HideSelectorLookUp()
		{
			this.regionSelectorValorLookUp.Visibility = Visibility.Collapsed;
		}
		#endregion Selector LookUp

		#region Handle Events

						/// <summary>
		/// Lanza el evento OnClosed
		/// </summary>
		public void SendOnClosed()
		{
			// OnClosed carries no payload; it is raised whether or not a model existed when
			// editing finished.
			if (OnClosed != null)
				OnClosed(this, new ClosedEventArgs(null));
		}
		#endregion Handle Events

		#region Otros eventos

		void SourceCampos_CurrentChanged(object sender, EventArgs e)
		{
			RefreshVisibilitySelectors();
			
			//Nos engachamos a los eventos de los campos seleccionado
			if (this.Model != null && this.Model.SourceCampos != null)
			{
				CampoFichaTrazabilidad campoFichaSelected = this.Model.SourceCampos.Current as CampoFichaTrazabilidad;
				if (campoFichaSelected != null)
				{
					// Only the selected field is subscribed; the matching unsubscription happens
					// in SourceCampos_CurrentChanging before Current moves.
					campoFichaSelected.OnFiltroLookUpChanged += campo_OnFiltroLookUpChanged;
				}
			}
		}

		void SourceCampos_CurrentChanging(object sender, CurrentChangingEventArgs e)
		{
			//Nos desengachamos de los eventos del campo seleccionado
			if (this.Model != null && this.Model.SourceCampos != null)
			{
				CampoFichaTrazabilidad campoFichaSelected = this.Model.SourceCampos.Current as CampoFichaTrazabilidad;
				if (campoFichaSelected != null)
				{
					campoFichaSelected.OnFiltroLookUpChanged -= campo_OnFiltroLookUpChanged;
				}
			}
		}

		void tBoxAlias_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
		{
			//Miramos si podemos forzar a seleccionar el primer campo
			if (this.Model != null && this.Model.SourceCampos != null)
			{
				//Al primer campo
				var campoFocus = this.Model.SourceCampos.GetFirst();
				// Leaving the name box by keyboard moves to the first field; if the source has no
				// fields, GetFirst gives null and SetFocus does nothing.
				this.ListBoxCampos.SelectedItem = campoFocus;
				SetFocus(campoFocus);

			}
		}

		void tBoxAlias_GotFocus(object sender, RoutedEventArgs e)
		{
			//Quitamos el campo seleccioando en los campos de la ficha
			this.ListBoxCampos.SelectedItem = null;
			//Lanzamos el foco a nosotros para que los eventos de KeyDown y KeyUp se activen
			HelperView.SetFocus(this.tBoxAlias, true);
			
		}

		/// <summary>
		/// Gestiona la pulsación por teclado
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ListBoxCampos_OnKeyPressed(object sender, TeclaPulsadaEventArgs e)
		{
			//Miramos el campo seleccionado
			if (CurrentCampoFicha == null)
				return;

			//Miramos los diferentes tipos de campo
			switch (CurrentCampoFicha.TipoCampo)
			{
				//Si es de tipo fecha
				case 3:
					//Miramos si es una tecla numerica
					if (HelperKey.IsTeclaNumerica(e.Key))
					{
						//Introducimos la fecha
						int teclaPulsada = 0;
						// TryParse leaves 0 if the key's text is not a number, so the date entry
						// then starts with the digit 0.
						int.TryParse(HelperKey.GetTextoFromKey(e.Key, false), out teclaPulsada);
						this.inputFechaTeclado.StartEdicionFecha(teclaPulsada);
					}
				break;

				//Si es de tipo LookUp
				case 4:
					//Si pulsan enter
					if (e.Key == Key.Return)
					{
						// Enter on a lookup field lets the model pick the first allowed value
						// matching the current filter.
						this.Model.SetLookUpFirstValueCumpleFiltro(CurrentCampoFicha);
					}
				break;
			}
		}
		#endregion Otros eventos
	}
}
