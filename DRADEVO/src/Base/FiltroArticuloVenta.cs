/*
 * Filter for articles by IdFamilia, IdEstilo and IdSeccionFamilia; each instance gets a new Guid
 * Id that only the class itself can set.
 */
using System;

namespace DRADEVO.Base
{
    public class FiltroArticuloVenta : IFiltro
    {
        public FiltroArticuloVenta()
        {
            Id = Guid.NewGuid();
        }
        public Guid Id { get; private set; }
        
        public int IdFamilia { get; set; }

        public short? IdEstilo { get; set; }

        public int IdSeccionFamilia { get; set; }
    }
}
