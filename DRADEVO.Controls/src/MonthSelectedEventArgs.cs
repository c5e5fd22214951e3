/*
 * Event data holding one DateTime, set once in the constructor and read-only afterwards, for a
 * selected month.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    public class MonthSelectedEventArgs : EventArgs
    {
        public MonthSelectedEventArgs(DateTime date)
        {
            this.MonthSelected = date;
        }
        public DateTime MonthSelected { get; private set; }
    }
}
