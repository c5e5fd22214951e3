/*
 * Carries one date, fixed at construction, as the payload of a date-selection event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    public class DateSelectedEventArgs: EventArgs
    {
        public DateSelectedEventArgs(DateTime date)
        {
            this.DateSelected = date;
        }

        public DateTime DateSelected { get; private set; }
    }

}
