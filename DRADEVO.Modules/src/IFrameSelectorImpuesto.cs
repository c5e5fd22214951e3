/*
 * Tax selector frame that is shown at a given arrow position and hidden on demand, exposing its
 * tax model and reporting the chosen tax.
 */
using System;

using DRADEVO.Controls;
using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IFrameSelectorImpuesto
    {
        IModelImpuesto ModelImpuesto { get; }

        void Show(PosicionFlecha posicionFlecha);
        void Hide();

        event EventHandler<ImpuestoSelectedEventArgs> OnImpuestoSelected;
    }
}
