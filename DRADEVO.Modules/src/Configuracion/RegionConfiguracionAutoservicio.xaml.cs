/*
 * Edits an ordered list of articles and their style, image and colour through a drag-and-drop
 * viewer bound to the model's article source. Initialize creates the model, subscribes to the
 * source's change events and fills the viewer, and every later change runs through
 * RefreshControles to re-enable buttons and panels. Search, image, edit and full-view screens are
 * shown by hiding the main region and adding an overlay to CanvasRoot. Their close or selection
 * handlers unsubscribe, remove the overlay, restore visibility and only then pass the result to
 * the model. Closing or switching screens calls Dispose, which clears Model, so handlers test
 * Model for null.
 */
#region Directivas

using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Controls;
using DRADEVO.Entities;

#endregion

namespace DRADEVO.Modules.Configuracion
{
	public partial class RegionConfiguracionAutoservicio : UserControl, IRegionConfiguracionAutoservicio, IRegion, IControllerEdicionArticulo
	{
		#region Constructor

		/// <summary>
		/// Handlers are attached here, before Initialize has created the model, so each handler
		/// that uses Model checks it for null first.
		/// </summary>
		public RegionConfiguracionAutoservicio()
		{
			InitializeComponent();
			BarraTitulo.OnClose += BarraTitulo_OnClose;
			regionSelectorEstiloFamilia.OnEstiloFamiliaSelected += regionSelectorEstiloFamilia_OnEstiloFamiliaSelected;
			viewerArticulo.OnItemsPositionChanged += viewerArticulo_OnItemsPositionChanged;
			regionSelectorColor.OnColorSelected += regionSelectorColor_OnColorSelected;

			BarraTitulo.Titulo = Strings.Get("sPantallaVenta");
			tbEstilo.Text = Strings.Get("sEstilo");
			btAddArticulo.Content = Strings.Get("sAddArticulo");
			btRemoveArticulo.Content = Strings.Get("sQuitarArticulo");
			tbColor.Text = Strings.Get("sColor");
			tbImagen.Text = Strings.Get("sImagen");
			tbEstilo.Text = Strings.Get("sEstilo");
			btShowGeneracionReferencias.Content = Strings.Get("sGeneracionAutomaticaPLU");
			btIrFichaArticulo.Content = Strings.Get("sIrFichaArticulo");
			btShowSelectorImagen.Content = Strings.Get("sAñadir");
			btQuitarImagen.Content = Strings.Get("sQuitar");

			btnConfiguracionAutoservicio.Content = Strings.Get("sAutoServicio");
			btnConfiguracionFavorito.Content = Strings.Get("sFavoritos");
			btnConfiguracionFamilia.Content = Strings.Get("sFamilias");

			btAddFamilia.Content = Strings.Get("sAddFamilia");
			btQuitarTodosArticulos.Content = Strings.Get("sQuitarTodos");
		}

		#endregion

		#region Propiedades

		/// <summary>
		/// Null before Initialize and again after Dispose.
		/// </summary>
		public IModelConfiguracionAutoservicio Model { get; private set; }

		/// <summary>
		/// Reads through Model without a null check, so it is valid only between Initialize and
		/// Dispose.
		/// </summary>
		public IModelEdicionArticulo ModelEdicionArticulo
		{
			get { return this.Model.ModelEdicionArticulo; }
		}

		/// <summary>
		/// Non-null only while the article search overlay is open; FinalizarBusquedaArticulo sets
		/// it back to null.
		/// </summary>
		public IRegionBusquedaArticulo RegionBusquedaArticulo { get; private set; }

		public IRegionBusquedaFamilia RegionBusquedaFamilia { get; private set; }

		private IRegionPantallaVentaCompleta regionPantallaVentaCompleta;
		/// <summary>
		/// Created on first access; the close handler clears the field so the next opening builds a
		/// new instance.
		/// </summary>
		public IRegionPantallaVentaCompleta RegionPantallaVentaCompleta
		{
			get
			{
				if (regionPantallaVentaCompleta == null)
				{
					regionPantallaVentaCompleta = new RegionPantallaVentaCompleta();
				}

				return regionPantallaVentaCompleta;
			}
		}

		private IRegionSelectorImagen regionSelectorImagen;
		/// <summary>
		/// Created lazily and never cleared, so the same selector instance is reused on every
		/// opening.
		/// </summary>
		public IRegionSelectorImagen RegionSelectorImagen
		{
			get
			{
				if (regionSelectorImagen == null)
				{
					regionSelectorImagen = new RegionSelectorImagen();
				}

				return regionSelectorImagen;
			}
		}

