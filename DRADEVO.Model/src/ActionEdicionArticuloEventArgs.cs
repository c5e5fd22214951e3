/*
 * Event data carrying a single ActionEdicionArticulo value, fixed at construction and readable
 * through Action.
 */
using System;

using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ActionEdicionArticuloEventArgs : EventArgs
    {
        public ActionEdicionArticuloEventArgs(ActionEdicionArticulo action)
        {
            this.Action = action;
        }

        public ActionEdicionArticulo Action { get; private set; }
    }
}
