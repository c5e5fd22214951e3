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
        Descripcion,
        // Names the other parts use for the same values.
        PorCodigo = Codigo,
        POR_CODIGO = Codigo,
        PorPLU = Referencia,
        POR_PLU = Referencia,
        PorCodigoBarras = CodigoBarras,
        POR_DESCRIPCION = Descripcion
    }
}