		private IRegionEdicionArticulo regionEdicionArticulo;
		/// <summary>
		/// Created lazily; RegionEdicionArticulo_OnClosed resets the field so each edit session
		/// gets a new region.
		/// </summary>
		public IRegionEdicionArticulo RegionEdicionArticulo
		{
			get
			{
				if (regionEdicionArticulo == null)
				{
					regionEdicionArticulo = new RegionEdicionArticulo();
				}

				return regionEdicionArticulo;
			}
		}

		#endregion

		#region IRegion

		/// <summary>
		/// Explicit IRegion member that forwards to the FrameworkElement DataContext of this
		/// control.
		/// </summary>
		object IRegion.DataContext
		{
			get { return this.DataContext; }
			set { this.DataContext = value; }
		}

		#endregion

		#region IRegionConfiguracionAutoservicio

		/// <summary>
		/// The model is created and initialized before the source events are subscribed. If
		/// SourceArticulo is null, no handlers are attached, but the viewer still receives the null
		/// source.
		/// </summary>
		public void Initialize()
		{
			this.Model = new ModelConfiguracionAutoservicio();
			this.Model.Initialize();
			if (this.Model.SourceArticulo != null)
			{
				this.Model.SourceArticulo.SourceChanged += SourceArticulo_SourceChanged;
				this.Model.SourceArticulo.CurrentChanged += Source_CurrentChanged;
			}
			viewerArticulo.ItemsSource = this.Model.SourceArticulo;
			RefreshControles();
			regionSelectorEstiloFamilia.IsRegionVisible = false;
		}

		#region Eventos IRegionConfiguracionAutoservicio

		public event EventHandler<EventArgs> OnClosed;
		/// <summary>
		/// Raises nothing when there are no subscribers; the same pattern is used by the two
		/// helpers below.
		/// </summary>
		private void SendOnClosed()
		{
			if (OnClosed != null)
			{
				OnClosed(this, new EventArgs());
			}
		}

		public event EventHandler<EventArgs> OnConfiguracionFamiliaSelected;
		private void SendOnConfiguracionFamiliaSelected()
		{
			if (OnConfiguracionFamiliaSelected != null)
			{
				OnConfiguracionFamiliaSelected(this, new EventArgs());
			}
		}

		public event EventHandler<EventArgs> OnConfiguracionFavoritoSelected;
		private void SendOnConfiguracionFavoritoSelected()
		{
			if (OnConfiguracionFavoritoSelected != null)
			{
				OnConfiguracionFavoritoSelected(this, new EventArgs());
			}
		}
		#endregion

		#endregion

		#region Botones

		/// <summary>
		/// Dispose runs before the event, so listeners get control after the source handlers are
		/// detached and Model is null.
		/// </summary>
		private void BarraTitulo_OnClose(object sender, EventArgs e)
		{
			Dispose();
			SendOnClosed();
		}

		/// <summary>
		/// Detaches the source handlers so later source changes no longer call RefreshControles. A
		/// second call does nothing because Model is already null.
		/// </summary>
		private void Dispose()
		{
			if (this.Model != null)
			{
				if (this.Model.SourceArticulo != null)
				{
					this.Model.SourceArticulo.SourceChanged -= SourceArticulo_SourceChanged;
					this.Model.SourceArticulo.CurrentChanged -= Source_CurrentChanged;
				}
				this.Model = null;
			}
		}

		private void btAddArticulo_Click(object sender, RoutedEventArgs e)
		{
			regionSelectorEstiloFamilia.IsRegionVisible = false;
			// Only one search overlay can exist; a click while it is open does nothing.
			if (this.RegionBusquedaArticulo == null)
			{
				this.RegionBusquedaArticulo = new RegionBusquedaArticulo();
				this.RegionBusquedaArticulo.CanCreateArticulo = false;
				this.RegionBusquedaArticulo.OnArticuloSeleccionado += RegionBusquedaArticulo_OnArticuloSeleccionado;
				this.RegionBusquedaArticulo.OnClosed += RegionBusquedaArticulo_OnClosed;

				regionConfiguracionAutoservicio.Visibility = Visibility.Hidden;
				CanvasRoot.Children.Add(this.RegionBusquedaArticulo as UIElement);
			}
		}

		void RegionBusquedaArticulo_OnClosed(object sender, EventArgs e)
		{
			FinalizarBusquedaArticulo(null);
		}

		void RegionBusquedaArticulo_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
		{
			FinalizarBusquedaArticulo(e.IdArticulo);
		}

