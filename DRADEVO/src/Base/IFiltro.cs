namespace DRADEVO.Base
{
    /// <summary>
    /// Marca de los filtros de consulta que usan los orígenes de datos filtrados.
    /// </summary>
    public interface IFiltro
    {
    }
}
