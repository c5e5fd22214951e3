namespace DRADEVO.Entities
{
    /// <summary>
    /// Codigo is 0 and thus the default, and C# allows the trailing comma after CodigoBarras.
    /// </summary>
    public enum TipoBusquedaArticulo : int
    { 
        Codigo,
        Referencia,
        CodigoBarras,
    }
}
