using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    public interface IInputFechaTeclado
    {
        DateTime GetFecha();
    }

    public class InputFechaTecladoFinishedEventArgs : EventArgs
    {
        public InputFechaTecladoFinishedEventArgs(DateTime fecha)
        {
            Fecha = fecha;
        }

        /// <summary>
        /// Fecha tecleada; DateTime.MinValue si no es una fecha válida.
        /// </summary>
        public DateTime Fecha { get; private set; }
    }

    /// <summary>
    /// Entrada de una fecha con el teclado, en el formato corto de la cultura actual. Intro termina
    /// la edición y avisa con OnEditionFinished.
    /// </summary>
    public class InputFechaTeclado : UserControl, IInputFechaTeclado
    {
        private readonly TextBox tbFecha = new TextBox { MinWidth = 150, FontSize = 20 };

        public InputFechaTeclado()
        {
            tbFecha.PreviewKeyDown += tbFecha_PreviewKeyDown;
            Content = tbFecha;
        }

        public event EventHandler<InputFechaTecladoFinishedEventArgs> OnEditionFinished;

        public void SetFecha(DateTime fecha)
        {
            tbFecha.Text = fecha.ToString("d", CultureInfo.CurrentCulture);
        }

        public DateTime GetFecha()
        {
            DateTime fecha;
            return DateTime.TryParse(tbFecha.Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out fecha) ? fecha : DateTime.MinValue;
        }

        public void SetKeyBoardFocus()
        {
            tbFecha.Focus();
            tbFecha.SelectAll();
        }

        /// <summary>
        /// Empieza a teclear una fecha nueva con el dígito pulsado.
        /// </summary>
        public void StartEdicionFecha(int digito)
        {
            tbFecha.Text = digito.ToString();
            tbFecha.Focus();
            tbFecha.CaretIndex = tbFecha.Text.Length;
        }

        private void tbFecha_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (OnEditionFinished != null)
                    OnEditionFinished(this, new InputFechaTecladoFinishedEventArgs(GetFecha()));
            }
        }
    }
}
