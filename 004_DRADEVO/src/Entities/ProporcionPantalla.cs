namespace DRADEVO.Entities
{
    /// <summary>
    /// This is backed by short, and Rectangular4x3 is 0 and thus the default.
    /// </summary>
    public enum ProporcionPantalla : short
    { 
        Rectangular4x3, 
        Panoramica16x9 
    }
}
