/*
 * Describes a builder that creates graphic elements for a label template on a Panel. It tracks the
 * elements in a dictionary keyed by Int64 and offers Build and Refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IGraphicElementsBuilder
    {
        IPlantillaEtiqueta Plantilla { get; }
        Panel Panel { get; set; }
        Dictionary<Int64, FrameworkElement> ElementosCanvas { get; set; }

        void Build();
        void Refresh();
    }
}
