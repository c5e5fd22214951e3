/*
 * Describes a ruler with a settable orientation that holds guides. Guides are added at a point or
 * removed, and an addition and a removal each raise their own event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IGuiaRuler
    {
        Orientation Orientacion { get; set; }
        IEnumerable<Guia> Guias { get; }
        
        event EventHandler<GuiaRulerEventArgs> OnGuiaAgregada;
        event EventHandler<GuiaRulerEventArgs> OnGuiaEliminada;

        void AddGuia(Point p);
        void RemoveGuia(Guia guia);
    }
}
