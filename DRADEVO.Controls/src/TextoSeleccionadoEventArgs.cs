/*
 * Carries the text Entrada holds when Intro is pressed on BalloonEntradaIP.
 */
using System;
namespace DRADEVO.Controls
{
    public class TextoSeleccionadoEventArgs : EventArgs
    {
        public TextoSeleccionadoEventArgs(string texto)
        {
            Texto = texto;
        }

        public string Texto { get; private set; }
    }
}