		/// <summary>
		/// A null id means the search was closed without a choice, so only the overlay is torn
		/// down. Handlers are removed and the main region restored before the model adds the
		/// article. The viewer scrolls only if AddArticulo returned a non-null article.
		/// </summary>
		private void FinalizarBusquedaArticulo(int? idArticulo)
		{
			// Makes a repeated call a no-op once the overlay has been removed.
			if (this.RegionBusquedaArticulo != null)
			{
				this.RegionBusquedaArticulo.OnArticuloSeleccionado -= RegionBusquedaArticulo_OnArticuloSeleccionado;
				this.RegionBusquedaArticulo.OnClosed -= RegionBusquedaArticulo_OnClosed;

				regionConfiguracionAutoservicio.Visibility = Visibility.Visible;
				CanvasRoot.Children.Remove(this.RegionBusquedaArticulo as UIElement);
				this.RegionBusquedaArticulo = null;
				if ((this.Model != null) && (idArticulo != null))
				{
					var articulo = this.Model.AddArticulo(idArticulo.Value);
					if (articulo != null)
					{
						viewerArticulo.PanelDragDrop.ScrollIntoView(articulo);
					}
				}
			}
		}

		private void btAddFamilia_Click(object sender, RoutedEventArgs e)
		{
			regionSelectorEstiloFamilia.IsRegionVisible = false;
			if (this.RegionBusquedaFamilia == null)
			{
				this.RegionBusquedaFamilia = new RegionBusquedaFamilia();
				this.RegionBusquedaFamilia.CanCreateFamilia = false;
				this.RegionBusquedaFamilia.OnFamiliaSeleccionada += RegionBusquedaFamilia_OnFamiliaSeleccionada;
				this.RegionBusquedaFamilia.OnClosed += RegionBusquedaFamilia_OnClosed;

				regionConfiguracionAutoservicio.Visibility = Visibility.Hidden;
				CanvasRoot.Children.Add(this.RegionBusquedaFamilia as UIElement);
			}
		}

		private void RegionBusquedaFamilia_OnClosed(object sender, EventArgs e)
		{
			FinalizarBusquedaFamilia(null);
		}

		void RegionBusquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
		{
			FinalizarBusquedaFamilia(e.Familia);
		}

		/// <summary>
		/// Same teardown as FinalizarBusquedaArticulo; a non-null family makes the model add
		/// articles by its IdFamilia.
		/// </summary>
		private void FinalizarBusquedaFamilia(Familia familia)
		{
			if (this.RegionBusquedaFamilia != null)
			{
				this.RegionBusquedaFamilia.OnFamiliaSeleccionada -= RegionBusquedaFamilia_OnFamiliaSeleccionada;
				this.RegionBusquedaFamilia.OnClosed -= RegionBusquedaFamilia_OnClosed;

				regionConfiguracionAutoservicio.Visibility = Visibility.Visible;
				CanvasRoot.Children.Remove(this.RegionBusquedaFamilia as UIElement);
				this.RegionBusquedaFamilia = null;
				if ((this.Model != null) && (familia != null))
				{
					this.Model.AddArticulosFamilia(familia.IdFamilia);
				}
			}
		}

		/// <summary>
		/// RemoveArticulo takes no argument, so the model decides which article to remove.
		/// </summary>
		private void btRemoveArticulo_Click(object sender, RoutedEventArgs e)
		{
			regionSelectorEstiloFamilia.IsRegionVisible = false;
			if (this.Model != null)
			{
				this.Model.RemoveArticulo();
			}
		}

		private void btQuitarTodosArticulos_Click(object sender, RoutedEventArgs e)
		{
			if (this.Model != null)
			{
				this.Model.RemoveAllArticulos();
			}
		}

		/// <summary>
		/// Shows the style selector; most other actions hide it again.
		/// </summary>
		private void Estilo_MouseUp(object sender, MouseButtonEventArgs e)
		{
			regionSelectorEstiloFamilia.IsRegionVisible = true;
		}

		/// <summary>
		/// After the model changes the style, every item's visual style is refreshed and
		/// RefreshControles updates the style description. The selector is hidden even when Model
		/// is null.
		/// </summary>
		private void regionSelectorEstiloFamilia_OnEstiloFamiliaSelected(object sender, EstiloFamiliaSelectedEventArgs e)
		{
			if (this.Model != null)
			{
				this.Model.ChangeEstilo(e.EstiloFamilia.Id);
				viewerArticulo.PanelDragDrop.RefreshItemStyle();
				RefreshControles();
			}
			regionSelectorEstiloFamilia.IsRegionVisible = false;
		}

