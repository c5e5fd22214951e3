/*
 * Describes a family style selector with settable visibility and arrow position. It raises an
 * event when a style is chosen.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionSelectorEstiloFamilia : IRegion
    {
        Boolean IsRegionVisible { get; set; }
        PosicionFlecha PosicionFlecha { get; set; }
        event EventHandler<EstiloFamiliaSelectedEventArgs> OnEstiloFamiliaSelected;
    }
}
