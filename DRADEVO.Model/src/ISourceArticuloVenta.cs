/*
 * Virtual source of sale-screen items, loaded per section and family with an optional style, or as
 * a section's self-service items.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceArticuloVenta : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        void LoadArticulosFamilia(int idSeccion, int idFamilia, short? idEstilo);

        void LoadArticulosAutoservicio(int idSeccion);
    }

}