		/// <summary>
		/// Only the first moved entry is sent to the model; moving one item from position 2 to 5
		/// calls ChangePosicionArticulo(2, 5).
		/// </summary>
		private void viewerArticulo_OnItemsPositionChanged(object sender, ItemsPositionChangedEventArgs e)
		{
			if ((this.Model != null) &&
				(e.Items != null) && (e.Items.Count > 0))
			{
				this.Model.ChangePosicionArticulo(e.Items[0].OldPosition, e.Items[0].NewPosition);
			}
		}

		void SourceArticulo_SourceChanged(object sender, DRADEVO.Base.SourceChangedEventArgs e)
		{
			RefreshControles();
		}

		void Source_CurrentChanged(object sender, EventArgs e)
		{
			RefreshControles();
		}

		/// <summary>
		/// Derives two flags from the source: whether Current is an Articulo, and whether
		/// NumeroTotalRegistros is above zero. Disabled controls are dimmed to opacity .17. For
		/// example, three articles with no current one leave remove-all and the style panel
		/// enabled, but remove, image and article-sheet disabled.
		/// </summary>
		private void RefreshControles()
		{
			bool hasCurrentArticulo = false;
			bool hasArticulos = false;

			if ((this.Model != null) && (this.Model.SourceArticulo != null))
			{
				hasCurrentArticulo = (this.Model.SourceArticulo.Current as Articulo) != null;
				hasArticulos = this.Model.SourceArticulo.NumeroTotalRegistros > 0;
			}

			btRemoveArticulo.IsEnabled = hasCurrentArticulo;
			btQuitarTodosArticulos.IsEnabled = hasArticulos;

            EstiloFamilia estilo = this.Model.GetEstiloAutoservicio();
            tbDescripcionEstilo.Text = estilo != null ? estilo.Descripcion : "";

			PanelSelectorImagen.IsEnabled = hasCurrentArticulo;
			PanelSelectorImagen.Opacity = hasCurrentArticulo ? 1 : .17;

			PanelSelectorEstiloAutoservicio.IsEnabled = hasArticulos;
			PanelSelectorEstiloAutoservicio.Opacity = hasArticulos ? 1 : .17;

			// The colour selector mirrors the current article's colour, or is cleared when there
			// is none.
			if (hasCurrentArticulo)
			{
				regionSelectorColor.SeleccionarColor((this.Model.SourceArticulo.Current as Articulo).Color);
			}
			else
			{
				regionSelectorColor.DeseleccionarColor();
			}

			// This button stays disabled whatever the state.
			btShowGeneracionReferencias.IsEnabled = false;
			btShowGeneracionReferencias.Opacity = .17;

			btIrFichaArticulo.IsEnabled = hasCurrentArticulo;
			btIrFichaArticulo.Opacity = hasCurrentArticulo ? 1 : .17;
		}

		/// <summary>
		/// The Contains check keeps the reused selector from being added twice. The handler is
		/// subscribed before the selector is shown.
		/// </summary>
		private void btShowSelectorImagen_Click(object sender, RoutedEventArgs e)
		{
			regionSelectorEstiloFamilia.IsRegionVisible = false;
			if (!CanvasRoot.Children.Contains(this.RegionSelectorImagen as UIElement))
			{
				regionConfiguracionAutoservicio.Visibility = Visibility.Hidden;
				this.RegionSelectorImagen.OnImagenSeleccionada += RegionSelectorImagen_OnImagenSeleccionada;
				CanvasRoot.Children.Add(this.RegionSelectorImagen as UIElement);
				regionSelectorImagen.Show();
			}
		}

		/// <summary>
		/// Unsubscribes and removes the overlay on every outcome; a cancelled selection leaves the
		/// model unchanged. Only the current item's style is refreshed to show the new image.
		/// </summary>
		void RegionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
		{
			this.RegionSelectorImagen.OnImagenSeleccionada -= RegionSelectorImagen_OnImagenSeleccionada;
			regionConfiguracionAutoservicio.Visibility = Visibility.Visible;
			regionSelectorImagen.Hide();
			CanvasRoot.Children.Remove(this.RegionSelectorImagen as UIElement);

			if ((!e.Cancelled) && (this.Model != null))
			{
				this.Model.ChangeImagen(e.Imagen);
				var articulo = (this.Model.SourceArticulo.Current as Articulo);
				if (articulo != null)
				{
					viewerArticulo.PanelDragDrop.RefreshItemStyle(articulo);
				}
			}
		}

