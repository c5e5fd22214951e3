/*
 * Virtual source of families for a section, nullable in LoadFamilias and GetIdPrimeraFamilia; it
 * also selects a family by id and returns one by position.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceFamilia : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        FiltroFamilia Filtro { get; }

        void LoadFamilias(int? idSeccion);

        int GetIdPrimeraFamilia(int? idSeccion);

        void SeleccionarFamilia(int idFamilia);

        Familia GetFamilia(int posicion);
        void Clear();
    }
}
