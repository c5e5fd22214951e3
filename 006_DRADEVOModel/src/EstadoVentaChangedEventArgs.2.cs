namespace DRADEVO.Model
{
    /// <summary>
    /// Handler signature for notifications that the sale state changed.
    /// </summary>
    public delegate void EstadoVentaChangedEventHandler(object sender, EstadoVentaChangedEventArgs e);
}
