/*
 * Packaging navigator with a visibility flag and a state taken from
 * RegionNavegadorEnvasado.Estado.
 */
namespace DRADEVO.Modules.Venta
{
    public interface IRegionNavegadorEnvasado
    {
        bool IsRegionVisible { get; set; }

        void SetEstado(RegionNavegadorEnvasado.Estado estado);
    }
}
