/*
 * Virtual source of self-service items: Load fills it, single and bulk adds, removal, index lookup
 * and id checks keep it current, and Clear and Refresh reset or update it.
 */
using DRADEVO.Base;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface ISourceArticuloAutoservicio : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        void Load();

        void AddArticulo(DRADEVO.Entities.Articulo articulo);

        void AddArticulos(IList<DRADEVO.Entities.Articulo> articulos);

        void RemoveArticulo(DRADEVO.Entities.Articulo articulo);

        DRADEVO.Entities.Articulo GetArticuloAt(int index);
        bool ExistsArticulo(int idArticulo);

        void Clear();

        void Refresh();
    }
}
