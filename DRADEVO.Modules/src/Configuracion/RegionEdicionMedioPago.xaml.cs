/*
 * Hosts the edit form for a payment method (MedioPago) and connects its toolbar, title bar and
 * image picker to an IModelEdicionMedioPago that Initialize creates. User actions go to the model
 * (Nuevo, Borrar, QuitarImagen, AsignarImagen). Closing from the title bar only asks the model to
 * Finalizar; the region releases its model and raises OnClosed when the model reports
 * OnEdicionFinalizada. Choosing an image hides the form panel and shows a lazily created image
 * selector on CanvasRoot, then restores the panel when the selector reports a result. Initialize
 * must run before the form can act, since every handler skips its work while the model is null.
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
	/// Interaction logic for RegionEdicionMedioPago.xaml
	/// </summary>
	public partial class RegionEdicionMedioPago : UserControl, IRegionEdicionMedioPago
    {
        #region Variables
	    
        /// <summary>
        /// Created on the first image request and reused after that. It is added to CanvasRoot and
        /// removed again around each selection, and it is disposed only in Dispose.
        /// </summary>
        private IRegionSelectorImagen regionSelectorImagen;

        #endregion
        #region Constructors

        public RegionEdicionMedioPago()
        {
            this.InitializeComponent();
            
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.ToolBarFichaMedioPago.ComandoSelected += new ComandoSelectedEventHandler(ToolBarFichaMedioPago_ComandoSelected);
            this.ToolBarFichaMedioPago.Comandos = new ComandosFichaMedioPago();

            // Keeps the control bound to its own model: any other DataContext, such as one
            // inherited from a parent, is replaced with ModelEdicionMedioPago. A null model equals
            // a null new value, so clearing the DataContext after the model has been dropped
            // neither loops nor rebinds.
            this.DataContextChanged += (sender, e) =>
            {
                if (e.NewValue != this.ModelEdicionMedioPago)
                {
                    this.DataContext = this.ModelEdicionMedioPago;
                }
            };

            this.Loaded += (sender, e) =>
            {
                HelperView.SetFocus(this.tBoxDescripcion);
            };

            this.BarraTitulo.Titulo = Strings.Get("sMedioPago");
            this.tbImagen.Text = Strings.Get("sImagen");
            this.tbDescripcion.Text = Strings.Get("sDescripcion");
            this.chkIsMetalico.Content = Strings.Get("sEsMedioPagoMetalico");
            this.chkIsACredito.Content = Strings.Get("sEsMedioPagoACredito");
            this.chkAdmiteCambio.Content = Strings.Get("sAdmiteCambio");
        }

        #endregion
        #region IRegionEdicionMedioPago

        public IModelEdicionMedioPago ModelEdicionMedioPago { get; private set; }

        /// <summary>
        /// Creates a new model on each call and subscribes to its end-of-edit event before Editar
        /// loads the payment method. The model is assigned before DataContext is set, so the
        /// DataContextChanged guard accepts it.
        /// </summary>
        public void Initialize(MedioPago medioPago)
        {
            this.ModelEdicionMedioPago = new ModelEdicionMedioPago();
            this.ModelEdicionMedioPago.OnEdicionFinalizada += new EventHandler<EventArgs>(ModelEdicionMedioPago_OnEdicionFinalizada);
            this.ModelEdicionMedioPago.Editar(medioPago);

            this.DataContext = this.ModelEdicionMedioPago;
            HelperView.SetFocus(this.tBoxDescripcion);
        }

        /// <summary>
        /// Detaches from the model and disposes the image selector, nulling each reference
        /// afterwards. A second call finds both references null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.ModelEdicionMedioPago != null)
            {
                this.ModelEdicionMedioPago.OnEdicionFinalizada -= new EventHandler<EventArgs>(ModelEdicionMedioPago_OnEdicionFinalizada);
                this.ModelEdicionMedioPago = null;
            }

            if (this.regionSelectorImagen != null)
            {
                this.regionSelectorImagen.Dispose();
                this.regionSelectorImagen = null;
            }
        }

        /// <summary>
        /// Ends the edit. The model is dropped before DataContext is cleared, because while the
        /// model is still set the DataContextChanged guard would bind it again. OnClosed is raised
        /// last, so listeners see a control that is no longer bound.
        /// </summary>
        private void ModelEdicionMedioPago_OnEdicionFinalizada(object sender, EventArgs e)
        {
            if (this.ModelEdicionMedioPago != null)
            {
                this.ModelEdicionMedioPago.OnEdicionFinalizada -= new EventHandler<EventArgs>(ModelEdicionMedioPago_OnEdicionFinalizada);
                this.ModelEdicionMedioPago = null;
            }

            this.DataContext = null;
            this.SendOnClosed();
        }

        /// <summary>
        /// Nothing is torn down here; the region closes only when the model raises
        /// OnEdicionFinalizada, which is handled above.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.ModelEdicionMedioPago != null)
            {
                this.ModelEdicionMedioPago.Finalizar();
            }
        }

        private void ToolBarFichaMedioPago_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            // Command id 1 starts a new payment method and returns focus to the description box.
            // Id 2 deletes through the model. Any other id is ignored.
            switch (e.Comando.Id)
            {
                case 1:
                    if (this.ModelEdicionMedioPago != null)
                    {
                        this.ModelEdicionMedioPago.Nuevo();
                        HelperView.SetFocus(this.tBoxDescripcion);
                    }
                    break;
                case 2:
                    if (this.ModelEdicionMedioPago != null)
                    {
                        this.ModelEdicionMedioPago.Borrar();
                    }                    
                    break;
            }
        }
        #endregion
        #region Subscripciones a eventos del control

        private void Imagen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.ShowSelectorImagenes();
        }

        private void btSeleccionarImagen_Click(object sender, RoutedEventArgs e)
        {
            this.ShowSelectorImagenes();
        }

        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if (this.ModelEdicionMedioPago != null)
            {
                this.ModelEdicionMedioPago.QuitarImagen();
            }
        }

        /// <summary>
        /// Hides the edit panel and overlays the selector. The selection handler is attached on
        /// each call and detached in regionSelectorImagen_OnImagenSeleccionada, so each opening
        /// delivers one result. The Contains check keeps the same element from being added to
        /// CanvasRoot twice.
        /// </summary>
        private void ShowSelectorImagenes()
        {
            this.RegionMedioPago.Visibility = Visibility.Collapsed;

            if (this.regionSelectorImagen == null)
            {
                this.regionSelectorImagen = new RegionSelectorImagen();
            }
            this.regionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(regionSelectorImagen_OnImagenSeleccionada);

            if (!this.CanvasRoot.Children.Contains(this.regionSelectorImagen as UIElement))
            {
                this.CanvasRoot.Children.Add(this.regionSelectorImagen as UIElement);
            }

            this.regionSelectorImagen.Show();
        }

        /// <summary>
        /// Reverses ShowSelectorImagenes: the panel is made visible, the handler detached, and the
        /// selector removed and hidden. Only a non-cancelled result with a live model stores the
        /// chosen file's full path on the model.
        /// </summary>
        private void regionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            this.RegionMedioPago.Visibility = Visibility.Visible;

            this.regionSelectorImagen.OnImagenSeleccionada -= new EventHandler<ImagenSelectedEventArgs>(regionSelectorImagen_OnImagenSeleccionada);
            if (this.CanvasRoot.Children.Contains(this.regionSelectorImagen as UIElement))
            {
                this.CanvasRoot.Children.Remove(this.regionSelectorImagen as UIElement);
            }

            this.regionSelectorImagen.Hide();

            if (!e.Cancelled && this.ModelEdicionMedioPago != null)
            {
                this.ModelEdicionMedioPago.AsignarImagen(e.Imagen.FullName);
            }
        }
        #endregion
        #region IRegionEdicionMedioPago

        /// <summary>
        /// Raised once the edit has finished and the control has released its model; see
        /// ModelEdicionMedioPago_OnEdicionFinalizada.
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
