/*
 * Event data wrapping a list of item position changes. The parameterless constructor supplies a
 * new empty list for callers to fill.
 */
using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public class ItemsPositionChangedEventArgs : EventArgs
    {
        public ItemsPositionChangedEventArgs(List<ItemPositionChanged> items)
        {
            Items = items;
        }

        public ItemsPositionChangedEventArgs()
            : this(new List<ItemPositionChanged>())
        {
        }

        public List<ItemPositionChanged> Items { get; private set; }
    }
}
