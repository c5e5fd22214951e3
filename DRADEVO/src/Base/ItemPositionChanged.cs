namespace DRADEVO.Base
{
    /// <summary>
    /// Elemento movido de posición en una lista ordenable por arrastre.
    /// </summary>
    public class ItemPositionChanged
    {
        public object Item { get; set; }
        public int OldPosition { get; set; }
        public int NewPosition { get; set; }
    }
}
