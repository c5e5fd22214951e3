/*
 * Carries a category of article-editing failure together with a text message, so a caller can
 * catch it and branch on Type.
 */
using System;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class EdicionArticuloException:Exception
    {
        public EdicionArticuloException() { }
        public EdicionArticuloException(TypeEdicionArticuloException type, string message)
        {
            Type = type;
            Message = message;
        }
        public TypeEdicionArticuloException Type { get; set; }
        public string Message { get; set; }

    }

}
