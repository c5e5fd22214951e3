using System.ComponentModel;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Cambio de tipo de un campo de ficha de trazabilidad, antes de aplicarse: Cancel lo anula.
    /// </summary>
    public class TipoCampoChangingEventArgs : CancelEventArgs
    {
        public TipoCampoChangingEventArgs(int currentTipoCampo, int newTipoCampo)
        {
            this.CurrentTipoCampo = currentTipoCampo;
            this.NewTipoCampo = newTipoCampo;
        }

        public int CurrentTipoCampo { get; private set; }
        public int NewTipoCampo { get; private set; }
    }
}
