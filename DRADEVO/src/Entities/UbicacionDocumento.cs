namespace DRADEVO.Entities
{
    /// <summary>
    /// Servidor is 0, so an unset location reads as Servidor.
    /// </summary>
    public enum UbicacionDocumento : int
    {
        Servidor, 
        Local,
        // Names the other parts use for the same values.
        OnLine = Servidor,
        OffLine = Local,
        Documentos = Local
    }
} 
