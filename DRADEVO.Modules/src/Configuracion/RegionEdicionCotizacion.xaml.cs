/*
 * Lets the user edit currency quotes three at a time. Initialize creates the model and binds it.
 * It then binds three quote frames to consecutive entries of Model.CotizacionesMoneda, starting at
 * Model.IndexCotizacionMoneda, and the arrow buttons page through them via the model's Move
 * methods. All frames share one on-screen keyboard; a finished edit in any frame saves the model,
 * and Enter moves focus down the frames or pages on from the third. Closing from the title bar
 * calls Finalizar, and when the model raises OnEdicionFinalizada the control detaches it, clears
 * its DataContext and raises OnClosed.
 */
using DRADEVO.Controls;
using DRADEVO.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for RegionEdicionCotizacion.xaml
    /// </summary>
    public partial class RegionEdicionCotizacion : UserControl, IRegionEdicionCotizacion
    {
        /// <summary>
        /// Page size: how many quote frames are shown at once, when the arrows appear, and how far
        /// a forward move may go.
        /// </summary>
        private const int NUMERO_MONEDAS_VISIBLES = 3;
        
        public RegionEdicionCotizacion()
        {
            InitializeComponent();
            BarraTitulo.OnClose += BarraTitulo_OnClose;

            // Keeps the control bound to its own model: any other DataContext pushed in, such as
            // one inherited from a parent, is replaced by Model. Before Initialize and after
            // teardown, Model is null, so null is forced; the second change then matches Model and
            // stops.
            this.DataContextChanged += (sender, e) =>
            {
                if (Model != e.NewValue)
                {
                    DataContext = Model;
                }
            };


            // Gives the first frame focus each time the control is loaded, as well as at the end
            // of Initialize.
            this.Loaded += (sender, e) =>
            {
                frameCotizacion1.SetFocusEdicionCotizacion();
            };

            // All three frames type through the same on-screen keyboard.
            frameCotizacion1.SetVirtualKeyboard(teclado);
            frameCotizacion2.SetVirtualKeyboard(teclado);
            frameCotizacion3.SetVirtualKeyboard(teclado);

            frameCotizacion1.OnEdicionCotizacionFinalizada += FrameCotizacion_OnEdicionCotizacionFinalizada;
            frameCotizacion2.OnEdicionCotizacionFinalizada += FrameCotizacion_OnEdicionCotizacionFinalizada;
            frameCotizacion3.OnEdicionCotizacionFinalizada += FrameCotizacion_OnEdicionCotizacionFinalizada;

            // Enter in any frame goes to one handler, which tells the frames apart by sender.
            frameCotizacion1.OnTeclaEnterPulsada += FrameCotizacion_OnTeclaEnterPulsada;
            frameCotizacion2.OnTeclaEnterPulsada += FrameCotizacion_OnTeclaEnterPulsada;
            frameCotizacion3.OnTeclaEnterPulsada += FrameCotizacion_OnTeclaEnterPulsada;

            BarraTitulo.Titulo = Recursos.Strings.Get("sCotizaciones");

            btCambiarMonedaReferencia.Content = Recursos.Strings.Get("sCambiarMonedaReferencia");
            tbTituloMondeaDefecto.Text = Recursos.Strings.Get("sMonedaDefecto");
        }

        #region Interface IRegionEdicionCotizacion

        /// <summary>
        /// Null until Initialize and again after the model reports the edit finished; the button
        /// and save handlers check it before use.
        /// </summary>
        public IModelEdicionCotizacion Model { get; private set; }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// The model is created, bound and subscribed before Inicializar runs, so a later finish
        /// reaches this control. Frames are refreshed and filled only when Inicializar returns
        /// true; either way the result is returned to the caller.
        /// </summary>
        public bool Initialize()
        {
            Model = new ModelEdicionCotizacion();
            DataContext = Model;
            Model.OnEdicionFinalizada += Model_OnEdicionFinalizada;

            bool bRes = Model.Inicializar();
            if(bRes)
            {
                RefreshVisibility();
                AsignarCotizacionesMoneda(Model.IndexCotizacionMoneda);
            } 

            frameCotizacion1.SetFocusEdicionCotizacion();

            return bRes;
        }

        #endregion
        
        #region Eventos del Modelo

        /// <summary>
        /// Unsubscribes and drops the model before raising OnClosed, so the closed control holds no
        /// model and later button clicks and saves do nothing.
        /// </summary>
        private void Model_OnEdicionFinalizada(object sender, EventArgs e)
        {
            if(Model != null)
            {
                Model.OnEdicionFinalizada -= Model_OnEdicionFinalizada;
                Model = null;
            }
            DataContext = null;
            SendOnClosed();
        }

        #endregion

        #region Eventos BarraTitulo

        /// <summary>
        /// Close only calls Finalizar; teardown and OnClosed follow in Model_OnEdicionFinalizada
        /// when the model raises OnEdicionFinalizada.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if(Model != null)
                Model.Finalizar();
        }
                
        #endregion

        #region Privates

        /// <summary>
        /// Shows one frame per quote, up to three, and shows the arrows only when there are more
        /// than three quotes; with no model or no quotes everything collapses. For example, 2
        /// quotes show frames 1 and 2 with no arrows, and 5 quotes show all frames and both arrows.
        /// </summary>
        private void RefreshVisibility()
        {
            if (Model != null && Model.CotizacionesMoneda != null  && Model.CotizacionesMoneda.Count > 0)
            {
                btEditarCotizacionesAnteriorMoneda.Visibility = Model.CotizacionesMoneda.Count > NUMERO_MONEDAS_VISIBLES ? Visibility.Visible : Visibility.Collapsed;
                btEditarCotizacionesSiguienteMoneda.Visibility = Model.CotizacionesMoneda.Count > NUMERO_MONEDAS_VISIBLES ? Visibility.Visible : Visibility.Collapsed;
                frameCotizacion1.Visibility = Model.CotizacionesMoneda.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                frameCotizacion2.Visibility = Model.CotizacionesMoneda.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                frameCotizacion3.Visibility = Model.CotizacionesMoneda.Count > 2 ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                btEditarCotizacionesAnteriorMoneda.Visibility = Visibility.Collapsed;
                btEditarCotizacionesSiguienteMoneda.Visibility = Visibility.Collapsed;
                frameCotizacion1.Visibility = Visibility.Collapsed;
                frameCotizacion2.Visibility = Visibility.Collapsed;
                frameCotizacion3.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Binds the frames to quotes index, index+1 and index+2; a position past the end is
        /// skipped, so that frame keeps its earlier binding. Each arrow is enabled and fully opaque
        /// only when it can move: with 5 quotes and index 2, previous is on (2 &gt; 0) and next is
        /// off (2 + 3 is not below 5).
        /// </summary>
        private void AsignarCotizacionesMoneda(int index)
        {
            if(Model != null)
            {
                if (index < Model.CotizacionesMoneda.Count)
                {
                    frameCotizacion1.DataContext = Model.CotizacionesMoneda[index];
                }
                if (index + 1 < Model.CotizacionesMoneda.Count)
                {
                    frameCotizacion2.DataContext = Model.CotizacionesMoneda[index + 1];
                }
                if (index + 2 < Model.CotizacionesMoneda.Count)
                {
                    frameCotizacion3.DataContext = Model.CotizacionesMoneda[index + 2];
                }

                btEditarCotizacionesAnteriorMoneda.IsEnabled = index > 0;
                btEditarCotizacionesSiguienteMoneda.IsEnabled = index + NUMERO_MONEDAS_VISIBLES < Model.CotizacionesMoneda.Count;
                btEditarCotizacionesAnteriorMoneda.Opacity = index > 0 ? 1.0 : 0.17;
                btEditarCotizacionesSiguienteMoneda.Opacity = (index + NUMERO_MONEDAS_VISIBLES) < Model.CotizacionesMoneda.Count ? 1.0 : 0.17;
            }
        }
        
        private void btCambiarMonedaReferencia_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                Model.CambiarMonedaReferencia();
            }
        }

        #endregion

        #region Botones

        /// <summary>
        /// Frames are rebound only when the model reports that the index moved.
        /// </summary>
        private void btEditarCotizacionesAnteriorMoneda_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                if (Model.MovePreviousMoneda())
                {
                    AsignarCotizacionesMoneda(Model.IndexCotizacionMoneda);
                }
            }
        }

        private void btEditarCotizacionesSiguienteMoneda_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                // The page size goes to the model with the move; frames are rebound only when it
                // reports a move.
                if (Model.MoveNextMoneda(NUMERO_MONEDAS_VISIBLES))
                {
                    AsignarCotizacionesMoneda(Model.IndexCotizacionMoneda);
                }
            }
        }

        private void FrameCotizacion_OnTeclaEnterPulsada(object sender, TeclaPulsadaEventArgs e)
        {
            if (Model == null && Key.Return == e.Key) return;


            // Enter walks focus from frame 1 to 2 to 3; from frame 3 it pages forward once and
            // keeps focus on frame 3 with its rebound quote.
            if (sender == frameCotizacion1)
            {
                frameCotizacion2.SetFocusEdicionCotizacion();
            }
            else if (sender == frameCotizacion2)
            {
                frameCotizacion3.SetFocusEdicionCotizacion();
            }
            else if(sender == frameCotizacion3)
            {
                if (Model.MoveNextMoneda(NUMERO_MONEDAS_VISIBLES))
                {
                    AsignarCotizacionesMoneda(Model.IndexCotizacionMoneda);
                    frameCotizacion3.SetFocusEdicionCotizacion();
                }
            }
        }

        #endregion

        #region Interface IRegionCotizaciones

        /// <summary>
        /// Any frame finishing an edit saves through the model.
        /// </summary>
        private void FrameCotizacion_OnEdicionCotizacionFinalizada(object sender, EventArgs e)
        {
            if(Model != null)
            {
                Model.Guardar();
            }
        }
        #endregion
        #region Eventos
        // *****************************************************
        // EVENTOS
        // *****************************************************
        public event EventHandler<EventArgs> OnClosed;
        /// <summary>
        /// Raised once the model has finished and been detached.
        /// </summary>
        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        #endregion

    }
}
