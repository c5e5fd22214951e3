/*
 * Carries the edited item and field name when a field edit finishes; Cancel starts false and has
 * only a private setter.
 */
using System;

namespace DRADEVO.Controls
{
    public class FieldEditionFinishedEventArgs : EventArgs
    {
        public FieldEditionFinishedEventArgs(object item, String fieldName)
        {
            Item = item;
            FieldName = fieldName;
            Cancel = false;
        }

        
        public object Item { get; private set; }
        public string FieldName { get; private set; }
        public bool Cancel { get; private set; }


    }
}
