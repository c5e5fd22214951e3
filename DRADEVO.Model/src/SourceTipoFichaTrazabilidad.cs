/*
 * An observable list of traceability sheet types, filled by a search with empty text that the
 * constructor starts. Items are added when the search raises its completion event, so whether the
 * list is filled before the constructor returns depends on when BusquedaTipoFichaTrazabilidad
 * raises it.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourceTipoFichaTrazabilidad : System.Collections.ObjectModel.ObservableCollection<TipoFichaTrazabilidad>
    {
        public SourceTipoFichaTrazabilidad()
        {
            BusquedaTipoFichaTrazabilidad busqueda = new BusquedaTipoFichaTrazabilidad();
            busqueda.OnBusquedaFinalizada += new System.EventHandler<BusquedaEntidadFinalizadaEventArgs>(busqueda_OnBusquedaFinalizada);
            busqueda.Buscar("");
        }

        private void busqueda_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            // A null result leaves the list empty; each entity is cast to TipoFichaTrazabilidad,
            // and any other type throws InvalidCastException.
            if (e.Result != null)
            {
                TipoFichaTrazabilidad result;
                foreach (IEntidad ent in e.Result)
                {
                    result = (TipoFichaTrazabilidad)ent;
                    Add(result);
                }
            }
        }
    }
}
