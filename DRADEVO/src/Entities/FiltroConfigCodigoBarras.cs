/*
 * Filter holding two optional strings, Texto and Tipo; it counts as empty when both are null or
 * empty, and Clear restores that state by setting both to null.
 */
using DRADEVO.Base;

namespace DRADEVO.Entities
{

    public class FiltroConfigCodigoBarras : IFiltro
    {
        public string Texto { get; set; }
        public string Tipo { get; set; }

        public void Clear()
        {
            this.Texto = null;
            this.Tipo = null;
        }

        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(this.Texto) &&
                    string.IsNullOrEmpty(this.Tipo);
            }
        }
    }
}
