using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Filtro de artículos por familia. Cada instancia tiene su propio Id, para reconocer la última
    /// consulta pedida.
    /// </summary>
    public class FiltroArticulo : IFiltro
    {
        public FiltroArticulo()
        {
            this.Id = Guid.NewGuid();
        }

        public Guid Id { get; private set; }

        public int? IdFamilia { get; set; }

        public int? IdSeccionFamilia { get; set; }

        public bool IncluirImagen { get; set; }

        public bool IncluirReferencias { get; set; }

        public bool OrdenarPorPosicion { get; set; }

        public bool VerDescatalogados { get; set; }

        /// <summary>
        /// 0 o menos: sin límite de filas.
        /// </summary>
        public int TopArticulos { get; set; }
    }
}
