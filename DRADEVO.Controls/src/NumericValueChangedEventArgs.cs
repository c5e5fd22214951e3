/*
 * Event data holding the previous and the new integer value of a changing number, both set once in
 * the constructor and read-only afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    public class NumericValueChangedEventArgs : EventArgs
    {
        public NumericValueChangedEventArgs(int oldValue, int newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
        public int OldValue { get; private set; }
        public int NewValue { get; private set; }
    }
}
