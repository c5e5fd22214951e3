/*
 * Shows a presentation's slides in a viewer that can be reordered, and runs the play, new, edit
 * and remove buttons. Initialize binds the control to a model. It moves the CurrentChanged and
 * SourceChanged subscriptions from the old slide source to the new one and picks item styles and
 * sizes from the screen proportion. Both source events lead to RefreshEstadoBotones, so the
 * enabled state of the buttons follows the slide count and the current selection. Reordering saves
 * the model and remove and play call the model, while new and edit are raised as events for the
 * host to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;

namespace DRADEVO.Modules
{
    public partial class FrameSecuenciasPresentacion : UserControl, IFrameSecuenciasPresentacion
    {
    	// Fields
    	private IModelEdicionPresentacion model;

    	// Events
    	public event EventHandler OnSelectorImagenDiapositivaRequiered;
        /// <summary>
        /// Raised by the edit button, which is enabled only while the slide source has a current
        /// item.
        /// </summary>
        public event EventHandler OnEdicionDiapositivaRequiered;

        public FrameSecuenciasPresentacion()
        {
            InitializeComponent();

            // Any outside change of DataContext is replaced with the model given to Initialize, so
            // the bindings keep pointing at that model; before Initialize it is set back to null.
            DataContextChanged += (sender, e) =>
            {
                // cuando cambie el Model se le asigna
                DataContext = model;
            };
            // Every reorder done by dragging in the viewer ends in a save of the model.
            viewerOrdenacionDiapositivas.OnItemsPositionChanged += new ItemsPositionChangedEventHandler(viewerOrdenacionDiapositivas_OnItemsPositionChanged);

            btReproducir.Content = Strings.Get("sReproducir");
            btEditarDiapositiva.Content = Strings.Get("sEditar");
            btBorrarDiapositiva.Content = Strings.Get("sQuitar");
            btNuevaDiapositiva.Content = Strings.Get("sNueva");
        }

        public void Initialize(IModelEdicionPresentacion model)
        {
            // Unsubscribing from the previous source first stops a reinitialized control from
            // refreshing on events of a model it no longer shows.
            if (this.model != null && this.model.SourceDiapositivas != null)
            {
                this.model.SourceDiapositivas.CurrentChanged -= SourceDiapositivas_CurrentChanged;
                this.model.SourceDiapositivas.SourceChanged -= SourceDiapositivas_SourceChanged;
            }

            this.model = model;
            this.DataContext = model;

            if (this.model != null && this.model.SourceDiapositivas != null)
            {
                this.model.SourceDiapositivas.CurrentChanged += new EventHandler(SourceDiapositivas_CurrentChanged);
                this.model.SourceDiapositivas.SourceChanged += new EventHandler<SourceChangedEventArgs>(SourceDiapositivas_SourceChanged);
            }

            // según la proporción de pantalla del model ponemos el estilo adecuado
            if (this.model != null && this.model.CurrentPresentacion != null)
            {
                // Item sizes keep the frame ratio at a fixed width of 218: 218 x 164 is close to
                // 4:3 (218 / 4 * 3 = 163.5) and 218 x 122.625 is exactly 16:9 (218 / 16 * 9). Any
                // other proportion leaves the styles, size and resolution text as they were.
                switch (this.model.CurrentPresentacion.ProporcionPantalla)
                {
                    case ProporcionPantalla.Normal4x3:
                        {
                            viewerOrdenacionDiapositivas.ItemStyle = (Style)this.FindResource("StyleDiapositiva4x3");
                            viewerOrdenacionDiapositivas.ItemEmptyStyle = (Style)this.FindResource("StyleEmptyDiapositiva4x3");
                            viewerOrdenacionDiapositivas.ItemSize = new Size(218, 164);

                            tbResolucionRecomendada.Text = Strings.Get("sResolucionRecomendadaDisplay4x3");
                        }
                        break;
                    case ProporcionPantalla.Panoramico16x9:
                        {
                            viewerOrdenacionDiapositivas.ItemStyle = (Style)this.FindResource("StyleDiapositivaPanoramica");
                            viewerOrdenacionDiapositivas.ItemEmptyStyle = (Style)this.FindResource("StyleEmptyDiapositivaPanoramica");
                            viewerOrdenacionDiapositivas.ItemSize = new Size(218, 122.625);

                            tbResolucionRecomendada.Text = Strings.Get("sResolucionRecomendadaDisplayPanoramico");
                        }
                        break;
                }
            }
            // Runs even when the proportion matched no case, so the buttons follow the new model
            // at once.
            RefreshEstadoBotones();
        }

        private void SourceDiapositivas_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            RefreshEstadoBotones();
        }

        private void SourceDiapositivas_CurrentChanged(object sender, EventArgs e)
        {
            RefreshEstadoBotones();
        }

        /// <summary>
        /// Play needs at least one slide in total, and remove and edit need a current slide. With
        /// no model or source the buttons keep whatever state they had.
        /// </summary>
        private void RefreshEstadoBotones()
        {
            if (model == null || model.SourceDiapositivas == null)
                return;
            btReproducir.IsEnabled = model.SourceDiapositivas.NumeroTotalRegistros > 0;
            btBorrarDiapositiva.IsEnabled = model.SourceDiapositivas.Current != null;
            btEditarDiapositiva.IsEnabled = model.SourceDiapositivas.Current != null;
        }

        /// <summary>
        /// Any move reported by the viewer is saved at once through Guardar, with no confirmation
        /// step.
        /// </summary>
        private void viewerOrdenacionDiapositivas_OnItemsPositionChanged(object sender, ItemsPositionChangedEventArgs e)
        {
            if (model != null)
                model.Guardar();
        }

        private void btNuevaDiapositiva_Click(object sender, RoutedEventArgs e)
        {
            SendOnSelectorImagenDiapositivaRequiered();
        }

        private void btBorrarDiapositiva_Click(object sender, RoutedEventArgs e)
        {
            if (model != null)
                model.RemoveDiapositiva();
        }

        private void btEditarDiapositiva_Click(object sender, RoutedEventArgs e)
        {
            SendOnEdicionDiapositivaRequiered();
        }

        private void btReproducir_Click(object sender, RoutedEventArgs e)
        {
            if (model != null)
                model.Reproducir();
        }

        /// <summary>
        /// Both Send helpers check for subscribers first, so with none attached the click does
        /// nothing.
        /// </summary>
        private void SendOnSelectorImagenDiapositivaRequiered()
        {
            if (OnSelectorImagenDiapositivaRequiered != null) OnSelectorImagenDiapositivaRequiered(this, new EventArgs());
        }

        private void SendOnEdicionDiapositivaRequiered()
        {
            if (OnEdicionDiapositivaRequiered != null) OnEdicionDiapositivaRequiered(this, new EventArgs());
        }
    }
}
