using System;

namespace DRADEVO.Controls
{
    public class UnMaskedTextChangedEventArgs : EventArgs
    {
        public UnMaskedTextChangedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; private set; }
        public string NewValue { get; private set; }
    }
}
