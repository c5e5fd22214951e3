/*
 * Shared contract for per-entity statistics, exposing a filter, monthly and daily sales series, an
 * id-based Initialize, an asynchronous load and a data-loaded event.
 */
namespace DRADEVO.Model.Estadistica
{
    using System;
    using DRADEVO.Base;
    using DRADEVO.Entities;

    public interface IModelEstadisticaEntidad
    {
        IViewManager ViewManager { get; }

        FiltroEstadisticaEntidad Filtro { get; }

        SerieGraficaVentasEntidadMeses SerieVentasMeses { get; }

        SerieGraficaVentasEntidadDias SerieVentasDias { get; }

        void Initialize(int idEntidad);

        void LoadAsync();

        event EventHandler<EventArgs> OnDatosLoaded;
    }
}
