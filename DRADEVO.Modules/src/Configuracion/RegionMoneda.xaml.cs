/*
 * Hosts the currency (Moneda) edit form: description, initials, decimals and a list of coin
 * pieces, each with an amount and an image. Initialize creates an IModelEdicionMoneda and binds
 * it. For a new currency it first opens a library selector, where the user can pick library
 * currencies or start a blank one. Two overlay regions, an image selector and the library
 * selector, are created lazily, placed on CanvasRoot while in use and disposed in Dispose. The
 * amount box is filled from the model's current piece through SourcePiezas.CurrentChanged and
 * written back on keyboard exit. Closing goes through the model's Finalizar, and teardown plus
 * OnClosed happen in the OnEdicionFinalizada handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
	/// <summary>
	/// Interaction logic for RegionMoneda.xaml
	/// </summary>
	public partial class RegionMoneda : UserControl, IRegionMoneda
    {
        #region Variables

        /// <summary>
        /// Set when Initialize opens the library selector for a new currency; cancelling that first
        /// selection ends the whole edit. It is cleared after any library result, so later
        /// cancellations only return to the form.
        /// </summary>
        private bool isRegionInicializadaMonedaNueva;
        /// <summary>
        /// Records which target the open image selector serves: true for the currency image, false
        /// for the current piece's image.
        /// </summary>
        private bool isSeleccionImagenMoneda;

        #endregion
        #region Constructors

        public RegionMoneda()
        {
            this.InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.ToolBarFichaMoneda.ComandoSelected += new ComandoSelectedEventHandler(ToolBarFichaMoneda_ComandoSelected);
            this.ToolBarFichaMoneda.Comandos = new ComandosFichaMoneda();

            // Forces DataContext back to the control's own model whenever anything else is
            // assigned. A null model matches a null value, so clearing DataContext after the model
            // has been dropped is not undone.
            this.DataContextChanged += (sender, e) =>
            {
                if (e.NewValue != this.ModelEdicionMoneda)
                {
                    this.DataContext = this.ModelEdicionMoneda;
                }
            };
            this.Loaded += (sender, e) =>
            {
                HelperView.SetFocus(this.tBoxDescripcion);
            };

            this.BarraTitulo.Titulo = Strings.Get("sMoneda");
            this.tbImagen.Text = Strings.Get("sImagen");
            this.tbDescripcion.Text = Strings.Get("sDescripcion");
            this.chkMostrarInicialesDelante.Content = Strings.Get("sMostrarInicialesDelante");
            this.tbDecimales.Text = Strings.Get("sNumeroDecimales");
            this.tbIniciales.Text = Strings.Get("sIniciales");
            this.tbImporte.Text = Strings.Get("sImporte");
            this.btAddPiezaMoneda.Content = Strings.Get("sAddPieza");
            this.btRemovePiezaMoneda.Content = Strings.Get("sBorrarPieza");
            this.btSeleccionarImagenPiezaMoneda.Content = Strings.Get("sAsignarImagen");
            this.btQuitarImagenPiezaMoneda.Content = Strings.Get("sQuitarImagen");
        }

        #endregion
        #region IRegionMoneda

        public IModelEdicionMoneda ModelEdicionMoneda { get; private set; }

        public IRegionSelectorImagen RegionSelectorImagen { get; private set; }

        public IRegionSeleccionMonedaLibreria RegionSeleccionMonedaLibreria { get; private set; }

        /// <summary>
        /// Binds the new model before Editar runs. It subscribes to piece changes only if Editar
        /// leaves a SourcePiezas view; without one, the amount box is never refreshed from the
        /// model. moneda must be non-null because IsNew is read from it. A new currency goes
        /// straight to the library selector instead of focusing the description.
        /// </summary>
        public void Initialize(Moneda moneda)
        {
            this.ModelEdicionMoneda = new ModelEdicionMoneda();
            this.DataContext = this.ModelEdicionMoneda;
            this.ModelEdicionMoneda.OnEdicionFinalizada += new EventHandler<EventArgs>(ModelEdicionMoneda_OnEdicionFinalizada);
            this.ModelEdicionMoneda.Editar(moneda);

            if (this.ModelEdicionMoneda.SourcePiezas != null)
            {
                this.ModelEdicionMoneda.SourcePiezas.CurrentChanged += new EventHandler(SourcePiezas_CurrentChanged);
            }

            if (moneda.IsNew)
            {
                this.isRegionInicializadaMonedaNueva = true;
                this.ShowSelectorMonedasLibreria();
            }
            else
            {
                this.isRegionInicializadaMonedaNueva = false;
                HelperView.SetFocus(this.tBoxDescripcion);
            }
        }

        /// <summary>
        /// Removes both model subscriptions before dropping the model, in the same way Dispose
        /// does. The amount box is reset to "0" so a later Initialize starts clean. The model is
        /// nulled before DataContext is cleared, so the DataContextChanged guard does not rebind
        /// it.
        /// </summary>
        private void ModelEdicionMoneda_OnEdicionFinalizada(object sender, EventArgs e)
        {
            this.isRegionInicializadaMonedaNueva = false;

            if (this.ModelEdicionMoneda != null)
            {
                this.ModelEdicionMoneda.OnEdicionFinalizada -= new EventHandler<EventArgs>(ModelEdicionMoneda_OnEdicionFinalizada);
                if (this.ModelEdicionMoneda.SourcePiezas != null)
                {
                    this.ModelEdicionMoneda.SourcePiezas.CurrentChanged -= new EventHandler(SourcePiezas_CurrentChanged);
                }
                this.ModelEdicionMoneda = null;
            }

            this.tBoxImportePieza.UnMaskedText = "0";
            this.DataContext = null;
            this.SendOnClosed();
        }

        /// <summary>
        /// Only asks the model to finish; the region itself closes in
        /// ModelEdicionMoneda_OnEdicionFinalizada.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.ModelEdicionMoneda != null)
            {
                this.ModelEdicionMoneda.Finalizar();
            }
        }

        /// <summary>
        /// Any exception from disposing either overlay is swallowed. The finally blocks null each
        /// reference, so the rest of the cleanup still runs. DataContext is cleared last, after the
        /// model is null, so the guard leaves it empty.
        /// </summary>
        public void Dispose()
        {
            this.isRegionInicializadaMonedaNueva = false;

            if (this.ModelEdicionMoneda != null)
            {
                this.ModelEdicionMoneda.OnEdicionFinalizada -= new EventHandler<EventArgs>(ModelEdicionMoneda_OnEdicionFinalizada);
                if (this.ModelEdicionMoneda.SourcePiezas != null)
                {
                    this.ModelEdicionMoneda.SourcePiezas.CurrentChanged -= new EventHandler(SourcePiezas_CurrentChanged);
                }
                this.ModelEdicionMoneda = null;
            }

            if (this.RegionSelectorImagen != null)
            {
                try
                {
                    this.RegionSelectorImagen.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.RegionSelectorImagen = null;
                }
            }

            if (this.RegionSeleccionMonedaLibreria != null)
            {
                try
                {
                    this.RegionSeleccionMonedaLibreria.Dispose();
                }
                catch
                {
                }
                finally
                {
                    this.RegionSeleccionMonedaLibreria = null;
                }
            }

            this.DataContext = null;
        }

        #endregion
        #region Events subscriptions

        private void ToolBarFichaMoneda_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            // Command id 1 reopens the library selector; cancelling it ends the edit only while
            // isRegionInicializadaMonedaNueva is still set. Id 2 deletes through the model. Any
            // other id is ignored.
            switch (e.Comando.Id)
            {
                case 1:
                    this.ShowSelectorMonedasLibreria();
                    break;
                case 2:
                    if (this.ModelEdicionMoneda != null)
                    {
                        this.ModelEdicionMoneda.Borrar();
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the typed amount to the current piece. If converting the unmasked text throws, 0m
        /// is sent instead. If the model rejects the value (CambiarImportePieza returns false),
        /// focus stays in the box so the user can correct it.
        /// </summary>
        private void ImportePieza_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            if (this.ModelEdicionMoneda != null)
            {
                decimal importe = 0.0m;      
                try
                {
                    importe = HelperString.ConvertToDecimal(this.tBoxImportePieza.UnMaskedText);
                }
                catch
                {
                    importe = 0.0m;
                }

                bool done = this.ModelEdicionMoneda.CambiarImportePieza(importe);
                if (!done)
                {
                    HelperView.SetFocus(this.tBoxImportePieza);
                }
            }
        }

		/// <summary>
		/// Copies the model's current piece into the amount box, because the box is filled here
		/// rather than by binding. With no current piece the box shows "0". With a current piece,
		/// its Importe is shown and focus moves to the box.
		/// </summary>
		private void SourcePiezas_CurrentChanged(object sender, EventArgs e)
		{
			if (this.ModelEdicionMoneda == null || this.ModelEdicionMoneda.SourcePiezas == null)
            {
                return;
            }

            var piezaMoneda = this.ModelEdicionMoneda.SourcePiezas.Current as PiezaMoneda;
            if (piezaMoneda != null)
			{
                this.tBoxImportePieza.UnMaskedText = piezaMoneda.Importe.ToString();
                HelperView.SetFocus(this.tBoxImportePieza, true);
			}
            else
            {
                this.tBoxImportePieza.UnMaskedText = (0m).ToString();
            }
		}

        /// <summary>
        /// After NuevaPieza, scrolls whichever item the piece view now holds as current into view
        /// in the piece panel. The null check covers models that have no piece view.
        /// </summary>
        private void btAddPiezaMoneda_Click(object sender, RoutedEventArgs e)
        {
            if (this.ModelEdicionMoneda != null)
            {
                this.ModelEdicionMoneda.NuevaPieza();

                HelperView.SetFocus(this.tBoxImportePieza);

                if (this.ModelEdicionMoneda.SourcePiezas != null)
                {
                    var piezaMoneda = this.ModelEdicionMoneda.SourcePiezas.Current as PiezaMoneda;
                    this.viewerPiezas.PanelDragDrop.ScrollIntoView(piezaMoneda);
                }
            }
        }

        private void btRemovePiezaMoneda_Click(object sender, RoutedEventArgs e)
        {
            if (this.ModelEdicionMoneda != null)
            {
                this.ModelEdicionMoneda.BorrarPieza();
                HelperView.SetFocus(this.tBoxImportePieza);  
            }
        }

        private void btSeleccionarImagenPiezaMoneda_Click(object sender, RoutedEventArgs e)
        {
            this.ShowSelectorImagen(false);
        }

        private void btQuitarImagenPiezaMoneda_Click(object sender, RoutedEventArgs e)
        {
            if (this.ModelEdicionMoneda != null)
            {
                this.ModelEdicionMoneda.QuitarImagenPieza();
            }
        }

        #endregion
        #region Subscripciones a eventos del control

        private void btSeleccionarImagen_Click(object sender, RoutedEventArgs e)
        {
            this.ShowSelectorImagen(true);
        }

        private void Imagen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.ShowSelectorImagen(true);
        }

        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if (this.ModelEdicionMoneda != null)
            {
                this.ModelEdicionMoneda.QuitarImagen();
            }
        }

        /// <summary>
        /// The flag is stored before the selector opens, so the selection handler knows where the
        /// image goes. The handler is attached on each opening and detached when the result
        /// arrives. The Contains check keeps the overlay from being added to CanvasRoot twice.
        /// </summary>
        private void ShowSelectorImagen(bool isSeleccionImagenMoneda)
        {
            this.isSeleccionImagenMoneda = isSeleccionImagenMoneda;
            this.RegionEdicionMoneda.Visibility = Visibility.Collapsed;

            if (this.RegionSelectorImagen == null)
            {
                this.RegionSelectorImagen = new RegionSelectorImagen();
            }
            this.RegionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(regionSelectorImagen_OnImagenSeleccionada);

            if (!this.CanvasRoot.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                this.CanvasRoot.Children.Add(this.RegionSelectorImagen as UIElement);
            }

            this.RegionSelectorImagen.Show();
        }

        /// <summary>
        /// Restores the form and removes the overlay whether or not the user cancelled. Only a
        /// non-cancelled result reaches the model. The chosen file's full path goes to the currency
        /// image, or to the current piece when isSeleccionImagenMoneda is false.
        /// </summary>
        private void regionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            this.RegionEdicionMoneda.Visibility = Visibility.Visible;

            this.RegionSelectorImagen.OnImagenSeleccionada -= new EventHandler<ImagenSelectedEventArgs>(regionSelectorImagen_OnImagenSeleccionada);
            if (this.CanvasRoot.Children.Contains(this.RegionSelectorImagen as UIElement))
            {
                this.CanvasRoot.Children.Remove(this.RegionSelectorImagen as UIElement);
            }

            if (!e.Cancelled && this.ModelEdicionMoneda != null)
            {
                if (this.isSeleccionImagenMoneda)
                {
                    this.ModelEdicionMoneda.AsignarImagen(e.Imagen.FullName);
                }
                else
                {
                    this.ModelEdicionMoneda.AsignarImagenPieza(e.Imagen.FullName);
                }
            }
        }
        #endregion
        #region Seleccion de monedas de libreria

        /// <summary>
        /// Inicializar runs on every opening, so the selector starts afresh each time. The result
        /// handler is attached afterwards and removed when a result arrives.
        /// </summary>
        private void ShowSelectorMonedasLibreria()
        {
            this.RegionEdicionMoneda.Visibility = Visibility.Collapsed;

            if (this.RegionSeleccionMonedaLibreria == null)
            {
                this.RegionSeleccionMonedaLibreria = new RegionSeleccionMonedaLibreria();
            }

            if (!this.CanvasRoot.Children.Contains(this.RegionSeleccionMonedaLibreria as UIElement))
            {
                this.CanvasRoot.Children.Add(this.RegionSeleccionMonedaLibreria as UIElement);
            }

            this.RegionSeleccionMonedaLibreria.Inicializar();
            this.RegionSeleccionMonedaLibreria.OnMonedasLibreriaSeleccionadas += new EventHandler<MonedasLibreriaSelectedEventArgs>(RegionSeleccionMonedaLibreria_OnMonedasLibreriaSeleccionadas);
        }

        /// <summary>
        /// Focus returns to the description whatever the outcome. A confirmed result resets the
        /// amount box to "0", then either creates a blank currency (CrearNuevaMoneda) or inserts
        /// the chosen library currencies. A cancellation ends the edit only for the selector that
        /// Initialize opened for a new currency; once the flag is cleared, a cancellation just
        /// returns to the form. The flag is cleared at the end in every case.
        /// </summary>
        private void RegionSeleccionMonedaLibreria_OnMonedasLibreriaSeleccionadas(object sender, MonedasLibreriaSelectedEventArgs e)
        {
            this.RegionEdicionMoneda.Visibility = Visibility.Visible;

            this.RegionSeleccionMonedaLibreria.OnMonedasLibreriaSeleccionadas -= new EventHandler<MonedasLibreriaSelectedEventArgs>(RegionSeleccionMonedaLibreria_OnMonedasLibreriaSeleccionadas);
            if (this.CanvasRoot.Children.Contains(this.RegionSeleccionMonedaLibreria as UIElement))
            {
                this.CanvasRoot.Children.Remove(this.RegionSeleccionMonedaLibreria as UIElement);
            }

            HelperView.SetFocus(this.tBoxDescripcion);

            if (this.ModelEdicionMoneda != null)
            {
                if (!e.IsCancelled)
                {
                    this.tBoxImportePieza.UnMaskedText = "0";
                    if (e.CrearNuevaMoneda)
                    {
                        this.ModelEdicionMoneda.Nueva();
                    }
                    else
                    {
                        this.ModelEdicionMoneda.InsertarMonedasFromLibreria(e.MonedasSeleccionadas);
                    }
                }
                else if (this.isRegionInicializadaMonedaNueva)
                {
                    this.ModelEdicionMoneda.Finalizar();
                }
            }
            
            this.isRegionInicializadaMonedaNueva = false;
        }
        #endregion

        #region IRegionMoneda

        /// <summary>
        /// Raised after the edit has finished and the model has been released; see
        /// ModelEdicionMoneda_OnEdicionFinalizada.
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;

        private void SendOnClosed()
        {
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }
        #endregion
    }
}
