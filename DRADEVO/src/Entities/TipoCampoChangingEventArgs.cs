using System.ComponentModel;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Aviso de cambio de TipoCampo antes de aplicarlo; Cancel lo deja sin cambiar.
    /// </summary>
    public class TipoCampoChangingEventArgs : CancelEventArgs
    {
        public TipoCampoChangingEventArgs(short currentTipoCampo, short newTipoCampo)
        {
            CurrentTipoCampo = currentTipoCampo;
            NewTipoCampo = newTipoCampo;
        }

        public short CurrentTipoCampo { get; private set; }
        public short NewTipoCampo { get; private set; }
    }
}
