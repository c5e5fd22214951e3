/*
 * Entry kinds from DiscoFijo (0) to MiPC (10); Backup has Fichero's value and cannot be told apart
 * from it.
 */
namespace DRADEVO.Base
{
    public enum TipoFichero
    {
        DiscoFijo,
        DiscoRed,
        CDRom,
        Extraible,
        MisImagenes,
        Directorio,
        DirectorioAnterior,
        Fichero,
        Imagen,
        MisDocumentos,
        MiPC,
        Backup = Fichero
    }
}
