namespace DRADEVO.Model
{
    public delegate void BusquedaArticuloFinalizadaEventHandler(object sender, BusquedaArticuloFinalizadaEventArgs e);

    /// <summary>
    /// Three lookups share one completion event. BuscarCodigo, unlike the other two, takes no
    /// section id.
    /// </summary>
    public interface IBusquedaArticuloPorReferencia
    {        
        void Buscar(string texto, int idSeccion);
        void BuscarPLU(string texto, int idSeccion);
        void BuscarCodigo(string texto);

        event BusquedaArticuloFinalizadaEventHandler OnBusquedaFinalizada;       
    }
}
