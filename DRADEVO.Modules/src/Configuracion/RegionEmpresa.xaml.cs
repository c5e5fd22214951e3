/*
 * Edits the company record through a bound edit model. The constructor fills the labels from
 * localized strings, and Inicializar must be called before any editing, because it creates the
 * model, binds it as DataContext and initializes it. Changes are saved when a text box is left by
 * keyboard and again when the view closes. Choosing a logo hides the editing region and places a
 * shared image selector on the canvas, and the selection event restores the region. Closing saves,
 * removes and disposes the selector, clears the DataContext and then raises OnClosed.
 */
using DRADEVO.Base;
using DRADEVO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para RegionEmpresa.xaml
    /// </summary>
    public partial class RegionEmpresa : UserControl, IRegionEmpresa
    {
        public RegionEmpresa()
        {
            this.InitializeComponent();
            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            // Focus is requested on every Loaded, in addition to the request made in Inicializar.
            this.Loaded += (sender, e) => DRADEVO.Base.HelperView.SetFocus(this.tBoxNombre, true);
            this.BarraTitulo.Titulo = Recursos.Strings.Get("sEmpresa");
            this.tbNombre.Text = Recursos.Strings.Get("sNombre");
            this.tbIdFiscal.Text = Recursos.Strings.Get("sIdentificadorFiscal");
            this.tbDireccion.Text = Recursos.Strings.Get("sDireccion");
            this.tbCodigoPostal.Text = Recursos.Strings.Get("sCodigoPostal");
            this.tbPoblacion.Text = Recursos.Strings.Get("sPoblacion");
            this.tbProvincia.Text = Recursos.Strings.Get("sProvincia");
            this.tbTelefono.Text = Recursos.Strings.Get("sTelefono");
            this.tbEmail.Text = Recursos.Strings.Get("sEmail");
            this.tbLogo.Text = Recursos.Strings.Get("sLogo");
        }

        #region Properties

        /// <summary>
        /// Null before Inicializar and after close, which is why every handler checks it before
        /// saving or changing the logo.
        /// </summary>
        public IModelEdicionEmpresa Model { get; private set; }

        private IRegionSelectorImagen regionSelectorImagen;
        /// <summary>
        /// Creates the selector on first access. The close path reads the field instead, so closing
        /// never builds a selector just to dispose it.
        /// </summary>
        public IRegionSelectorImagen RegionSelectorImagen
        {
            get
            {
                if (this.regionSelectorImagen == null)
                {
                    this.regionSelectorImagen = new RegionSelectorImagen();
                }

                return this.regionSelectorImagen;
            }
        }
        #endregion
        #region Public methods

        public void Inicializar()
        {
            this.Model = new ModelEdicionEmpresa();
            this.DataContext = this.Model;
            // Subscribed after the assignment above, so that first assignment does not reach the
            // guard handler.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(RegionEmpresa_DataContextChanged);

            this.Model.Inicializar();
            DRADEVO.Base.HelperView.SetFocus(this.tBoxNombre, true);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Anulo el DataContext al cerrar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Model != null)
            {
                // Pending edits are saved before the model is dropped.
                this.Model.Guardar();
                this.Model = null;
            }

            if (this.regionSelectorImagen != null)
            {
                // The selector may still be on the canvas if the view is closed while an image is
                // being chosen.
                if (this.CanvasRoot.Children.Contains(this.regionSelectorImagen as UIElement)) this.CanvasRoot.Children.Remove(this.regionSelectorImagen as UIElement);
                this.regionSelectorImagen.Dispose();
                this.regionSelectorImagen = null;
            }

            // Unsubscribing before clearing means the guard handler cannot push the null
            // assignment back to a model.
            this.DataContextChanged -= new DependencyPropertyChangedEventHandler(RegionEmpresa_DataContextChanged);
            this.DataContext = null;
            this.SendOnClosed();
        }

        private void RegionEmpresa_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any outside change of DataContext is reverted to Model, so the bindings stay on the
            // edit model while the view is open.
            if (e.NewValue != this.Model) this.DataContext = this.Model;
        }

        private void TextBox_OnExitPorTeclado(object sender, DRADEVO.Controls.TeclaPulsadaEventArgs e)
        {
            if (this.Model != null) this.Model.Guardar();
        }

        private void btSeleccionarImagen_Click(object sender, RoutedEventArgs e)
        {
            this.ShowSelectorImagenes();
        }

        private void btQuitarImagen_Click(object sender, RoutedEventArgs e)
        {
            if (this.Model != null) this.Model.QuitarLogo();
        }

        private void Logo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.ShowSelectorImagenes();
        }

        private void ShowSelectorImagenes()
        {
            // The handler is attached on each show and detached in the selection handler, so one
            // show yields exactly one notification.
            this.RegionEdicionEmpresa.Visibility = Visibility.Hidden;
            this.RegionSelectorImagen.OnImagenSeleccionada += new EventHandler<ImagenSelectedEventArgs>(RegionSelectorImagen_OnImagenSeleccionada);

            if (!this.CanvasRoot.Children.Contains(this.RegionSelectorImagen as UIElement)) this.CanvasRoot.Children.Add(this.RegionSelectorImagen as UIElement);
            this.RegionSelectorImagen.Show();
        }

        private void RegionSelectorImagen_OnImagenSeleccionada(object sender, ImagenSelectedEventArgs e)
        {
            // The selector is hidden and removed from the canvas but kept in the field, so the
            // next show reuses the same instance.
            this.RegionSelectorImagen.Hide();
            this.RegionEdicionEmpresa.Visibility = Visibility.Visible;
            this.RegionSelectorImagen.OnImagenSeleccionada -= new EventHandler<ImagenSelectedEventArgs>(RegionSelectorImagen_OnImagenSeleccionada);

            if (this.CanvasRoot.Children.Contains(this.RegionSelectorImagen as UIElement)) this.CanvasRoot.Children.Remove(this.RegionSelectorImagen as UIElement);

            // A cancelled selection leaves the logo unchanged; otherwise the model receives the
            // full path of the chosen image.
            if (!e.Cancelled && this.Model != null) this.Model.AsignarLogo(e.Imagen.FullName);
        }

        #endregion

        #region IRegionEmpresa

        /// <summary>
        /// OnClosed.
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;

        /// <summary>
        /// Send OnClosed.
        /// </summary>
        private void SendOnClosed()
        {
            // Raised last, after the model and selector have been released.
            if (this.OnClosed != null) this.OnClosed(this, new EventArgs());
        }

        #endregion
    }
}
