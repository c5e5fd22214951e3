using System;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Atributo de parámetro para un dispositivo
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class Parametro : Attribute
    {
        /// <summary>
        /// Defaults to 0 when a usage does not set Id, so an untagged identifier cannot be told
        /// apart from an explicit 0.
        /// </summary>
        private int FId;
        /// <summary>
        /// Identificador del parámetro
        /// </summary>
        public int Id
        {
            get { return this.FId; }
            // Any int is accepted here, including negatives and duplicates across properties.
            set { FId = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Parametro()
            : base()
        {
        }
    }
}
