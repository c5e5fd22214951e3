/*
 * Describes a price-change region that is initialized from a Tarifa, a Familia and an integer list
 * named articulos.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionCambioPrecios : IRegion
    {
        void Initialize(Tarifa tarifa, Familia familia, IList<int> articulos);
        event ClosedEventHandler OnClosed;
    }
}
