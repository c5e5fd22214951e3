/*
 * Describes a report preview region. A report can be previewed with or without a title, and the
 * region raises a close event.
 */
using System;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Modules.Estadistica
{
    public interface IRegionInformeEstadistica
    {
       
        void ShowPreview(IInformeEstadistica informe);
        void ShowPreview(IInformeEstadistica informe, String titulo);
        event EventHandler<EventArgs> OnClosed;
    }
}
