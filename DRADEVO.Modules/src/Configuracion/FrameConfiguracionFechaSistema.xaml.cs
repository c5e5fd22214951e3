/*
 * Lets the user set the system hour and minutes through a numeric entry balloon, with the control
 * bound to an IModelFechaSistema. Call Inicializar before Show, because Show and the balloon
 * handler use the model without a null check. A number picked for the hour goes to HoraSistema and
 * moves focus to the minutes box. A number picked for the minutes goes to MinutosSistema and hides
 * the frame. Dispose clears the model, and after that the focus handlers stop refreshing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DRADEVO.Model;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para FrameConfiguracionFechaSistema.xaml
    /// </summary>
    public partial class FrameConfiguracionFechaSistema : UserControl, IFrameConfiguracionFechaSistema
    {
        #region Members

        #endregion

        #region Constructors

        public FrameConfiguracionFechaSistema()
        {
            InitializeComponent();

            BalloonEntradaNumerica.NumeroSeleccionado += new NumeroSeleccionadoEventHandler(BalloonEntradaNumerica_NumeroSeleccionado);
            // Keeps DataContext fixed to the model: any other value assigned from outside is
            // replaced at once. Once Dispose has set both to null, the two values match and
            // nothing is reassigned.
            DataContextChanged += delegate(object sender,DependencyPropertyChangedEventArgs e)
            {
                if (e.NewValue != model)
                    DataContext = model;
            };
        }

        #endregion

        #region Properties
        private IModelFechaSistema model;

        #endregion

        #region Methods
        #region Internal Methods
        public void Inicializar(IModelFechaSistema model)
        {
            this.model = model;
            DataContext = this.model;

            // Refreshes so the bound hour and minute properties show current values from the
            // moment the model is attached.
            this.model.RefreshPropiedadesHoraMinutos();
        }

        public void Dispose()
        {
            model = null;
            DataContext = null;
        }

        public void Show()
        {
            Visibility = System.Windows.Visibility.Visible;

            // Entry always starts at the hour field, which is then followed by the minutes field
            // in the balloon handler.
            DRADEVO.Base.HelperView.SetFocus(tBoxHora, true);

            model.RefreshPropiedadesHoraMinutos();
        }

        public void Hide()
        {
            Visibility = System.Windows.Visibility.Hidden;

            // Closes the balloon as well, otherwise it would stay open after the frame is hidden.
            BalloonEntradaNumerica.Hide();
        }
        #endregion

        #region Event Handlers
        private void BalloonEntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            // The balloon does not say which field it serves, so the focused text box's Name picks
            // the target property.
            TextBox txtBox = Keyboard.FocusedElement as TextBox;

            if (txtBox != null && !string.IsNullOrEmpty(txtBox.Name))
                switch (txtBox.Name)
                {
                    case "tBoxHora":
                        // A cancelled or empty hour leaves HoraSistema unchanged, but focus still
                        // moves on to the minutes box in every case.
                        if (!e.Cancelado && !e.IsEmptyValue)
                            model.HoraSistema = (int)e.Value;

                        DRADEVO.Base.HelperView.SetFocus(tBoxMinuto);
                        break;

                    case "tBoxMinuto":
                        // A cancelled minutes entry does nothing and keeps the frame open. An
                        // empty but accepted value leaves MinutosSistema unchanged and still hides
                        // the frame.
                        if (!e.Cancelado)
                        {
                            if (!e.IsEmptyValue)
                                model.MinutosSistema = (int)e.Value;

                            Hide();
                        }
                        break;
                }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Refreshes only while a model is set, so a focus change after Dispose does nothing.
            if (model != null)
                model.RefreshPropiedadesHoraMinutos();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The balloon is reopened each time either box gains focus, so tabbing back into a
            // field brings entry back.
            BalloonEntradaNumerica.ShowInput();

            if (model != null)
                model.RefreshPropiedadesHoraMinutos();
        }
        #endregion
        #endregion
    }
}
