/*
 * Holds visibility, enabled and popup flags for layout regions, keyed by id. Setters and queries
 * on an unknown id are ignored or return false rather than throwing. Popups can be hidden all at
 * once, optionally sparing one id.
 */
using System.Collections.Generic;

namespace DRADEVO.Modules.Venta
{
    public class LayoutList : Dictionary<int, LayoutItem>
    {
        /// <summary>
        /// A duplicate id keeps the first entry and its isPopup flag. New items start enabled, and
        /// IsVisible is not set here.
        /// </summary>
        public void AddItem(int id, bool isPopup)
        {
            if (!this.ContainsKey(id))
            {
                this.Add(id, new LayoutItem() { Id = id, IsPopup = isPopup, IsEnabled = true });
            }
        }

        public void SetVisible(int id, bool value)
        {
            if (this.ContainsKey(id))
            {
                this[id].IsVisible = value;
            }
        }

        public void SetEnabled(int id, bool value)
        {
            if (this.ContainsKey(id))
            {
                this[id].IsEnabled = value;
            }
        }

        public bool IsRegionVisible(int id)
        {
            return this.ContainsKey(id) && this[id].IsVisible;
        }

        public bool IsRegionEnabled(int id)
        {
            return this.ContainsKey(id) && this[id].IsEnabled;
        }

        public bool IsPopup(int id)
        {
            return this.ContainsKey(id) && this[id].IsPopup;
        }

        public void HidePopups()
        {
            // Only item flags change inside the loop, never the dictionary itself, so the
            // enumeration stays valid.
            foreach (LayoutItem item in this.Values)
            {
                if (item.IsPopup && item.IsVisible)
                {
                    item.IsVisible = false;
                }
            }
        }

        public void HidePopupsWithException(int exceptionId)
        {
            foreach (LayoutItem item in this.Values)
            {
                if (item.IsPopup && item.Id != exceptionId && item.IsVisible)
                {
                    item.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Returns false when the list is empty or holds no visible popup.
        /// </summary>
        public bool IsAnyPopupVisible()
        {
            foreach (LayoutItem item in this.Values)
            {
                if (item.IsPopup && item.IsVisible)
                    return true;
            }
            return false;
        }
    }
}
