using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Texto completo recibido por el control de teclado (sin el retorno de carro final).
    /// </summary>
    public class TextInputEventArgs : EventArgs
    {
        public TextInputEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
