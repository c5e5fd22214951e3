/*
 * Event arguments whose Cancel flag, false by default, lets a handler veto creating a new record.
 */
using System;

namespace DRADEVO.Controls
{
    public class CreateNewRecordRequieredEventArgs : EventArgs
    {
        public CreateNewRecordRequieredEventArgs()
        {
            Cancel = false;
        }

        public bool Cancel { get; set; }
    }
}
