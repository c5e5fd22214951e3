/*
 * Two event argument types with values fixed at construction. FieldClickedEventArgs carries a
 * field name, its TypeControl and the related item. PaginadorPaginaSelectedEventArgs carries one
 * page number. Both expose read-only properties for handlers.
 */
using System;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    public class FieldClickedEventArgs : EventArgs
    {
        public FieldClickedEventArgs(String fieldName, TypeControl typeControl, object item)
        {
            this.FieldName = fieldName;
            this.TypeControl = typeControl;
            this.Item = item;
        }

        public String FieldName { get; private set; }
        public TypeControl TypeControl { get; private set; }

        public object Item { get; private set; }
    }      

    public class PaginaSelectedEventArgs : EventArgs
    {
        int paginaSelected;

        public PaginaSelectedEventArgs(int paginaSelected)
		{
			this.paginaSelected = paginaSelected;
		}

        public int PaginaSelected
        {
            get { return paginaSelected; }
        }
    }
}
