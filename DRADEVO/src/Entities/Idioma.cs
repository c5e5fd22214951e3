/*
 * Language entity with an id, a culture name and a description.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class Idioma : Entidad
    {
        public int Id { get; set; }
        public string Cultura { get; set; }
        public string Descripcion { get; set; }

        /// <summary>
        /// Compares after ToLower, so case is ignored. The result is false when either side is null
        /// or empty, even when both are.
        /// </summary>
        public bool IsCulturaEquals(String cultura)
        {
            bool ret = false;
            if (!String.IsNullOrEmpty(this.Cultura) && !String.IsNullOrEmpty(cultura))
                ret = this.Cultura.ToLower().Equals(cultura.ToLower());
            return ret;
        }
    }
}
