/*
 * Declares a country picker over a CollectionViewSource. The chain runs from continent to country
 * to region, and Finalizar returns a Region. The getters read the current country and region.
 */
using DRADEVO.Entities;
using System.Windows.Data;

namespace DRADEVO.Model
{
    public interface IModelSeleccionPais
    {
        CollectionViewSource Paises { get; }

        void Inicializar();
        Region Finalizar();

        void SeleccionarContinente(int idContinente);
        void SeleccionarPais(Pais pais);
        void SeleccionarRegion(Region region);

        Pais GetPaisSeleccionado();
        Region GetRegionSeleccionada();
    }

}
