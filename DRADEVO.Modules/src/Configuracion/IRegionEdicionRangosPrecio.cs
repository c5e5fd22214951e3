/*
 * Describes the price-range editing region. It is shown for an article and a rate id, can be
 * hidden, takes a virtual keyboard, and signals when editing finishes.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEdicionRangosPrecio : IRegion
    {
        void Show(IModelEdicionRangosPrecio model, Articulo articulo, Int32 idTarifa);
        /// <summary>
        /// This overload takes an article id and an already-built virtual source of prices in place
        /// of an Articulo.
        /// </summary>
        void Show(IModelEdicionRangosPrecio model, Int32 idArticulo, Int32 idTarifa, GenericVirtualSource<Precio> precios);
        void Hide();

        void AssignKeyboard(IVirtualKeyboard virtualKeyboard);

        event EventHandler<EventArgs> OnEdicionRangosPrecioFinished;
    }
}
