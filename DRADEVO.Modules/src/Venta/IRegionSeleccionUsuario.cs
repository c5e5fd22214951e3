/*
 * User-selection region that switches between a startup mode and a sale mode and takes its list
 * box size as width and height. It raises OnVendedorSeleccionado when a seller is chosen.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionSeleccionUsuario : IRegion
    {
        bool IsRegionEnabled { get; set; }
        bool IsRegionVisible { get; set; }

        void SetListBoxSize(double width, double height);

        void SetModoSeleccionAlInicio();

        void SetModoSeleccionVenta();

        event EventHandler<UsuarioSeleccionadoEventArgs> OnVendedorSeleccionado;
    }
}
