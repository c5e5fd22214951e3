/*
 * Wraps a quote viewer so that each record exposes a single editable text field, and re-raises the
 * viewer's activity as two events of its own. The constructor blocks creation of new records,
 * registers the field "tBoxCotizacion" and subscribes to the navigator and to key presses.
 * Pressing Enter formats and refocuses that field and then raises OnTeclaEnterPulsada. The end of
 * an edit raises OnEdicionCotizacionFinalizada. The field name has to match in AddField,
 * SetFocusEdicionCotizacion and the lookup in the key handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using System.Windows.Input;

namespace DRADEVO.Modules.Configuracion
{
    public partial class FrameEdicionCotizacionMoneda : UserControl
    {
        #region Events
        public event EventHandler<EventArgs> OnEdicionCotizacionFinalizada;
        public event EventHandler<TeclaPulsadaEventArgs> OnTeclaEnterPulsada;
        #endregion

        #region Methods
        public FrameEdicionCotizacionMoneda()
        {
            InitializeComponent();

            viewerCotizaciones.FieldNavigator.CanCreateNewRecord = false;
            viewerCotizaciones.FieldNavigator.AddField("", "tBoxCotizacion", TypeControl.TextBox);
            viewerCotizaciones.FieldNavigator.OnEditionFinished += FieldNavigator_OnEditionFinished;
            viewerCotizaciones.OnKeyPressed += viewerCotizaciones_OnKeyPressed;
        }

        public void SetFocusEdicionCotizacion()
        {
            viewerCotizaciones.SetFocusToField("tBoxCotizacion");
        }

        public void SetVirtualKeyboard(IVirtualKeyboard virtualKeyboard)
        {
            viewerCotizaciones.VirtualKeyboard = virtualKeyboard;
        }
        #endregion

        #region Private Methods
        void viewerCotizaciones_OnKeyPressed(object sender, TeclaPulsadaEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The text box is looked up by name on each Enter. If it is not found, formatting
                // is skipped but the Enter event is still raised.
                TextBoxExtended tBoxCotizacion = DRADEVO.Base.HelperView.GetChildByName(viewerCotizaciones, "tBoxCotizacion", false) as TextBoxExtended;

                if (tBoxCotizacion != null)
                {
                    tBoxCotizacion.FormatText();
                    DRADEVO.Base.HelperView.SetFocus(tBoxCotizacion, true);
                }

                SendOnTeclaEnterPulsada();
            }
        }

        private void FieldNavigator_OnEditionFinished(object sender, FieldEditionFinishedEventArgs e)
        {
            SendOnEdicionCotizacionFinalizada();
        }

        private void SendOnEdicionCotizacionFinalizada()
        {
            if(OnEdicionCotizacionFinalizada != null)
            {
                OnEdicionCotizacionFinalizada(this, new EventArgs());
            }
        }

        private void SendOnTeclaEnterPulsada()
        {
            if (OnTeclaEnterPulsada != null)
            {
                // Always reports Return with empty text, whatever the viewer's original event
                // carried.
                OnTeclaEnterPulsada(this, new TeclaPulsadaEventArgs(Key.Return, ""));
            }
        }
        #endregion
    }
}
