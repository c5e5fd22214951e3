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
        TextBoxElement,
        // Names the other parts use: an image of the article or of its family is an Imagen element.
        ImagenArticulo = Imagen,
        ImagenArticuloCentrado = Imagen,
        ImagenArticuloFijo = Imagen,
        ImagenFamilia = Imagen,
        LineaSeparacion = LineaHorizontal,
        // The label editor's font editor redraws a text element: a fixed text is a Label.
        Texto = Label
    }
}
