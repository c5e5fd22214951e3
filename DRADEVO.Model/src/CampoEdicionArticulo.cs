namespace DRADEVO.Model
{
    /// <summary>
    /// Item fields matching the duplicate and tare checks in ActionEdicionArticulo.
    /// </summary>
    public enum CampoEdicionArticulo
    {
        CodigoBarra,
        Referencia,
        Codigo,
        TaraVenta,
        TaraEnvasado,
        // Names the item panels commit the fields above under.
        Tara = TaraVenta,
        ReferenciaExterna = Referencia
    }
}
