using System;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Tecla pulsada en un teclado (físico o de pantalla) y el texto que produce, vacío cuando la
    /// tecla no escribe nada.
    /// </summary>
    public class TeclaPulsadaEventArgs : EventArgs
    {
        public TeclaPulsadaEventArgs(Key key, string textoPulsado)
        {
            Key = key;
            TextoPulsado = textoPulsado;
        }

        public Key Key { get; private set; }
        public string TextoPulsado { get; private set; }
    }
}
