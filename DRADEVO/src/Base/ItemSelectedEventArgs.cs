/*
 * Event data for an item selection: the selected value, the point where it happened, an optional
 * panel name, and a flag that handlers can set.
 */
using System;
using System.Windows;

namespace DRADEVO.Base
{
    public class ItemSelectedEventArgs : EventArgs
    {
        #region fields

        private object value;

        private Point position;

        private String nameSelectedPanel;

        #endregion

        /// <summary>
        /// Delegates to the full constructor with an empty panel name.
        /// </summary>
        public ItemSelectedEventArgs(object value, Point position) : this(value, position, "") { }

        public ItemSelectedEventArgs(object value, Point position, String nameSelectedPanel)
        {
            this.value = value;

            this.position = position;

            // A null name becomes String.Empty, so NameSelectedPanel never returns null.
            this.nameSelectedPanel = nameSelectedPanel == null ? String.Empty : nameSelectedPanel;

            this.IsCancelled = false;
        }

        public object Value
        {
            get { return this.value; }
        }

        public Point Position
        {
            get { return this.position; }
        }

        public String NameSelectedPanel
        {
            get { return nameSelectedPanel; }
        }

        /// <summary>
        /// Starts false in both constructors and is the only member a handler can change.
        /// </summary>
        public Boolean IsCancelled { get; set; }
    }
}
