/*
 * Marks a property with an integer Id, at most once per property, and overriding members inherit
 * it.
 */
using System;

namespace DRADEVO.Base
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class Parametro : Attribute 
    {
        private int FId;
        public int Id
        {
            get { return FId; }
            set { FId = value; }
        }

    }
}
