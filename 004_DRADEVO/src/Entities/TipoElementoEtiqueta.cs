namespace DRADEVO.Entities
{
    /// <summary>
    /// Values are implicit from Label = 0, which makes TextBoxElement 8.
    /// </summary>
    public enum TipoElementoEtiqueta
    {
        Label,
        Campo,
        LineaHorizontal, 
        LineaVertical, 
        CodigoBarras,
        Elipse,
        Rectangulo,
        Imagen,
        TextBoxElement
    }
}
