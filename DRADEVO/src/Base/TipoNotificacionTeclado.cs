namespace DRADEVO.Base
{
    /// <summary>
    /// TextoCambiado is 0, so a default-valued field of this type reads as TextoCambiado.
    /// </summary>
    public enum TipoNotificacionTeclado
    {
        TextoCambiado,
        Clear,
        Intro,
        Delete,
        Escape,
        Mas,
        Menos,
        Precio,
        Alfabetico,
        Referencia,
        Fix,
        // Teclas de venta que lee el display (ControllerDisplay); RegionTeclado envía Unidades y CambioSigno
        Unidades,
        CambioSigno,
        SubTotal,
        Total
    }
}
