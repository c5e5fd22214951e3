/*
 * Virtual source of one section's favourite items. Load takes the section, and favourites are
 * added, removed, read by index or checked by id. Refresh updates the source.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceFavorito : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        void Load(int idSeccion);

        void AddFavorito(Articulo articulo);
        void RemoveFavorito(Articulo articulo);
        Articulo GetFavoritoAt(int index);
        bool ExistsFavorito(int idArticulo);

        void Refresh();
    }
}