		/// <summary>
		/// Passing null to ChangeImagen clears the image, and the current item's style is refreshed
		/// to match.
		/// </summary>
		private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
		{
			if (this.Model != null)
			{
				this.Model.ChangeImagen(null);
				var articulo = (this.Model.SourceArticulo.Current as Articulo);
				if (articulo != null)
				{
					viewerArticulo.PanelDragDrop.RefreshItemStyle(articulo);
				}
			}
		}

		/// <summary>
		/// The model receives the colour's HexCodigo string, not the colour object.
		/// </summary>
		void regionSelectorColor_OnColorSelected(object sender, ColorSelectedEventArgs e)
		{
			if (this.Model != null)
			{
				this.Model.ChangeColor(e.Color.HexCodigo);
			}
		}

		private void btIrFichaArticulo_Click(object sender, RoutedEventArgs e)
		{
			if (this.Model == null)
				return;

			regionSelectorEstiloFamilia.IsRegionVisible = false;

			// The edit overlay is shown only when the model reports that editing started. The
			// region gets this control as DataContext and the edit model taken from Model.
			var iniciado = this.Model.IniciarEdicionArticulo();

			if (iniciado)
			{
				regionConfiguracionAutoservicio.Visibility = Visibility.Hidden;
				this.RegionEdicionArticulo.OnClosed += RegionEdicionArticulo_OnClosed;
				CanvasRoot.Children.Add(this.RegionEdicionArticulo as UIElement);
				this.RegionEdicionArticulo.DataContext = this;
				this.RegionEdicionArticulo.Initialize(this.ModelEdicionArticulo);
			}
		}

		/// <summary>
		/// The field is cleared so that RegionEdicionArticulo builds a new instance next time. The
		/// model finishes editing before the viewer scrolls to the current article.
		/// </summary>
		private void RegionEdicionArticulo_OnClosed(object sender, EventArgs e)
		{
			this.RegionEdicionArticulo.OnClosed -= RegionEdicionArticulo_OnClosed;
			regionConfiguracionAutoservicio.Visibility = Visibility.Visible;
			CanvasRoot.Children.Remove(this.RegionEdicionArticulo as UIElement);
			regionEdicionArticulo = null;
			if (this.Model != null)
			{
				this.Model.FinalizarEdicionArticulo();
				viewerArticulo.PanelDragDrop.ScrollIntoView(this.Model.SourceArticulo.Current);
			}
		}

		private void btnVistaPantallaCompleta_Click(object sender, RoutedEventArgs e)
		{
			// The is test also fails for a null Model, so nothing happens unless the model
			// implements IModelPantallaVentaCompleta.
			if (!(this.Model is IModelPantallaVentaCompleta))
				return;

			regionSelectorEstiloFamilia.IsRegionVisible = false;

			if (!CanvasRoot.Children.Contains(this.RegionPantallaVentaCompleta as UIElement))
			{
				regionConfiguracionAutoservicio.Visibility = Visibility.Hidden;
				this.RegionPantallaVentaCompleta.OnClosed += RegionPantallaVentaCompleta_OnClosed;
				CanvasRoot.Children.Add(this.RegionPantallaVentaCompleta as UIElement);
				this.RegionPantallaVentaCompleta.Initialize(this.Model as IModelPantallaVentaCompleta);
			}
		}

		/// <summary>
		/// Removes the overlay only if it is present, clears the cached region and refreshes the
		/// article source so the viewer shows the current data.
		/// </summary>
		private void RegionPantallaVentaCompleta_OnClosed(object sender, EventArgs e)
		{
			this.RegionPantallaVentaCompleta.OnClosed -= RegionPantallaVentaCompleta_OnClosed;
			if (CanvasRoot.Children.Contains(this.RegionPantallaVentaCompleta as UIElement))
			{
				CanvasRoot.Children.Remove(this.RegionPantallaVentaCompleta as UIElement);
			}
			regionPantallaVentaCompleta = null;
			regionConfiguracionAutoservicio.Visibility = Visibility.Visible;

			this.Model.SourceArticulo.Refresh();
		}

		/// <summary>
		/// Detaches from the model before telling listeners to open the favourites configuration;
		/// the family button below follows the same order.
		/// </summary>
		private void btnConfiguracionFavorito_Click(object sender, RoutedEventArgs e)
		{
			Dispose();
			SendOnConfiguracionFavoritoSelected();
		}

		private void btnConfiguracionFamilia_Click(object sender, RoutedEventArgs e)
		{
			Dispose();
			SendOnConfiguracionFamiliaSelected();
		}

		#endregion
	}
}
