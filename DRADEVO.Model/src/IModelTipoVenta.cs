/*
 * Gives access to sale types: Initialize and Free bracket use of Source and Ficha, and direct
 * lookups return all types or one by id.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelTipoVenta
    {
        void Initialize();
        void Free();

        ISourceTipoVenta Source { get; }
        IFichaTipoVenta Ficha { get; }

        IList<TipoVenta> GetAllTiposVenta();

        TipoVenta GetTipoVenta(int idTipoVenta);
    }
}
