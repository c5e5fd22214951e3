/*
 * Holds one option of a radio group for data binding: a numeric value, a description text, and
 * enabled and selected flags. The three other setters raise SendPropertyChanged with the property
 * name only when the value differs.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    public class RadioItem : NotifyPropertyClass
    {
        /// <summary>
        /// Plain auto-property; unlike the others, assigning it calls no SendPropertyChanged.
        /// </summary>
        public Int16 Value { get; set; }

        private string description = "";

        public string Description
        {
            get { return this.description; }
            set { if (this.description != value) { this.description = value; SendPropertyChanged("Description"); } }
        }

        private bool isEnabled = true;

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set { if (this.isEnabled != value) { this.isEnabled = value; SendPropertyChanged("IsEnabled"); } }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { if (this.isSelected != value) { this.isSelected = value; SendPropertyChanged("IsSelected"); } }
        }

    }


}
