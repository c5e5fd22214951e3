/*
 * Describes the article card region, which contains an article grid. It can switch to a reduced
 * mode and can show an article navigator. It raises events when the reduced mode changes or when a
 * selector is required.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionFichaArticulo : IRegion
    {
        IControllerEdicionArticulo Controller { get; }

        IRegionGridArticulo RegionGridArticulo { get; }

        Boolean IsModoReducido { get; set; }
        Boolean IsNavegadorArticulosVisible { get; set; }

        void AssignKeyboard(IVirtualKeyboard virtualKeyboard);
        /// <summary>
        /// Sets the height of the nested article grid to the given value.
        /// </summary>
        void SetHeightGridArticulo(Double newHeight);

        event EventHandler<EventArgs> ModoReducidoChanged;
        event EventHandler<RegionFichaArticulo.SelectorRequieredEventArgs> OnSelectorRequiered;
    }
}
