/*
 * Article search region that can be cleared and told whether to allow creating articles, reporting
 * a selected article or its closing.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IRegionBusquedaArticulo : IRegion
    {
        bool CanCreateArticulo { get; set; }

        void Clear();

        event EventHandler OnClosed;
        event EventHandler<ArticuloSeleccionadoEventArgs> OnArticuloSeleccionado;
    }
}
