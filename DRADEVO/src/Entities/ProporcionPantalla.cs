namespace DRADEVO.Entities
{
    /// <summary>
    /// This is backed by short, and Rectangular4x3 is 0 and thus the default.
    /// </summary>
    public enum ProporcionPantalla : short
    { 
        Rectangular4x3, 
        Panoramica16x9,
        // Names the other parts use for the same values.
        Normal = Rectangular4x3,
        Normal4x3 = Rectangular4x3,
        Pantalla4x3 = Rectangular4x3,
        Ratio4_3 = Rectangular4x3,
        Widescreen = Panoramica16x9,
        Panoramico16x9 = Panoramica16x9,
        Pantalla16x9 = Panoramica16x9,
        Ratio16_9 = Panoramica16x9 
    }
}
