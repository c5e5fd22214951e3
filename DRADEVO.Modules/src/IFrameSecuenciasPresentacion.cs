/*
 * Sequences frame initialized with the presentation editing model that asks, through two events,
 * for the slide image selector or the slide editor.
 */
using System;

using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IFrameSecuenciasPresentacion
    {
        void Initialize(IModelEdicionPresentacion model);

        event EventHandler OnSelectorImagenDiapositivaRequiered;
        event EventHandler OnEdicionDiapositivaRequiered;
    }
}
