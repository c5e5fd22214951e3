using System;

namespace DRADEVO.Model
{
    /// <summary>
    /// Resultado de un paso de inicializacion: Ok es false si algun paso ha fallado.
    /// </summary>
    public class InicializacionCompletedEventArgs : EventArgs
    {
        public InicializacionCompletedEventArgs(bool ok)
        {
            this.Ok = ok;
        }

        public bool Ok { get; private set; }
    }
}
