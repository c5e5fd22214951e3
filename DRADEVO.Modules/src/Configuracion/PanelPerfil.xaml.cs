/*
 * Sets up a profile panel with description and password inputs, localizing their labels and giving
 * the password box a mask built from "*" and 255, and exposes helpers that move focus to either
 * input.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelPerfil : UserControl
    {
        #region
        public PanelPerfil()
        {
            InitializeComponent();

            tBoxPassword.Mask = HelperString.FillTextWithCharacter("", "*", 255);
            tbDescripcion.Text = Strings.Get("sDescripcion");
            tbPassword.Text = Strings.Get("sPassword");
        }

        public void FocusEntradaDescripcion()
        {
            HelperView.SetFocus(tBoxDescripcion);
        }

        public void FocusEntradaPassword()
        {
            HelperView.SetFocus(tBoxPassword);
        }
        #endregion
    }
}
