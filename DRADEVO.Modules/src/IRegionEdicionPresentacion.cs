/*
 * Presentation editing region that exposes an editing frame, a sequences frame, a slide editing
 * region and an image selector alongside the editing model.
 */
using System;

using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IRegionEdicionPresentacion
    {
        IFrameEdicionPresentacion FrameEdicionPresentacion { get; }
        IFrameSecuenciasPresentacion FrameSecuenciasPresentacion { get; }
        IRegionEdicionDiapositiva RegionEdicionDiapositiva { get; }
        IRegionSelectorImagen RegionSelectorImagen { get; }

        IModelEdicionPresentacion Model { get; }

        /// <summary>
        /// Starts from a Presentacion entity rather than a model, so the region is expected to
        /// build or load its editing model from it.
        /// </summary>
        void Initialize(Presentacion presentacion);
        event EventHandler OnClosed;
    }
}
