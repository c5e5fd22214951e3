/*
 * Declares ticket printing over a date range. FechaInicio and FechaFin set the period, which
 * LabelPeriodo shows, and Initialize and Dispose bracket use. ImprimirTiquets starts printing,
 * CancelarImpresion stops it, and OnImpresionTiquetsFinalizada reports the end.
 */
using System;

namespace DRADEVO.Model
{
    public interface IModelListadoTiquets
    {
        DateTime FechaInicio { get; set; }
        DateTime FechaFin { get; set; }

        string LabelPeriodo { get; }

        void Initialize();

        void Dispose();

        bool IsImpresionSimpleSeleccionada { get; set; }

        bool IsPrintingTiquets { get;  }


        void ImprimirTiquets();

        void CancelarImpresion();

        event EventHandler<EventArgs> OnImpresionTiquetsFinalizada;

    }

}
