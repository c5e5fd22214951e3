namespace DRADEVO.Model
{
    /// <summary>
    /// Buscar returns nothing. Matches arrive through OnBusquedaFinalizada.
    /// </summary>
    public delegate void BusquedaDescripcionFinalizadaEventHandler(object sender, BusquedaDescripcionFinalizadaEventArgs e);

    public interface IBusquedaArticuloPorDescripcion
    {
        void Buscar(string texto);

        event BusquedaDescripcionFinalizadaEventHandler OnBusquedaFinalizada;
    }
}
