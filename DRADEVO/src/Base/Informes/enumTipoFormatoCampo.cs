/*
 * Report field format kinds: Etiqueta is 0, the default, and Campo is 1.
 */
namespace DRADEVO.Base.Informes
{
    public enum enumTipoFormatoCampo
    {
        Etiqueta,
        Campo
    }
}
