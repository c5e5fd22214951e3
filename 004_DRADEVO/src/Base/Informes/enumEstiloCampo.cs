namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Normal is 0 and thus the default field style.
    /// </summary>
    public enum enumEstiloCampo
    {
        Normal,
        Titulo,
        Subtitulo,
        Grande,
        Resaltado,
        Subrayado,
        Pequeno,
        PequenoResaltado
    }
}
