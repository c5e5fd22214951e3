/*
 * Event data that carries one IComando, set in the constructor and only readable afterwards
 * through Comando; a null command is stored as given.
 */
using System;
using System.Windows;

namespace DRADEVO.Base
{
    public class ComandoSelectedEventArgs : EventArgs
    {
        #region fields

        private IComando comando;

        #endregion

        public ComandoSelectedEventArgs(IComando comando)
        {
            this.comando = comando;
        }

        public IComando Comando
        {
            get { return this.comando; }
        }
    }
}
