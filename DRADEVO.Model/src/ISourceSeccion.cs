/*
 * Virtual source of sections with a FiltroSeccion, filled by LoadSecciones and kept current by
 * adding and removing single sections.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceSeccion : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        FiltroSeccion Filtro { get; }

        void LoadSecciones();

        void AddSeccion(Seccion seccion);
        void RemoveSeccion(Seccion seccion);
    }

}
