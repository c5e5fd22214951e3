using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    /// <summary>
    /// Configurations are keyed by Guid, unlike articles, which use int. Insert and Update are
    /// separate calls rather than one Save.
    /// </summary>
    public interface IDataServiceCodigoBarras
    {
        /// <summary>
        /// Devuelve el identificador de un artículo a partir de su código barras.
        /// </summary>
        /// <param name="codBarras">Código de barras del artículo</param>
        int GetIdArticuloByCodBarras(string codBarras);

        IList<ConfigCodigoBarras> GetCodigosBarras(FiltroConfigCodigoBarras filtro);
        ConfigCodigoBarras GetCodigoBarrasById(Guid idCodigoBarras);

        void InsertCodigoBarras(ConfigCodigoBarras codBarras);
        void UpdateCodigoBarras(ConfigCodigoBarras codBarras);
        void DeleteCodigoBarras(ConfigCodigoBarras codBarras);
    }
}
