/*
 * Contract, extending IFicha, that adds ElementoTiquet items by element-type id and removes them,
 * and exposes a read-only CurrentPlantilla and its SourceElementos.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IFichaPlantillaTiquet : IFicha
    {
        ElementoTiquet AddElemento(int idTipoElemento);
        void RemoveElemento(ElementoTiquet elemento);
        PlantillaTiquet CurrentPlantilla { get; }
        SourceElementosPlantillaTiquet SourceElementos { get; }
    }
}
