/*
 * A database server instance entity whose typed Equals and GetHashCode use only NombreInstancia,
 * compared case-sensitively. Version and IsLocal are ignored, and a null name or null other
 * throws.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class ServidorSQL : Entidad, IEquatable<ServidorSQL>
    {
        public String NombreInstancia { get; set; }
        public String Version { get; set; }
        public Boolean IsLocal { get; set; }

        public bool Equals(ServidorSQL other)
        {
            return NombreInstancia.Equals(other.NombreInstancia);
        }

        public override int GetHashCode()
        {
            return NombreInstancia.GetHashCode();
        }
    }
}
