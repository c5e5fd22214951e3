using System;

namespace DRADEVO.Model
{
    /// <summary>
    /// A search that can be cancelled. Matches arrive through OnBusquedaFinalizada.
    /// </summary>
    public interface IBusquedaFamiliaPorDescripcion
    {
        void Buscar(string texto);
        void Cancelar();
        event EventHandler<BusquedaFamiliaFinalizadaEventArgs> OnBusquedaFinalizada;
    }

}
