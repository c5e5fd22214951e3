using System;

namespace DRADEVO.Controls
{
    public class FieldNavigationAction
    {
        public enum TypeAction
        {
            EditField, 
            EditPreviousRegister,
            EditNextRegister, 
            EditLastRegister,
            ConfirmEdition,
            None,
            // Names the other parts use: Move edits the field named in Field, Exit leaves the key alone.
            Move = EditField,
            Exit = None
        }

        /// <summary>
        /// Default state is no action and an empty field name, so Field is never null unless a
        /// caller sets it.
        /// </summary>
        public FieldNavigationAction()
        {
            Action = TypeAction.None;
            Field = "";
        }

        public FieldNavigationAction(TypeAction action, string field)
        {
            Action = action;
            Field = field;
        }

        public TypeAction Action { get; set; }
        public string Field { get; set; }
    }

}
