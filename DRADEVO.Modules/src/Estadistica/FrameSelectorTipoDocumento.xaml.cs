using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Estadistica
{
	public class TiposDocumentoSeleccionadosEventArgs : EventArgs
	{
		public TiposDocumentoSeleccionadosEventArgs(List<int> tiposDocumento)
		{
			this.TiposDocumento = tiposDocumento;
		}

		public List<int> TiposDocumento { get; private set; }
	}

	/// <summary>
	/// Interaction logic for FrameSelectorTipoDocumento.xaml
	/// </summary>
    public partial class FrameSelectorTipoDocumento : UserControl, IFrameSelectorTipoDocumento
    {
		/// <summary>
		/// Defaults to true, the balloon above the selector. The callback runs only on changes, so
		/// the default layout is whatever the XAML sets.
		/// </summary>
		public static readonly DependencyProperty ShowBalloonEncimaSelectorProperty = DependencyProperty.Register("ShowBalloonEncimaSelector", typeof(bool), typeof(FrameSelectorTipoDocumento), 
				new PropertyMetadata(true, new PropertyChangedCallback(ShowBalloonEncimaSelector_changed)));

		private List<TipoDocumentoSeleccionable> tiposDocumentos;
		private List<int> currentTiposDocumentosSeleccionados;

        public FrameSelectorTipoDocumento()
        {
            InitializeComponent();
			        
			tiposDocumentos = new List<TipoDocumentoSeleccionable>();
			tiposDocumentos.Add(new TipoDocumentoSeleccionable(TipoDocumento.Factura));
			tiposDocumentos.Add(new TipoDocumentoSeleccionable(TipoDocumento.Tiquet));
			tiposDocumentos.Add(new TipoDocumentoSeleccionable(TipoDocumento.Envasado));
			tiposDocumentos.Add(new TipoDocumentoSeleccionable(TipoDocumento.AutoServicio));

			// Handlers are attached before the initial selection, so the IsSelected writes below
			// also update btAceptar.
			for (int i = 0; i < tiposDocumentos.Count; i++)
			{
			    tiposDocumentos[i].SelectedChanged += new EventHandler<SelectedChangedEventArgs>(FrameSelectorTipoDocumento_SelectedChanged);
			}

			// The start state has all four types selected, and the applied list matches it.
			currentTiposDocumentosSeleccionados = new List<int>();
			foreach (TipoDocumentoSeleccionable tds in tiposDocumentos)
			{
				tds.IsSelected = true;
				currentTiposDocumentosSeleccionados.Add((int)tds.Tipo);
			}
			
			listBoxTiposDocumento.ItemsSource = tiposDocumentos;
			listBoxIconosTiposDocumentos.ItemsSource = tiposDocumentos;

			BalloonTiposDocumento.OnPanelClosed += new EventHandler(BalloonTiposDocumento_OnPanelClosed);

			btAceptar.Content = Strings.Get("sAceptar");
			tbTiposDocumento.Text = Strings.Get("sTiposDocumento");
        }

		/// <summary>
		/// Indicar si el balloon de tipo de documento va a mostrarse dentro del propio selector de tipo de 
		/// documento o por encima
		/// </summary>
		public bool ShowBalloonEncimaSelector
		{
			get { return (bool)GetValue(ShowBalloonEncimaSelectorProperty); }
			set { SetValue(ShowBalloonEncimaSelectorProperty, value); }
		}

		private static void ShowBalloonEncimaSelector_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameSelectorTipoDocumento selector = (FrameSelectorTipoDocumento)d;

			bool b = (bool)e.NewValue;
			if (b)
			{
				// Moves the balloon 320 units above the selector with the arrow pointing down. The
				// false branch places it 65 below with the arrow pointing up.
				Canvas.SetTop(selector.BalloonTiposDocumento, -320);
				selector.BalloonTiposDocumento.PosicionFlecha = PosicionFlecha.Abajo;
				selector.PanelListBoxTiposDocumento.Margin = new Thickness(15, 32, 0, 0);
			}
			else
			{
				Canvas.SetTop(selector.BalloonTiposDocumento, 65);
				selector.BalloonTiposDocumento.PosicionFlecha = PosicionFlecha.Arriba;
				selector.PanelListBoxTiposDocumento.Margin = new Thickness(15, 65, 0, 0);
			}
		}
		
		/// <summary>
		/// Mostrar el panel de selección del tipo de documento
		/// </summary>
		public void ShowBalloonTiposDocumento()
		{
			if (this.BalloonTiposDocumento.Visibility != Visibility.Visible)
			{
				this.BalloonTiposDocumento.Visibility = Visibility.Visible;
				BalloonTiposDocumento.Show();

				foreach (TipoDocumentoSeleccionable tipo in tiposDocumentos)
				{
					// On reopen, the checkboxes are reset to the last accepted selection, dropping
					// unaccepted edits.
					tipo.IsSelected = currentTiposDocumentosSeleccionados.Contains((int)tipo.Tipo);
				}
			}
		}
		/// <summary>
		/// Ocultar el panel de selección del tipo de documento
		/// </summary>
		public void HideBalloonTiposDocumento()
		{
			this.BalloonTiposDocumento.Visibility = Visibility.Collapsed;
			BalloonTiposDocumento.Hide();			
		}

		/// <summary>
		/// Mostrar el panel de selección de tipo de documento
		/// </summary>
		private void PanelResumenFiltroTiposDocumento_MouseUp(object sender, MouseButtonEventArgs e)
		{
			ShowBalloonTiposDocumento();
		}

		/// <summary>
		/// Controlar cuándo habilitar o no, el botón de aceptar del selector de tipo de documento.
		/// Si no existe ningún tipo de documento seleccionado, el botón de aceptar se deshabilita
		/// </summary>
		private void FrameSelectorTipoDocumento_SelectedChanged(object sender, SelectedChangedEventArgs e)
		{
			btAceptar.IsEnabled = ExisteTipoDocumentoSeleccionado();
		}

		/// <summary>
		/// Aceptar los cambios realizados. No existe ningún cambio, se oculta el balloon de selección
		/// </summary>
		private void btAceptar_Click(object sender, RoutedEventArgs e)
		{
			HideBalloonTiposDocumento();

			// An empty selection is never applied. The balloon closes and the last accepted list
			// stays in force.
			if (!ExisteTipoDocumentoSeleccionado())
			{
				return;
			}

			// The event fires only when the set actually changed. For example, {Factura, Tiquet}
			// against {Tiquet, Factura} is treated as no change.
			if (ExistenCambiosSeleccionTipoDocumento())
			{
				// A new list is built rather than the old one being cleared, because the previous
				// list was handed to event listeners.
				currentTiposDocumentosSeleccionados = new List<int>();
				foreach (TipoDocumentoSeleccionable td in tiposDocumentos)
				{
					if (td.IsSelected)
					{
						currentTiposDocumentosSeleccionados.Add((int)td.Tipo);
					}
				}

				SendOnTiposDocumentoSeleccionados(currentTiposDocumentosSeleccionados);
			}
		}

		/// <summary>
		/// Controlar si existen cambios en los tipos de documentos seleccionados. Se comprueban documento
		/// por documento
		/// </summary>
		private bool ExistenCambiosSeleccionTipoDocumento()
		{
			List<int> tipos = new List<int>();

			foreach (TipoDocumentoSeleccionable td in tiposDocumentos)
			{
				if (td.IsSelected)
				{
					tipos.Add((int)td.Tipo);
				}
			}

			// The lists hold no duplicates, so equal counts plus containment in one direction mean
			// the two sets are equal.
			if (tipos.Count != currentTiposDocumentosSeleccionados.Count)
			{
				return true;
			}
			else
			{
				foreach (int td in currentTiposDocumentosSeleccionados)
				{
					if (!tipos.Contains(td))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Determina si existe algún tipo de documento seleccionado
		/// </summary>
		private bool ExisteTipoDocumentoSeleccionado()
		{
			foreach (TipoDocumentoSeleccionable td in tiposDocumentos)
			{
				if (td.IsSelected)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Ocultar el balloon de selección del tipo de documento
		/// </summary>
		private void BalloonTiposDocumento_OnPanelClosed(object sender, EventArgs e)
		{
			HideBalloonTiposDocumento();
			// Closing without accepting discards the pending edits.
			foreach (TipoDocumentoSeleccionable tipo in tiposDocumentos)
			{
				tipo.IsSelected = currentTiposDocumentosSeleccionados.Contains((int)tipo.Tipo);
			}
		}
		
		/// <summary>
		/// Seleccionar el tipo de documento.
		/// </summary>
		public void SeleccionarTipoDocumento(TipoDocumento tipo, Boolean seleccionar)
		{
			for (int i = 0; i < tiposDocumentos.Count; i++)
			{
				TipoDocumentoSeleccionable td = tiposDocumentos[i];

				if (td.Tipo == tipo)
				{
					// This writes the applied list directly and raises no
					// OnTiposDocumentoSeleccionados.
					td.IsSelected = seleccionar;

					if (seleccionar)
					{
						if (!currentTiposDocumentosSeleccionados.Contains((int)tipo))
						{
							currentTiposDocumentosSeleccionados.Add((int)tipo);
						}
					}
					else
					{
						if (currentTiposDocumentosSeleccionados.Contains((int)tipo))
						{
							currentTiposDocumentosSeleccionados.Remove((int)tipo);
						}
					}

					break;
				}
			}
		}
		/// <summary>
		/// Selecciona todos los tipos de documento
		/// </summary>
		public void SeleccionarTipoDocumento(bool seleccionar)
		{
			foreach(TipoDocumento tipo in Enum.GetValues(typeof(TipoDocumento)))
			{
				if(tipo != TipoDocumento.None)
					SeleccionarTipoDocumento(tipo, seleccionar);
			}
		}
		/// <summary>
		/// Habilitar o deshabilitar este control visual
		/// </summary>
		public void SetEnabled(Boolean enabled)
		{
			this.root.IsEnabled = enabled;
			this.root.IsHitTestVisible = enabled;
			// When disabled, the control is dimmed to 17% opacity and ignores hit testing.
			this.root.Opacity = (enabled) ? 1.0 : 0.17;
		}

        public event EventHandler<TiposDocumentoSeleccionadosEventArgs> OnTiposDocumentoSeleccionados;
        private void SendOnTiposDocumentoSeleccionados(List<int> tiposDocumento)
        {
            if (this.OnTiposDocumentoSeleccionados != null)
            {
                this.OnTiposDocumentoSeleccionados(this, new TiposDocumentoSeleccionadosEventArgs(tiposDocumento));
            }
        }
		
		/// <summary>
		/// Clase que representa un tipo documento seleccionable en el panel de filtro del selector del tipo de documento.
		/// </summary>
		private class TipoDocumentoSeleccionable : NotifyPropertyClass, ISeleccionable
		{
			private bool isSelected;

			public TipoDocumentoSeleccionable(TipoDocumento tipoDocumento)
			{
				this.Tipo = tipoDocumento;
			}

			public TipoDocumento Tipo
			{
				get { return this.tipoDocumento; }
				set
				{
					if (this.tipoDocumento != value)
					{
						this.tipoDocumento = value;
						// Descripcion is derived from Tipo, so it is notified too.
						this.SendPropertyChanged("Descripcion");
						this.SendPropertyChanged("Tipo");
					}
				}
			}
			private TipoDocumento tipoDocumento;

			public String Descripcion
			{
				get
				{
					switch (Tipo)
					{
						case TipoDocumento.AutoServicio:
						    return Strings.Get("sAutoServicio");
						case TipoDocumento.Envasado:
							return Strings.Get("sEnvasado");
						case TipoDocumento.Factura:
							return Strings.Get("sFacturas");
						case TipoDocumento.Tiquet:
							return Strings.Get("sTiquets");
						default:
							// Types outside the four shown get an empty label.
							return "";
					}
				}
			}

			public bool IsSelected
			{
				get
				{					
					return this.isSelected;
				}
				set
				{
					if (this.isSelected != value)
					{						
						this.isSelected = value;
						if (this.SelectedChanged != null)
						{
							// SelectedChanged fires before PropertyChanged, so the accept button
							// state is updated first.
							this.SelectedChanged(this, new SelectedChangedEventArgs(value));
						}
						SendPropertyChanged("IsSelected");
					}
				}
			}

			public event EventHandler<SelectedChangedEventArgs> SelectedChanged;
		}
    }
}
