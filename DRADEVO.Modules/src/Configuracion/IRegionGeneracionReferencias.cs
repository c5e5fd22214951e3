/*
 * Describes the reference generation region. It is shown at a point with an arrow position and can
 * be hidden. It has read-only visibility flags and raises an event when the confirmation panel's
 * visibility changes.
 */
using System;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionGeneracionReferencias : IRegion
    {
        Boolean IsRegionVisible { get; }
        Boolean IsPanelConfirmacionVisible { get; }

        void Show(Point posicionEntradaReferencia, PosicionFlecha posicionFlechaEntradaReferencia);
        void Hide();

        event EventHandler<EventArgs> IsPanelConfirmacionVisibleChanged;

    }
}
