/*
 * Contract with Load returning a list of Tienda, a read-only Tiendas property, and Save.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IGestorDataTienda
    {
        List<Tienda> Load();
        List<Tienda> Tiendas { get; }
        void Save();
    }
}
